/*
 * Gives the signature for handlers that take a sender object and a ParameterBag.
 */
namespace talvira
{
	internal delegate void ConversionEventHandler(object sender, ParameterBag ea);
}
