/*
 * A form control with a string and an ActionSet, each reached through a getter and a setter.
 */
namespace talvira
{
	internal interface IActionable : IFormControl
	{
		string asy();

		void ᦰ(string value);

		ActionSet ᦱ();

		void ᦲ(ActionSet value);
	}
}
