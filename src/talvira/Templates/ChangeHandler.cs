/*
 * Delegate for handlers that take one Slot2 and return nothing.
 */
namespace talvira
{
	internal delegate void ChangeHandler(Slot2 slot);
}
