namespace talvira
{
	//the kind of licence a key was issued for (UserRecord.Role)
	internal enum AccountType
	{
		/// <summary>
		/// Full is 0, so an unset AccountType reads as Full.
		/// </summary>
		Full,
		Customer,
		Commission
	}

	//whether a licence never expires or runs until its expiry date (UserRecord.Active)
	internal enum ActiveState
	{
		/// <summary>
		/// Permanent is 0, so an unset ActiveState reads as Permanent.
		/// </summary>
		Permanent,
		Timed
	}
}
