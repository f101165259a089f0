/*
 * Names the IP protocol numbers, with each member's value being the number itself. A cast of a
 * protocol byte therefore gives its member, and ProtocolsInfo.ProtocolsNo is keyed by these
 * values. The member names are also turned into text: GetPortName lower-cases TCP and UDP to build
 * keys such as "80/tcp".
 */
namespace PacMap.Protocols {
	/// <summary>
	/// The assigned IP protocol numbers (IANA), named by their keywords; each value is its number.
	/// </summary>
	public enum ProtocolType {
		/// <summary>
		/// The values run without a gap from 0 to 145, ten members to a line.
		/// </summary>
		HOPOPT = 0, ICMP = 1, IGMP = 2, GGP = 3, IPv4 = 4, ST = 5, TCP = 6, CBT = 7, EGP = 8, IGP = 9,
		BBN_RCC_MON = 10, NVP_II = 11, PUP = 12, ARGUS = 13, EMCON = 14, XNET = 15, CHAOS = 16, UDP = 17, MUX = 18, DCN_MEAS = 19,
		HMP = 20, PRM = 21, XNS_IDP = 22, TRUNK_1 = 23, TRUNK_2 = 24, LEAF_1 = 25, LEAF_2 = 26, RDP = 27, IRTP = 28, ISO_TP4 = 29,
		NETBLT = 30, MFE_NSP = 31, MERIT_INP = 32, DCCP = 33, _3PC = 34, IDPR = 35, XTP = 36, DDP = 37, IDPR_CMTP = 38, TP_PlusPlus = 39,
		IL = 40, IPv6 = 41, SDRP = 42, IPv6_Route = 43, IPv6_Frag = 44, IDRP = 45, RSVP = 46, GRE = 47, DSR = 48, BNA = 49,
		ESP = 50, AH = 51, I_NLSP = 52, SWIPE = 53, NARP = 54, Min_IPv4 = 55, TLSP = 56, SKIP = 57, IPv6_ICMP = 58, IPv6_NoNxt = 59,
		IPv6_Opts = 60, AnyHostInternal = 61, CFTP = 62, AnyLocalNetwork = 63, SAT_EXPAK = 64, KRYPTOLAN = 65, RVD = 66, IPPC = 67, AnyDistributedFileSystem = 68, SAT_MON = 69,
		VISA = 70, IPCV = 71, CPNX = 72, CPHB = 73, WSN = 74, PVP = 75, BR_SAT_MON = 76, SUN_ND = 77, WB_MON = 78, WB_EXPAK = 79,
		ISO_IP = 80, VMTP = 81, SECURE_VMTP = 82, VINES = 83, IPTM = 84, NSFNET_IGP = 85, DGP = 86, TCF = 87, EIGRP = 88, OSPFIGP = 89,
		Sprite_RPC = 90, LARP = 91, MTP = 92, AX_25 = 93, IPIP = 94, MICP = 95, SCC_SP = 96, ETHERIP = 97, ENCAP = 98, AnyPrivateEncryption = 99,
		GMTP = 100, IFMP = 101, PNNI = 102, PIM = 103, ARIS = 104, SCPS = 105, QNX = 106, A_N = 107, IPComp = 108, SNP = 109,
		Compaq_Peer = 110, IPX_in_IP = 111, VRRP = 112, PGM = 113, Any0HopProtocol = 114, L2TP = 115, DDX = 116, IATP = 117, STP = 118, SRP = 119,
		UTI = 120, SMP = 121, SM = 122, PTP = 123, ISIS_over_IPv4 = 124, FIRE = 125, CRTP = 126, CRUDP = 127, SSCOPMCE = 128, IPLT = 129,
		SPS = 130, PIPE = 131, SCTP = 132, FC = 133, RSVP_E2E_IGNORE = 134, Mobility_Header = 135, UDPLite = 136, MPLS_in_IP = 137, manet = 138, HIP = 139,
		/// <summary>
		/// No member is declared from 146 to 252, so such a number has no key in ProtocolsNo and
		/// Enum.IsDefined is false for it. A cast to ProtocolType still succeeds, but ToString then
		/// gives the number.
		/// </summary>
		Shim6 = 140, WESP = 141, ROHC = 142, Ethernet = 143, AGGFRAG = 144, NSH = 145,
		/// <summary>
		/// Only 253, 254 and 255 are declared above 145.
		/// </summary>
		Experimentation_253 = 253, Experimentation_254 = 254, Reserved = 255
	}
}
