/*
 * Models a PDF CIDSystemInfo dictionary: the name, value and index held in fields are written as
 * the Registry and Ordering text strings and the Supplement number when ApplyTo runs. The
 * constructor that takes all three rejects null strings, but the parameterless one leaves them
 * null, so an entry built that way needs set_Name and set_Value before ApplyTo.
 */
using System;

namespace talvira
{
   internal class PreferenceEntry : ElementDictionary
   {
      public PreferenceEntry()
      {
      }
      public PreferenceEntry(string A_0, string A_1, int A_2)
      {
         if (A_0 == null)
            throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("\x0E", 14));
         if (A_1 == null)
            throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("\x0E", 14));
         name = A_0;
         value = A_1;
         index = A_2;
      }
      public string get_Name()
      {
         return
         name;
      }
      public void set_Name(string A_0)
      {
         if (name != A_0)
         {
            name = A_0;
         }
      }
      public string get_Value()
      {
         return
         value;
      }
      public void set_Value(string A_0)
      {
         if (value != A_0)
         {
            value = A_0;
         }
      }
      /// <summary>
      /// Returns the stored index unchanged; ApplyTo writes it as the Supplement value.
      /// </summary>
      public int MarkModified()
      {
         return
         index;
      }
      public void set_Index(int A_0)
      {
         if (index != A_0)
         {
            index = A_0;
         }
      }
      /// <summary>
      /// The writer is only null-checked here; the three entries are put into this dictionary
      /// first, so they are already present when the base ApplyTo receives the writer.
      /// </summary>
      public override void ApplyTo(ObjectStreamWriter A_0)
      {
         if (A_0 == null)
         {
            throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("\x0E", 9));
         }
         AddName(get_Name());
         AddValue(get_Value());
         AddIndex(MarkModified());
         base.ApplyTo(A_0);
      }
      private void AddName(string A_0)
      {
         if (A_0 == null)
         {
            throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("\x0E", 8));
         }
         TextString c = new TextString(A_0);
         Put("Registry", c);
      }
      private void AddValue(string A_0)
      {
         if (A_0 == null)
         {
            throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("\x0E", 1));
         }
         TextString c = new TextString(A_0);
         Put("Ordering", c);
      }
      /// <summary>
      /// There is no null check because the index is an int and is always written; an unset index
      /// gives Supplement 0.
      /// </summary>
      private void AddIndex(int A_0)
      {
         PdfNumber c = new PdfNumber(A_0);
         Put("Supplement", c);
      }
      // Fields
      private string name;
      private string value;
      private int index;
   }
}
