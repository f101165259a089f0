namespace PacMap.Packet {
	/// <summary>
	/// Just an enum for easier work with directions
	/// </summary>
	public enum Direction : int {
		/// <summary>
		/// Decides whether source maps to the local port or the remote port.
		/// </summary>
		LocalToRemote = 0,
		RemoteToLocal = 1
	}

}
