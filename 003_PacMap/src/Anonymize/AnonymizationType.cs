namespace PacMap.Anonymize{
    /// <summary>
    /// Just an enum to determine type of anonymization
    /// </summary>
    public enum AnonymizationType
    {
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
		/// Determines that the address is hidden only in part, by its mask
		/// </summary>
		HidePartialIP
    }
}
