/*
 * Writes its state into an ObjectStreamWriter through ApplyTo and carries Source, Options and an
 * IsActive flag.
 */
namespace talvira
{
	internal interface IStreamState
	{
		void ApplyTo(ObjectStreamWriter styl);

		ZoomMode2 Source { get; set; }

		LineCapStyle2 Options { get; set; }

		bool IsActive { get; set; }
	}
}
