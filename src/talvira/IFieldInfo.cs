/*
 * Exposes field data in which several values are split into a get-only and a set-only property of
 * the same type, such as Host and Flags or Visible and IsHidden.
 */
using System;

namespace talvira
{
	internal interface IFieldInfo
	{
		IBoxLayout Appearance { get; }

		string Title { get; set; }

		StyleFlags Container { get; }

		StyleFlags Color { set; }

		IStreamBlob Page { get; }

		string Caption { get; }

		string Contents { set; }

		string Tooltip { get; }

		string Subject { set; }

		bool Visible { get; }

		bool IsHidden { set; }

		BorderStyle3 Host { get; }

		BorderStyle3 Flags { set; }
	}
}
