namespace PacMap.Anonymize {
	/// <summary>
	/// Just an enum for easier work with packets
	/// </summary>
	public enum AnonValueType {
		/// <summary>
		/// How a value is shifted during anonymization.
		/// </summary>
		None,
		Add,
		Sub
	}
}
