/*
 * Common operations on a form field: its name, value and default value, its read-only, required
 * and export flags, tooltip, appearance style, rectangle, page and flattening, as PdfFormField2
 * implements them.
 */
using System.Drawing;

namespace talvira
{
	internal interface IFormControl
	{
		ValueCell ᜟ();

		string FieldName();

		void SetFieldName(string name);

		object tj();

		void tk(object value);

		object DefaultValue();

		void SetDefaultValue(object value);

		bool ᜎ();

		void ᜏ(bool value);

		bool ᜐ();

		void ᜑ(bool value);

		bool atp();

		void atq(bool value);

		string atw();

		void atx(string value);

		AppearanceBase ats();

		void att(AppearanceBase value);

		RectangleF atu();

		void atv(RectangleF value);

		IRenderOptions tp();

		bool tn();

		void to(bool value);

		void Value(object value);

		bool IsReadOnly { set; }
	}
}
