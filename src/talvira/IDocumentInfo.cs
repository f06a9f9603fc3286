/*
 * Holds title, author, subject, keywords, creator and creation date as settable properties, and
 * exposes Link as read-only.
 */
using System;

namespace talvira
{
	internal interface IDocumentInfo
	{
		string Title { get; set; }

		string Author { get; set; }

		string Subject { get; set; }

		string Keywords { get; set; }

		string Creator { get; set; }

		DateTime CreationDate { get; set; }

		PreferencesXmlWriter Link { get; }
	}
}
