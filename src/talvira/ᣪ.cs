namespace talvira
{
	internal delegate void ᣪ(Anchor anchor);
}
