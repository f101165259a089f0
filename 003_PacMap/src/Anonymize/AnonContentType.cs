namespace PacMap.Anonymize {
	/// <summary>
	/// Just an enum to determine type of anonymization of child
	/// </summary>
	public enum AnonContentType {
		/// <summary>
		/// Determines no anonymization needed
		/// </summary>
		None,
		/// <summary>
		/// Determines static anonymization needed
		/// </summary>
		Static,
		/// <summary>
		/// Determines dynamic anonymization needed
		/// </summary>
		Dynamic, 
		/// <summary>
		/// Determines hash anonymization needed
		/// </summary>
		Hash,
		/// <summary>
		/// Determines standard anonymization needed
		/// </summary>
		Standard
	}

}
