namespace PacMap.Additionals.Exporting {
	/// <summary>
	/// Just an enum for easier work with packets
	/// </summary>
	public enum FileFormat {
		/// <summary>
		/// Output formats for exported packet lists.
		/// </summary>
		TXT,
		ODT,
		CSV
	}

}
