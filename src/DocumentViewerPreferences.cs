/*
 * Exposes a document's viewer preferences as properties that keep no state of their own. Every
 * getter and setter goes through document.NativeDocument.ᝄ(), so values are read from and written
 * to the native document on each access. The boolean flags pass straight through. The enum-typed
 * properties convert between the public enums and the native values with talvira.EnumMapper, in
 * both directions.
 */
using System.Runtime.InteropServices;

namespace EvoPdf
{
/**
 *	Provides accessor methods for manipulating the all the viewer preferences defined by PDF specification. 
 *	Please if the PDF viewer respects these settings. Also most of them are not fully implemented in most PDF viewers.
 */
[ClassInterface(ClassInterfaceType.AutoDual)]
public class DocumentViewerPreferences
{
    /// <summary>
    /// This is the only state. The constructor sets it once and nothing reassigns it, so every
    /// property acts on the same document.
    /// </summary>
    private Document document;

    internal DocumentViewerPreferences(Document document)
    {
        // Rejecting null here lets every accessor below dereference document without its own
        // check.
        if (document == null)
            throw new PdfDocumentException("The document cannot be null.");

        this.document = document;
    }

    public bool HideToolbar
    {
        get
        {
            // Nothing is cached, so each read reflects the native document's current value,
            // including changes made through other objects.
            return document.NativeDocument.ᝄ().ᦈ();
        }
        set
        {
            document.NativeDocument.ᝄ().ᦉ(value);
        }
    }

    public bool HideMenuBar
    {
        get
        {
            return document.NativeDocument.ᝄ().ᦌ();
        }
        set
        {
            document.NativeDocument.ᝄ().ᦍ(value);
        }
    }

    public bool HideWindowUI
    {
        get
        {
            return document.NativeDocument.ᝄ().ᦎ();
        }
        set
        {
            document.NativeDocument.ᝄ().ᦏ(value);
        }
    }

    public bool FitWindow
    {
        get
        {
            return document.NativeDocument.ᝄ().ᦐ();
        }
        set
        {
            document.NativeDocument.ᝄ().ᦑ(value);
        }
    }

    public bool CenterWindow
    {
        get
        {
            return document.NativeDocument.ᝄ().ᦒ();
        }
        set
        {
            document.NativeDocument.ᝄ().ᦓ(value);
        }
    }

    public bool DisplayDocTitle
    {
        get
        {
            return document.NativeDocument.ᝄ().ᦔ();
        }
        set
        {
            document.NativeDocument.ᝄ().ᦕ(value);
        }
    }

    public ViewerFullScreenExitMode NonFullScreenPageMode
    {
        get
        {
            // The getter maps the native value with a To... method, and the setter maps back with
            // the matching Convert... method; the other enum properties follow the same pairing.
            return talvira.EnumMapper.ToFullScreenExitMode(document.NativeDocument.ᝄ().ᦖ());
        }
        set
        {
            document.NativeDocument.ᝄ().ᦗ(talvira.EnumMapper.ConvertFullScreenExitMode(value));
        }
    }

    public ViewerTextOrder Direction
    {
        get
        {
            return talvira.EnumMapper.ToTextOrder(document.NativeDocument.ᝄ().ᦘ());
        }
        set
        {
            document.NativeDocument.ᝄ().ᦙ(talvira.EnumMapper.ConvertTextOrder(value));
        }
    }

    public ViewerPageMode PageMode
    {
        get
        {
            return talvira.EnumMapper.ToPageMode(document.NativeDocument.ᝄ().ᦚ());
        }
        set
        {
            document.NativeDocument.ᝄ().ᦛ(talvira.EnumMapper.ConvertPageMode(value));
        }
    }

    public ViewerPageLayout PageLayout
    {
        get
        {
            return talvira.EnumMapper.ToPageLayout(document.NativeDocument.ᝄ().ᦜ());
        }
        set
        {
            document.NativeDocument.ᝄ().ᦝ(talvira.EnumMapper.ConvertPageLayout(value));
        }
    }
}


}
