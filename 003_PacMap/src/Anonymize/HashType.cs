namespace PacMap.Anonymize {
	/// <summary>
	/// Hash algorithm enum
	/// </summary>
	public enum HashType {
		/// <summary>
		/// Hash choice for hash anonymization.
		/// </summary>
		User,
		MD5,
		SHA1
	}
}
