/*
 * Builds a PDF CIDFont dictionary from six properties. On ApplyTo it adds Type /Font, a Subtype
 * name taken from the format enum, BaseFont from the direction string, the navigation entry as
 * CIDSystemInfo, the printing layout wrapped as FontDescriptor, copies as DW and the duplex list
 * as W. Each reference-typed property must be set beforehand, because its Add helper throws on
 * null before the base ApplyTo gets the writer.
 */
using System;

namespace talvira
{
   internal class PreferencesDictionary : ElementDictionary
   {
      public CIDFontType get_Format()
      {
         return
         format;
      }
      public void set_Format(CIDFontType A_0)
      {
         if (format == A_0)
            return;
         this.format = A_0;
      }
      public string get_Direction()
      {
         return
         direction;
      }
      /// <summary>
      /// Sets direction, which ApplyTo writes as BaseFont; if it is left null, AddDirection throws.
      /// </summary>
      public void GetInteger(string A_0)
      {
         if (direction == A_0)
            return;
         this.direction = A_0;
      }
      public PreferenceEntry get_Navigation()
      {
         return
         navigation;
      }
      public void set_Navigation(PreferenceEntry A_0)
      {
         if (navigation == A_0)
            return;
         this.navigation = A_0;
      }
      /// <summary>
      /// Returns the printing layout, which AddPrinting wraps as the FontDescriptor entry.
      /// </summary>
      public ViewerLayout Keys()
      {
         return
         printing;
      }
      public void set_Printing(ViewerLayout A_0)
      {
         if (printing == A_0)
            return;
         this.printing = A_0;
      }
      /// <summary>
      /// If copies is never set it stays 0, so DW is then written as 0.
      /// </summary>
      public int get_Copies()
      {
         return
         copies;
      }
      public void set_Copies(int A_0)
      {
         if (this.copies == A_0)
            return;
         this.copies = A_0;
      }
      public ElementList get_Duplex()
      {
         return
         duplex;
      }
      public void set_Duplex(ElementList A_0)
      {
         if (
         duplex == A_0)
            return;
         duplex = A_0;
      }
      /// <summary>
      /// The adds run in a fixed sequence, starting with Type. A null direction, navigation,
      /// printing or duplex aborts partway, after the earlier entries have already been added.
      /// </summary>
      public override void ApplyTo(ObjectStreamWriter A_0)
      {
         if (A_0 == null)
            throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("\x03", 8));
         AddTypeEntry();
         AddFormat(get_Format());
         AddDirection(get_Direction());
         AddNavigation(get_Navigation());
         AddPrinting(Keys());
         AddCopies(get_Copies());
         AddDuplex(get_Duplex());
         base.ApplyTo(A_0);
      }
      private void AddTypeEntry()
      {
         ViewerPreference c = CreateName("Font");
         Add("Type", (IStreamState)c);
      }
      /// <summary>
      /// The text from the enum member's ToString becomes the name, so a member named CIDFontType2
      /// would yield that Subtype. An unset field gives the enum's zero value.
      /// </summary>
      private void AddFormat(CIDFontType A_0)
      {
         ViewerPreference c = CreateName(A_0.ToString());
         Add("Subtype", (IStreamState)c);
      }
      private void AddDirection(string A_0)
      {
         if (A_0 == null)
            throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("\x03", 16));
         ViewerPreference c = CreateName(A_0);
         Add("BaseFont", (IStreamState)c);
      }
      private void AddNavigation(PreferenceEntry A_0)
      {
         if (A_0 == null)
            throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("\x03", 12));
         Add("CIDSystemInfo", (IStreamState)A_0);
      }
      private void AddPrinting(ViewerLayout A_0)
      {
         if (A_0 == null)
            throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("\x03", 11));
         // The layout is added through a Wrapper, unlike navigation and duplex, which are added as
         // they are.
         Wrapper c = new Wrapper(A_0);
         Add("FontDescriptor", (IStreamState)c);
      }
      private void AddCopies(int A_0)
      {
         PdfNumber c = new PdfNumber(A_0);
         Add("DW", (IStreamState)c);
      }
      private void AddDuplex(ElementList A_0)
      {
         if (A_0 == null)
            throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("\x03", 13));
         Add("W", (IStreamState)A_0);
      }
      // Fields
      private CIDFontType format;
      private string direction;
      private PreferenceEntry navigation;
      private ViewerLayout printing;
      private int copies;
      private ElementList duplex;
   }
}
