namespace PacMap.Packet {
	/// <summary>
	/// What the packet packager is busy with; reported with its progress.
	/// </summary>
	public enum AppStatus {
		/// <summary>
		/// Zero stands for ready, so it is the default value.
		/// </summary>
		Ready = 0,
		ReadingFile,
		SavingFile,
		Working,
		AnonMappings
	}
}
