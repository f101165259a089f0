namespace PacMap.Anonymize {
	/// <summary>
	/// Just an enum for getting max length for protocol specific fields
	/// </summary>
	public enum AnonimizatorInput {
		/// <summary>
		/// Field width given to AnonMap. TCP uses WORD for 16-bit fields and DWORD for 32-bit
		/// fields.
		/// </summary>
		IPv4,
		IPv6,
		BYTE,
		WORD,
		DWORD,
		Unspecified
	}

}
