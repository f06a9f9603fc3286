namespace talvira
{
	//the page events of a conversion (PageEvents): prepare a page, before and after rendering it, page image consumed
	internal delegate void ConversionCallbackOne(OpeningArgs args);

	internal delegate void ClickedHandler(ClickArgs args);

	internal delegate void ConversionCallbackThree(ResizeArgs args);

	internal delegate void ConversionCallbackFour(PageChangedArgs args);
}
