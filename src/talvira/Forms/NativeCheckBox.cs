/*
 * A form control with one boolean, reached through a getter and a setter.
 */
namespace talvira
{
	internal interface NativeCheckBox : IFormControl
	{
		bool ᦶ();

		void ᦷ(bool value);
	}
}
