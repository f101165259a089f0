namespace PacMap.General {
	/// <summary>
	/// Just an enum for easier operations with basic configuration
	/// </summary>
	public enum AppMode {
		/// <summary>
		/// Default when there's no determining anything specific yet
		/// </summary>
		None,
		/// <summary>
		/// Default when some strange error hits
		/// </summary>
		Unspecified,
		/// <summary>
		/// Default mode when full packets sniff is needed
		/// </summary>
		Helper,
		/// <summary>
		/// Default mode when detailed packets sniff is needed
		/// </summary>
		AdvancedHelper,
		/// <summary>
		/// Enter when app should show just a version
		/// </summary>
		Version,
		/// <summary>
		/// The modes below select the operation the application performs for a run.
		/// </summary>
		ShowTraceFileContent,
		ShowSimplePacketInfo,
		PrintTraceFileContent,
		PrintAdvancedPacketInfo,
		ShowAdvancedPacketInfo,
		AnonMappings,
		ParsingXML,
		CreateConfig,
		ChangeDefaults
	}
}
