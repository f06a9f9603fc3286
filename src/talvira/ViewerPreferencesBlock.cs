/*
 * Keeps a PDF viewer-preferences dictionary and a set of typed fields in step. The three-argument
 * constructor reads the HideToolbar, HideMenubar, HideWindowUI, FitWindow, CenterWindow,
 * DisplayDocTitle, NonFullScreenPageMode and Direction entries into fields. ApplyTo writes those
 * fields back as entries before the base ApplyTo runs. Setters store the value and, when a
 * PdfObjectWriter was supplied, pass this block to AppendNode; for Root and Metadata they pass the
 * PreferencesDictionary2 instead. Root and Metadata keep no state here and go straight to
 * InitialMode and InitialLayout on the catalog object, in which Attach installs this block,
 * wrapped, under the ViewerPreferences key.
 */
using System;
namespace talvira
{
        /// <summary>
        /// The inherited ElementDictionary entries (GetEntry, SetEntry, CreateName, RemoveName)
        /// hold the serialized form and the fields below hold the typed form; the two agree only
        /// right after ReadPreferences or WriteEntries has run.
        /// </summary>
        internal class ViewerPreferencesBlock : ElementDictionary, IViewerPreferences
        {
                /// <summary>
                /// The six flags are loaded by ReadPreferences in the three-argument constructor,
                /// where a missing or non-boolean entry gives false; the one-argument constructor
                /// leaves them at their defaults.
                /// </summary>
                private bool hideToolbar;
                private bool hideMenubar;
                private bool hideWindowUi;
                private bool fitWindow;
                private bool centerWindow;
                private bool displayDocTitle;
                private PageMode pageMode;
                /// <summary>
                /// Holds the reading direction: FillRule.UseNone means left-to-right and is saved
                /// by removing the Direction entry, while any other value is saved as Direction
                /// R2L.
                /// </summary>
                private FillRule pageLayout;
                /// <summary>
                /// Only stored and reported through InitialPage; neither ReadPreferences nor
                /// WriteEntries reads or writes it.
                /// </summary>
                private int initialPage;
                /// <summary>
                /// Likewise only stored; neither ReadPreferences nor WriteEntries touches it.
                /// </summary>
                private LineCapStyle2 container;
                /// <summary>
                /// The catalog object given to the constructor, never null afterwards because both
                /// constructors throw on null; Root and Metadata read and write it directly.
                /// </summary>
                private PreferencesDictionary2 preferences;
                /// <summary>
                /// Null after the one-argument constructor, so setters then only store values; the
                /// three-argument constructor requires it because every reader resolves entries
                /// through it.
                /// </summary>
                private PdfObjectWriter writer;

                public LineCapStyle2 Container
                {
                        get
                        {
                                return container;
                        }
                        set
                        {
                                if (container != value)
                                {
                                        container = value;
                                }
                                // The notification runs whether or not the value changed, so
                                // assigning the same value still calls AppendNode; it is skipped
                                // only when no writer was supplied. The other setters follow the
                                // same pattern.
                                if (null != writer)
                                {
                                        writer.AppendNode(this);
                                }
                        }
                }

                public bool HideToolbar
                {
                        get
                        {
                                return hideToolbar;
                        }
                        set
                        {
                                if (hideToolbar != value)
                                {
                                        hideToolbar = value;
                                }
                                if (writer != null)
                                {
                                        writer.AppendNode(this);
                                }
                        }
                }

                public int InitialPage
                {
                        get
                        {
                                return initialPage;
                        }
                        set
                        {
                                // No range check: any int, zero or negative included, is stored as
                                // given.
                                if (initialPage != value)
                                {
                                        initialPage = value;
                                }
                                if (writer != null)
                                {
                                        writer.AppendNode(this);
                                }
                        }
                }

                public bool HideMenubar
                {
                        get
                        {
                                return hideMenubar;
                        }
                        set
                        {
                                if (value != hideMenubar)
                                {
                                        hideMenubar = value;
                                }
                                if (writer != null)
                                {
                                        writer.AppendNode(this);
                                }
                        }
                }

                public bool HideWindowUi
                {
                        get
                        {
                                return hideWindowUi;
                        }
                        set
                        {
                                if (hideWindowUi != value)
                                {
                                        hideWindowUi = value;
                                }
                                if (writer != null)
                                {
                                        writer.AppendNode(this);
                                }
                        }
                }

                public bool FitWindow
                {
                        get
                        {
                                return fitWindow;
                        }
                        set
                        {
                                if (value != fitWindow)
                                {
                                        fitWindow = value;
                                }
                                if (writer != null)
                                {
                                        writer.AppendNode(this);
                                }
                        }
                }

                public bool CenterWindow
                {
                        get
                        {
                                return centerWindow;
                        }
                        set
                        {
                                if (centerWindow != value)
                                {
                                        centerWindow = value;
                                }
                                if (writer != null)
                                {
                                        writer.AppendNode(this);
                                }
                        }
                }

                public bool DisplayDocTitle
                {
                        get
                        {
                                return displayDocTitle;
                        }
                        set
                        {
                                if (displayDocTitle != value)
                                {
                                        displayDocTitle = value;
                                }
                                if (writer != null)
                                {
                                        writer.AppendNode(this);
                                }
                        }
                }

                /// <summary>
                /// Saved as the NonFullScreenPageMode entry; the catalog's own initial mode is
                /// Root.
                /// </summary>
                public PageMode PageMode
                {
                        get
                        {
                                return pageMode;
                        }
                        set
                        {
                                if (pageMode != value)
                                {
                                        pageMode = value;
                                }
                                if (writer != null)
                                {
                                        writer.AppendNode(this);
                                }
                        }
                }

                /// <summary>
                /// Saved as the Direction entry when ApplyTo runs; see the pageLayout field for how
                /// values map.
                /// </summary>
                public FillRule PageLayout
                {
                        get
                        {
                                return pageLayout;
                        }
                        set
                        {
                                if (pageLayout != value)
                                {
                                        pageLayout = value;
                                }
                                if (writer != null)
                                {
                                        writer.AppendNode(this);
                                }
                        }
                }

                /// <summary>
                /// Has no backing field: it reads and writes preferences.InitialMode, and on set it
                /// hands preferences rather than this block to AppendNode, so the change is
                /// reported on the catalog object.
                /// </summary>
                public ViewerPageMode2 Root
                {
                        get
                        {
                                return preferences.InitialMode;
                        }
                        set
                        {
                                preferences.InitialMode = value;
                                if (writer != null)
                                {
                                        writer.AppendNode(preferences);
                                }
                        }
                }

                /// <summary>
                /// Works like Root, but for preferences.InitialLayout.
                /// </summary>
                public PageLayout Metadata
                {
                        get
                        {
                                return preferences.InitialLayout;
                        }
                        set
                        {
                                preferences.InitialLayout = value;
                                if (writer != null)
                                {
                                        writer.AppendNode(preferences);
                                }
                        }
                }

                /// <summary>
                /// Each method here forwards to the property named in its body, so it shares that
                /// property's storage and writer notification.
                /// </summary>
                public bool ᦈ() => HideToolbar;
                public void ᦉ(bool value) => HideToolbar = value;
                public bool ᦌ() => HideMenubar;
                public void ᦍ(bool value) => HideMenubar = value;
                public bool ᦎ() => HideWindowUi;
                public void ᦏ(bool value) => HideWindowUi = value;
                public bool ᦐ() => FitWindow;
                public void ᦑ(bool value) => FitWindow = value;
                public bool ᦒ() => CenterWindow;
                public void ᦓ(bool value) => CenterWindow = value;
                public bool ᦔ() => DisplayDocTitle;
                public void ᦕ(bool value) => DisplayDocTitle = value;
                public PageMode ᦖ() => PageMode;
                public void ᦗ(PageMode value) => PageMode = value;
                public FillRule ᦘ() => PageLayout;
                public void ᦙ(FillRule value) => PageLayout = value;
                public ViewerPageMode2 ᦚ() => Root;
                public void ᦛ(ViewerPageMode2 value) => Root = value;
                public PageLayout ᦜ() => Metadata;
                public void ᦝ(PageLayout value) => Metadata = value;
                /// <summary>
                /// SetNonFullScreenPageMode sets PageMode, SetDirection sets PageLayout,
                /// SetPageMode sets Root and SetPageLayout sets Metadata, so the last two change
                /// the preferences object rather than this block's fields.
                /// </summary>
                public void SetHideToolbar(bool value) => HideToolbar = value;
                public void SetHideMenuBar(bool value) => HideMenubar = value;
                public void SetHideWindowUI(bool value) => HideWindowUi = value;
                public void SetFitWindow(bool value) => FitWindow = value;
                public void SetCenterWindow(bool value) => CenterWindow = value;
                public void SetDisplayDocTitle(bool value) => DisplayDocTitle = value;
                public void SetNonFullScreenPageMode(PageMode value) => PageMode = value;
                public void SetDirection(FillRule value) => PageLayout = value;
                public void SetPageMode(ViewerPageMode2 value) => Root = value;
                public void SetPageLayout(PageLayout value) => Metadata = value;

                /// <summary>
                /// Builds a block with no writer and no source dictionary: nothing is read, the
                /// fields keep their default values, and Attach installs this block in catalog at
                /// once; a null catalog throws.
                /// </summary>
                public ViewerPreferencesBlock(PreferencesDictionary2 catalog)
                {
                        if (catalog == null)
                        {
                                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 14));
                        }
                        preferences = catalog;
                        Attach(catalog);
                }

                /// <summary>
                /// Wraps an existing dictionary: base(source) supplies the entries and
                /// ReadPreferences turns them into fields; a null catalog or objectWriter throws
                /// before anything is read.
                /// </summary>
                public ViewerPreferencesBlock(PreferencesDictionary2 catalog, ElementDictionary source, PdfObjectWriter objectWriter)
                        : base(source)
                {
                        int num = 17;
                        if (catalog == null || null == objectWriter)
                        {
                                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", num));
                        }
                        preferences = catalog;
                        // writer must be set before ReadPreferences, because ReadFlag,
                        // ReadPageMode and ReadPageLayout all call writer.Resolve; with the order
                        // swapped they would dereference null.
                        writer = objectWriter;
                        // ReadPreferences assigns the fields directly rather than through the
                        // properties, so loading never calls AppendNode.
                        ReadPreferences();
                        // Attach runs only when catalog.iv("ViewerPreferences") compares equal to
                        // source; otherwise the catalog's ViewerPreferences entry is left as it is
                        // and this block is not installed.
                        if (catalog.iv("ViewerPreferences") == source)
                        {
                                Attach(catalog);
                        }
                }

                public override void ApplyTo(ObjectStreamWriter output)
                {
                        int num = 2;
                        if (output == null)
                        {
                                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", num));
                        }
                        // Entries are refreshed from the fields first so that they hold the
                        // current values when base.ApplyTo then runs with output.
                        WriteEntries();
                        base.ApplyTo(output);
                }

                /// <summary>
                /// Each call rewrites all eight entries, false flags included, so a false flag is
                /// stored explicitly rather than left out; Direction is the one entry that may be
                /// removed instead.
                /// </summary>
                private void WriteEntries()
                {
                        WriteHideToolbar();
                        WriteHideMenubar();
                        WriteHideWindowUi();
                        WriteFitWindow();
                        WriteCenterWindow();
                        WriteDisplayDocTitle();
                        WritePageMode();
                        WritePageLayout();
                }

                private void WriteHideToolbar()
                {
                        int num = 4;
                        // The key is a name built by CreateName and the value a ViewerState built
                        // from the current flag; the five other flag writers do the same with
                        // their own keys.
                        ViewerPreference key = CreateName("HideToolbar");
                        ViewerState value = new ViewerState(HideToolbar);
                        SetEntry(key, value);
                }

                private void WriteHideMenubar()
                {
                        int num = 1;
                        ViewerPreference key = CreateName("HideMenubar");
                        ViewerState value = new ViewerState(HideMenubar);
                        SetEntry(key, value);
                }

                private void WriteFitWindow()
                {
                        int num = 11;
                        ViewerPreference key = CreateName("FitWindow");
                        ViewerState value = new ViewerState(FitWindow);
                        SetEntry(key, value);
                }

                private void WriteHideWindowUi()
                {
                        int num = 3;
                        // The key is spelled HideWindowUI, the same spelling ReadPreferences looks
                        // up, while the property is HideWindowUi.
                        ViewerPreference key = CreateName("HideWindowUI");
                        ViewerState value = new ViewerState(HideWindowUi);
                        SetEntry(key, value);
                }

                private void WriteCenterWindow()
                {
                        int num = 12;
                        ViewerPreference key = CreateName("CenterWindow");
                        ViewerState value = new ViewerState(CenterWindow);
                        SetEntry(key, value);
                }

                private void WriteDisplayDocTitle()
                {
                        int num = 14;
                        ViewerPreference key = CreateName("DisplayDocTitle");
                        ViewerState value = new ViewerState(DisplayDocTitle);
                        SetEntry(key, value);
                }

                private void WritePageMode()
                {
                        int num = 6;
                        ViewerPreference key = CreateName("NonFullScreenPageMode");
                        PageMode mode = PageMode;
                        // The enum member name becomes the name value, e.g. PageMode.UseOutlines
                        // is written as UseOutlines, which ReadPageMode maps back to the same
                        // member; any member other than its four known names reads back as
                        // UseNone.
                        ViewerPreference value = CreateName(mode.ToString());
                        SetEntry(key, value);
                }

                private void WritePageLayout()
                {
                        int num = 18;
                        // UseNone removes Direction rather than writing L2R; reading then finds no
                        // name and gives UseNone again, so either way the value survives a write
                        // and read.
                        if (PageLayout == FillRule.UseNone)
                        {
                                RemoveName("Direction");
                                return;
                        }
                        // Every other FillRule value is written as R2L; e.g. FillRule.UseOutline,
                        // which is what ReadPageLayout returns for R2L.
                        ViewerPreference key = CreateName("Direction");
                        ViewerPreference value = CreateName("R2L");
                        SetEntry(key, value);
                }

                /// <summary>
                /// Each call puts a new Wrapper around this block under the ViewerPreferences key;
                /// a null catalog is silently ignored here, unlike in the constructors, which
                /// throw.
                /// </summary>
                public void Attach(PreferencesDictionary2 catalog)
                {
                        int num = 17;
                        if (catalog != null)
                        {
                                Wrapper wrapper = new Wrapper(this);
                                catalog.Put("ViewerPreferences", wrapper);
                        }
                }

                /// <summary>
                /// Reads the same eight keys, with the same spellings, that WriteEntries writes;
                /// Root and Metadata need no reading because they live on preferences.
                /// </summary>
                private void ReadPreferences()
                {
                        int num = 3;
                        IStreamState entry = GetEntry("HideToolbar");
                        hideToolbar = ReadFlag(entry);
                        entry = GetEntry("HideMenubar");
                        hideMenubar = ReadFlag(entry);
                        entry = GetEntry("HideWindowUI");
                        hideWindowUi = ReadFlag(entry);
                        entry = GetEntry("FitWindow");
                        fitWindow = ReadFlag(entry);
                        entry = GetEntry("CenterWindow");
                        centerWindow = ReadFlag(entry);
                        entry = GetEntry("DisplayDocTitle");
                        displayDocTitle = ReadFlag(entry);
                        entry = GetEntry("NonFullScreenPageMode");
                        pageMode = ReadPageMode(entry);
                        entry = GetEntry("Direction");
                        pageLayout = ReadPageLayout(entry);
                }

                private bool ReadFlag(IStreamState entry)
                {
                        // The entry is resolved through writer first, and anything that does not
                        // resolve to a ViewerState gives false.
                        ViewerState state = writer.Resolve(entry) as ViewerState;
                        if (null == state)
                        {
                                return false;
                        }
                        return state.IsEnabled;
                }

                private PageMode ReadPageMode(IStreamState entry)
                {
                        string text = null;
                        int num = 4;
                        PageMode result = PageMode.UseNone;
                        ViewerPreference name = writer.Resolve(entry) as ViewerPreference;
                        // If the entry does not resolve to a ViewerPreference, the default UseNone
                        // is returned; any name other than the four listed, such as FullScreen,
                        // also falls to UseNone.
                        if (!ViewerPreference.AreNotEqual(name, null))
                        {
                                return result;
                        }
                        text = name.GetName();
                        if (text == "UseNone")
                        {
                                result = PageMode.UseNone;
                        }
                        else if (text == "UseOutlines")
                        {
                                result = PageMode.UseOutlines;
                        }
                        else if (text == "UseThumbs")
                        {
                                result = PageMode.UseThumbs;
                        }
                        else if (text == "UseOC")
                        {
                                result = PageMode.UseOC;
                        }
                        else
                        {
                                result = PageMode.UseNone;
                        }
                        return result;
                }

                private FillRule ReadPageLayout(IStreamState entry)
                {
                        string text = null;
                        int num = 19;
                        FillRule result = FillRule.UseNone;
                        ViewerPreference name = writer.Resolve(entry) as ViewerPreference;
                        // A missing or non-name entry gives UseNone, i.e. left-to-right.
                        if (!ViewerPreference.AreNotEqual(name, null))
                        {
                                return result;
                        }
                        text = name.GetName();
                        // L2R and any unknown name both map to UseNone and only R2L gives
                        // UseOutline, so WritePageLayout will later drop the entry for every name
                        // except R2L.
                        if (text == "L2R")
                        {
                                result = FillRule.UseNone;
                        }
                        else if (text == "R2L")
                        {
                                result = FillRule.UseOutline;
                        }
                        else
                        {
                                result = FillRule.UseNone;
                        }
                        return result;
                }
        }
}
