namespace EvoPdf
{
	/// <summary>
	/// The icon used to represent the attached file
	/// </summary>
	public enum FileAttachmentIcon
	{
		/// <summary>
		/// PushPin
		/// </summary>
		PushPin = 0,
		/// <summary>
		/// Paperclip
		/// </summary>
		Paperclip = 1
	}
}
