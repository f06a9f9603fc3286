/*
 * Wraps native form objects for list boxes, radio buttons and radio button groups as COM-visible
 * classes. Each wrapper keeps the native reference it was built with and forwards its properties
 * and methods to that reference. Most setters and all group methods catch any failure and rethrow
 * it as PdfDocumentException with a fixed message, while the plain getters let native exceptions
 * through unchanged. The list box and the group are built through static Create factories that
 * reject a null native object. The group hands out a new PdfFormRadioButton wrapper around a
 * native widget on every add or lookup, and later takes those wrappers back to set the checked
 * button.
 */
using System.Runtime.InteropServices;
using System.Drawing;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Resources;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;


namespace EvoPdf
{
    #region PdfFormListBox class

    /// <summary>
    /// AutoDual makes the runtime generate a dual class interface from this class's public members
    /// for COM clients.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]

    public class PdfFormListBox : PdfFormField
    {
        /// <summary>
        /// Native object for this list box; the constructor passes the same reference to the
        /// PdfFormField base, so the base and this field address one native object.
        /// </summary>
        internal talvira.IPageContent listBoxCore;

        /// <summary>
        /// Keeps the native reference typed as IPageContent so the list-box calls below need no
        /// cast of the base's copy.
        /// </summary>
        internal PdfFormListBox(talvira.IPageContent nativeObject, Document document) :
            base(nativeObject, document)
        {
            this.listBoxCore = nativeObject;
        }

        /// <summary>
        /// Callers go through this factory so that a null native object fails at once with a
        /// PdfDocumentException, instead of yielding a wrapper whose members would throw
        /// NullReferenceException later.
        /// </summary>
        internal static PdfFormListBox Create(talvira.IPageContent nativeObject, Document document)
        {
            if (nativeObject == null)
            {
                throw new PdfDocumentException("Could not create the form list box.");
            }
            else
            {
                return new PdfFormListBox(nativeObject, document);
            }
        }

        #region Public properties

        /// <summary>
        /// Neither accessor catches, so any native exception reaches the caller unchanged.
        /// </summary>
        public string[] ListItems
        {
            get
            {
                return this.listBoxCore.GetListItems();
            }
            set
            {
                this.listBoxCore.SetListItems(value);
            }
        }

        /// <summary>
        /// Both accessors turn any failure into PdfDocumentException. In the setter, a null value
        /// fails when NativeFont is read inside the try, which is why the message mentions null.
        /// </summary>
        public PdfFont Font
        {
            get
            {
                try
                {
                    return PdfFont.FromNative(this.listBoxCore.GetFont());
                }
                catch
                {
                    throw new PdfDocumentException("Could not get the font of the list box.");
                }
            }
            set
            {
                try
                {
                    this.listBoxCore.SetFont(value.NativeFont);
                }
                catch
                {
                    throw new PdfDocumentException("Could not set the font of the list box. The font must not be null.");
                }
            }
        }

        /// <summary>
        /// Only the setter is wrapped in try/catch and the getter lets native exceptions through;
        /// SortItems, SpellChecking and CommitOnSelectionChanged follow the same pattern.
        /// </summary>
        public bool AllowMultiSelect
        {
            get
            {
                return this.listBoxCore.GetAllowMultiSelect();
            }
            set
            {
                try
                {
                    this.listBoxCore.SetAllowMultiSelect(value);
                }
                catch
                {
                    throw new PdfDocumentException("Could not set the AllowMultiSelect property of the list box.");
                }
            }
        }

        public bool SortItems
        {
            get
            {
                return this.listBoxCore.GetSortItems();
            }
            set
            {
                try
                {
                    this.listBoxCore.SetSortItems(value);
                }
                catch
                {
                    throw new PdfDocumentException("Could not set the SortItems property of the list box.");
                }
            }
        }

        public bool SpellChecking
        {
            get
            {
                return this.listBoxCore.GetSpellChecking();
            }
            set
            {
                try
                {
                    this.listBoxCore.SetSpellChecking(value);
                }
                catch
                {
                    throw new PdfDocumentException("Could not set the SpellChecking property of the list box.");
                }
            }
        }

        public bool CommitOnSelectionChanged
        {
            get
            {
                return this.listBoxCore.GetCommitOnSelectionChanged();
            }
            set
            {
                try
                {
                    this.listBoxCore.SetCommitOnSelectionChanged(value);
                }
                catch
                {
                    throw new PdfDocumentException("Could not set the CommitOnSelectionChanged property of the list box.");
                }
            }
        }

        #endregion
    }

    #endregion

    #region PdfFormRadioButton class

    /// <summary>
    /// Unlike the list box and the group, this wrapper does not derive from PdfFormField; it holds
    /// only the native widget and no Document.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]

    public class PdfFormRadioButton
    {
        /// <summary>
        /// Assigned once in the constructor, which accepts the value without a null check.
        /// </summary>
        internal talvira.IRadioWidget radioButtonCore;

        internal PdfFormRadioButton(talvira.IRadioWidget nativeObject)
        {
            this.radioButtonCore = nativeObject;
        }

        #region Public properties

        /// <summary>
        /// Name and Checked are read-only and unwrapped; BoundingRectangle is the only settable
        /// property.
        /// </summary>
        public string Name
        {
            get
            {
                return this.radioButtonCore.GetName();
            }
        }

        public bool Checked
        {
            get
            {
                return this.radioButtonCore.IsChecked();
            }
        }

        public RectangleF BoundingRectangle
        {
            get
            {
                return this.radioButtonCore.GetBoundingRectangle();
            }
            // Any failure while setting the rectangle is rethrown as PdfDocumentException, and the
            // native exception is discarded.
            set
            {
                try
                {
                    this.radioButtonCore.SetBoundingRectangle(value);
                }
                catch
                {
                    throw new PdfDocumentException("Could not set the bounding rectangle of the radio button.");
                }
            }
        }

        #endregion
    }

    #endregion

    #region PdfFormRadioButtonsGroup class

    [ClassInterface(ClassInterfaceType.AutoDual)]

    public class PdfFormRadioButtonsGroup : PdfFormField
    {
        /// <summary>
        /// Native group object, shared with the PdfFormField base in the same way as in the list
        /// box.
        /// </summary>
        internal talvira.ITextCollection radioGroupCore;

        internal PdfFormRadioButtonsGroup(talvira.ITextCollection nativeObject, Document document) :
            base(nativeObject, document)
        {
            this.radioGroupCore = nativeObject;
        }

        /// <summary>
        /// Applies the same null check as PdfFormListBox.Create before constructing the wrapper.
        /// </summary>
        internal static PdfFormRadioButtonsGroup Create(talvira.ITextCollection nativeObject, Document document)
        {
            if (nativeObject == null)
            {
                throw new PdfDocumentException("Could not create the form radio buttons group.");
            }
            else
            {
                return new PdfFormRadioButtonsGroup(nativeObject, document);
            }
        }

        #region Public methods

        /// <summary>
        /// Wraps the native widget returned by MeasureText for the given box and name; any failure,
        /// including one caused by a null name, becomes PdfDocumentException.
        /// </summary>
        public PdfFormRadioButton AddRadioButton(RectangleF box, string buttonName)
        {
            try
            {
                return new PdfFormRadioButton(this.radioGroupCore.MeasureText(box, buttonName));
            }
            catch
            {
                throw new PdfDocumentException("Could not add the radio button to the group. The radio button name must not be null.");
            }
        }

        /// <summary>
        /// Overload that also passes the page's native page. A null pdfPage throws when NativePage
        /// is read inside the try, so it too surfaces as PdfDocumentException.
        /// </summary>
        public PdfFormRadioButton AddRadioButton(RectangleF box, string buttonName, PdfPage pdfPage)
        {
            try
            {
                return new PdfFormRadioButton(this.radioGroupCore.MeasureTextWithFormat(box, buttonName, pdfPage.NativePage));
            }
            catch
            {
                throw new PdfDocumentException("Could not add the radio button to the group. The radio button name and the page must not be null.");
            }
        }

        /// <summary>
        /// Each SetCheckedRadioButton overload forwards its one argument to the native group and
        /// reports any failure as PdfDocumentException; the native exception is discarded.
        /// </summary>
        public void SetCheckedRadioButton(int index)
        {
            try
            {
                this.radioGroupCore.RemoveAt(index);
            }
            catch
            {
                throw new PdfDocumentException("Could not check the radio button at the given index. The index is out of range.");
            }
        }

        public void SetCheckedRadioButton(string name)
        {
            try
            {
                this.radioGroupCore.Remove(name);
            }
            catch
            {
                throw new PdfDocumentException("Could not check the radio button with the given name.");
            }
        }

        /// <summary>
        /// A null radioButton throws when its radioButtonCore field is read inside the try, so it
        /// surfaces as PdfDocumentException.
        /// </summary>
        public void SetCheckedRadioButton(PdfFormRadioButton radioButton)
        {
            try
            {
                this.radioGroupCore.Add2(radioButton.radioButtonCore);
            }
            catch
            {
                throw new PdfDocumentException("Could not check the radio button. The radio button must not be null and must belong to this group.");
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Count comes straight from the native EntryCount call, with no wrapping.
        /// </summary>
        public int Count
        {
            get
            {
                return this.radioGroupCore.EntryCount();
            }
        }

        /// <summary>
        /// Each read builds a new PdfFormRadioButton, so two lookups of the same index return
        /// different wrapper instances over whatever the native GetAt returns.
        /// </summary>
        public PdfFormRadioButton this[int index]
        {
            get
            {
                try
                {
                    return new PdfFormRadioButton(this.radioGroupCore.GetAt(index));
                }
                catch
                {
                    throw new PdfDocumentException("Could not get the radio button at the given index. The index is out of range.");
                }
            }
        }

        /// <summary>
        /// Lookup by name works the same way: a new wrapper is built on every call, and any native
        /// failure becomes PdfDocumentException.
        /// </summary>
        public PdfFormRadioButton this[string name]
        {
            get
            {
                try
                {
                    return new PdfFormRadioButton(this.radioGroupCore.GetByName(name));
                }
                catch
                {
                    throw new PdfDocumentException("Could not get the radio button with the given name.");
                }
            }
        }

        #endregion
    }

    #endregion
}
