using System;
using System.Globalization;

namespace talvira
{
	/// <summary>
	/// This class encapsulates a floating point value to be written
	/// to the output PDF document
	/// </summary>
	[Serializable]
	internal class NumericElement : IStreamState
	{
		///<summary>Represents the encapsulated float value</summary>
		private double number;
		///<summary>Represents the PDF document</summary>
		private ZoomMode2 source;
		///<summary>Represents a flag specifying if it is really necessary to be converted or not</summary>
		private bool isActive = true;
		///<summary>The parent PDF object</summary>
		private LineCapStyle2 options;
		///<summary>Creates a floating point object with a specified value</summary>
		public NumericElement(double value)
		{
			number = value;
		}
		///<summary>Gets or sets the PDF document</summary>
		public ZoomMode2 Source
		{
			get
			{
				return source;
			}
			set
			{
				source = value;
			}
		}
		///<summary>Gets or sets the parent PDF object</summary>
		public LineCapStyle2 Options
		{
			get
			{
				return options;
			}
			set
			{
				options = value;
			}
		}
		///<summary>Gets or sets the flag specifying that a PDF object is needed to be converted or not</summary>
		public bool IsActive
		{
			get
			{
				return isActive;
			}
			set
			{
				isActive = value;
			}
		}
		///<summary>Gets the float being encapsulated</summary>
		public double Value
		{
			get
			{
				return number;
			}
		}
		///<summary>Sends the object to the PDF document.</summary>
		public void ApplyTo(ObjectStreamWriter pdfDocument)
		{
			// A null writer throws; nothing is written.
			if(pdfDocument == null)
			{
				throw new Exception("");
			}
			else
			{
				// At most five decimals with trailing zeros dropped, in invariant culture so the
				// separator is always a dot: 2.5 gives "2.5", 1.0 gives "1", 0.1234567 gives
				// "0.12346".
				pdfDocument.WriteString(number.ToString("0.#####", CultureInfo.InvariantCulture));
			}
		}
	}
}
