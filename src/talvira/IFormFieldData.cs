/*
 * Adds submission data on top of ISourceProvider: a target Url, submit flags, the field array and
 * whether fields without a value are included.
 */
using System;

namespace talvira
{
	internal interface IFormFieldData : ISourceProvider
	{
		string Url { get; set; }

		NativeFormSubmitFlags Flags { get; set; }

		IFormControl[] Fields { get; set; }

		bool IncludeNoValueFields { get; set; }
	}
}
