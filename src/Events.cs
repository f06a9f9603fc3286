namespace EvoPdf
{
	/// <summary>
	/// Method that acts as a handler for the BeforeRenderHtmlInPage event
	/// </summary>
	/// <param name="eventParams">The renderer containing the event parameters</param>
	public delegate void BeforeRenderInPageDelegate(BeforeRenderInPageParams eventParams);

	/// <summary>
	/// Method that acts as a handler for the AfterRenderPdfPage event
	/// </summary>
	/// <param name="eventParams">The event parameters containing info about the added page</param>
	public delegate void AfterRenderPdfPageDelegate(AfterRenderPdfPageParams eventParams);

	/// <summary>
	/// Method that acts as a handler for the BeforeRenderPdfPage event
	/// </summary>
	/// <param name="eventParams">The event parameters containing info about the added page</param>
	public delegate void BeforeRenderPdfPageDelegate(BeforeRenderPdfPageParams eventParams);

	/// <summary>
	/// Method that acts as a handler for the BeforeRenderPdfPageWithTemplate event
	/// </summary>
	/// <param name="eventParams">The event parameters</param>
	public delegate void BeforeRenderTemplateInPdfPageDelegate(BeforeRenderTemplateInPdfPageParams eventParams);

	/// <summary>
	/// Method that acts as a handler for the ExternalPdfPageAdded event
	/// </summary>
	/// <param name="eventParams">The event parameters containing info about the added page</param>
	public delegate void ExternalPdfPageAddedDelegate(ExternalPdfPageAddedParams eventParams);

	/// <summary>
	/// Method that acts as a handler for the NavigationCompleted event
	/// </summary>
	/// <param name="eventParams">The event parameters containing info about the navigation</param>
	public delegate void NavigationCompletedDelegate(NavigationCompletedParams eventParams);
}
