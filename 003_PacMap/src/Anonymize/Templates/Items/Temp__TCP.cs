/*
 * Holds the TCP settings of an anonymization template: how each port and each TCP header field is
 * changed, with replacement values and port masks, and reads and writes them as XML option
 * elements. Import scans a protocol element's option children by their name attribute and checks
 * each one. It overwrites only the fields whose option passes and reports each problem through
 * AppSettings.AddNewError, then moves on. Export builds a protocol element from the current
 * fields, using the same option names and attributes, so its output has the shape Import reads.
 * The TryParse helpers let Import read replacement values as decimal text or as hex with a 0x
 * prefix, which is the form Export writes.
 */
namespace PacMap.Anonymize.Templates.Items
{
	//------------------------------------------------------------------------------------------

	using System;
	using System.Globalization;
	using System.Xml.Linq;
	using System.Collections.Generic;

	using PacMap.General;
	using PacMap.General.Masks;

	using PacMap.Anonymize.Transactions;

	/// <summary>
	/// Holds the TCP rules of the template that owns it, changed by Import and written by Export.
	/// </summary>
	public class Temp__TCP : Temp__base
	{
		public Temp__TCP(Template owner) : base(owner) { }

		//*****************************************************************

		public AnonymizationType General { get { return this.___Anon__TCP__General; } } // by default is None
		public byte General_ReplaceWith { get { return this.___Anon__TCP__General_ReplaceWith; } } // by default is 0
		/// <summary>
		/// Each port pairs a value transaction with a port mask. Import sets a mask only together
		/// with an accepted transaction.
		/// </summary>
		public AnonValueTransaction Local { get { return this.___Anon__TCP__Local; } }
		public MaskPorts Local_Mask { get { return this.___Anon__TCP__Local_Mask; } }
		public AnonValueTransaction Remote { get { return this.___Anon__TCP__Remote; } }
		public MaskPorts Remote_Mask { get { return this.___Anon__TCP__Remote_Mask; } }
		public AnonValueTransaction Source { get { return this.___Anon__TCP__Source; } }
		public MaskPorts Source_Mask { get { return this.___Anon__TCP__Source_Mask; } }
		public AnonValueTransaction Destination { get { return this.___Anon__TCP__Destination; } }
		public MaskPorts Destination_Mask { get { return this.___Anon__TCP__Destination_Mask; } }

		public AnonymizationType SequenceNumber { get { return this.___Anon__TCP__SequenceNumber; } }		// by default is None
		public uint SequenceNumber_ReplaceWith { get { return this.___Anon__TCP__SequenceNumber_ReplaceWith; } } // by default is 0
		public AnonymizationType AcknowledgmentNumber { get { return this.___Anon__TCP__AcknowledgmentNumber; } }
		public uint AcknowledgmentNumber_ReplaceWith { get { return this.___Anon__TCP__AcknowledgmentNumber_ReplaceWith; } }
		public AnonymizationType Flags { get { return this.___Anon__TCP__Flags; } }
		public int Flags_ReplaceWith { get { return this.___Anon__TCP__Flags_ReplaceWith; } }
		public AnonymizationType WindowSize { get { return this.___Anon__TCP__WindowSize; } }
		public int WindowSize_ReplaceWith { get { return this.___Anon__TCP__WindowSize_ReplaceWith; } }
		public AnonymizationType UrgentPointer { get { return this.___Anon__TCP__UrgentPointer; } }
		public int UrgentPointer_ReplaceWith { get { return this.___Anon__TCP__UrgentPointer_ReplaceWith; } }
		public AnonymizationType HeaderOptions { get { return this.___Anon__TCP__HeaderOptions; } }
		public byte HeaderOptions_ReplaceWith { get { return this.___Anon__TCP__HeaderOptions_ReplaceWith; } }

		/// <summary>
		/// Content is kept as the AnonContentType that Import parses for every option, while the
		/// header fields store the converted AnonymizationType.
		/// </summary>
		public AnonContentType Content { get { return this.___Anon__TCP__Content; } } // by default is Standard
		public byte Content_ReplaceWith { get { return this.___Anon__TCP__Content_ReplaceWith; } } // by default is 0

		//*****************************************************************

		private AnonymizationType			___Anon__TCP__General						=	AnonymizationType.None;
		private byte							___Anon__TCP__General_ReplaceWith			=	0;
		private AnonValueTransaction			___Anon__TCP__Local							=	new AnonValueTransaction();
		private AnonValueTransaction			___Anon__TCP__Remote						=	new AnonValueTransaction();
		private AnonValueTransaction			___Anon__TCP__Source						=	new AnonValueTransaction();
		private AnonValueTransaction			___Anon__TCP__Destination					=	new AnonValueTransaction();
		private MaskPorts						___Anon__TCP__Local_Mask					=	new MaskPorts();
		private MaskPorts						___Anon__TCP__Remote_Mask					=	new MaskPorts();
		private MaskPorts						___Anon__TCP__Source_Mask					=	new MaskPorts();
		private MaskPorts						___Anon__TCP__Destination_Mask				=	new MaskPorts();
		private AnonymizationType			___Anon__TCP__SequenceNumber				=	AnonymizationType.None;
		private AnonymizationType			___Anon__TCP__AcknowledgmentNumber			=	AnonymizationType.None;
		private AnonymizationType			___Anon__TCP__Flags							=	AnonymizationType.None;
		private AnonymizationType			___Anon__TCP__WindowSize					=	AnonymizationType.None;
		private AnonymizationType			___Anon__TCP__UrgentPointer					=	AnonymizationType.None;
		private AnonymizationType			___Anon__TCP__HeaderOptions					=	AnonymizationType.None;
		private AnonContentType				___Anon__TCP__Content						=	AnonContentType.Standard;

		/// <summary>
		/// A replacement only matters when its type is Static, and Export writes it only then. The
		/// widths differ: uint for sequence and acknowledgment numbers, int for flags, window size
		/// and urgent pointer, and byte for header options and content. The field's type decides
		/// which TryParse helper Import uses.
		/// </summary>
		private uint							___Anon__TCP__SequenceNumber_ReplaceWith	=	0;
		private uint							___Anon__TCP__AcknowledgmentNumber_ReplaceWith					=	0;
		private int							___Anon__TCP__Flags_ReplaceWith						=	0;
		private int							___Anon__TCP__WindowSize_ReplaceWith				=	0;
		private int							___Anon__TCP__UrgentPointer_ReplaceWith				=	0;
		private byte							___Anon__TCP__HeaderOptions_ReplaceWith				=	0;
		private byte							___Anon__TCP__Content_ReplaceWith			=	0;

		//*****************************************************************

		internal static bool TryParseUInt(string text, out uint value)
		{
			// Text starting with 0x or 0X has the prefix cut off and is read as hex in the
			// invariant culture, so "0x1F" gives 31 and "0x" alone fails. Other text is read as
			// decimal with the current culture, so "31" also gives 31. The text must not be null,
			// and Import calls this only after finding the attribute.
			if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
				return uint.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value);
			// Decimal text may carry a sign, but a negative value such as "-1" fails for uint. On
			// any failure the out value is 0.
			return uint.TryParse(text, out value);
		}

		/// <summary>
		/// Follows the same two forms as TryParseUInt, but for int. Hex text is taken as the bit
		/// pattern, so "0xFFFFFFFF" gives -1. Export formats -1 with 0x{0:X} as that same text, so
		/// negative values come back unchanged.
		/// </summary>
		internal static bool TryParseInt(string text, out int value)
		{
			if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
				return int.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value);
			// Decimal text may carry a sign here, so "-1" is accepted as well.
			return int.TryParse(text, out value);
		}

		/// <summary>
		/// Follows the same rules for a byte: "0xFF" and "255" both give 255. "0x1FF" and "256"
		/// overflow, so the call returns false and sets the value to 0.
		/// </summary>
		internal static bool TryParseByte(string text, out byte value)
		{
			if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
				return byte.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value);
			return byte.TryParse(text, out value);
		}

		//*****************************************************************

		public void Import(XElement element)
		{
			// A missing element leaves every field as it is. Import never resets fields; it only
			// overwrites those whose options are accepted.
			if (element == null) return;

			// Only direct option children are read. Other child elements are ignored.
			IEnumerable<XElement> options = element.Elements("option");

			// Each slot keeps the last option with its name, so when a name appears twice the
			// later option wins and the earlier one is never checked.
			XElement local_port					=	null;
			XElement remote_port				=	null;
			XElement source_port				=	null;
			XElement destination_port			=	null;
			XElement seq						=	null;
			XElement ack						=	null;
			XElement flags						=	null;
			XElement window_size				=	null;
			XElement urgent						=	null;
			XElement header						=	null;
			XElement content					=	null;

			foreach (XElement opt in options)
			{
				// An option without a name attribute gives null here and matches none of the names
				// below, so it is ignored.
				string name_value = (string)opt.Attribute("name");

				if (name_value == "local-port") local_port = opt;
				if (name_value == "remote-port") remote_port = opt;
				if (name_value == "source-port") source_port = opt;
				if (name_value == "destination-port") destination_port = opt;
				if (name_value == "sequence-number") seq = opt;
				if (name_value == "acknowledgment-number") ack = opt;
				if (name_value == "flags") flags = opt;
				if (name_value == "window-size") window_size = opt;
				if (name_value == "urgent-pointer") urgent = opt;
				if (name_value == "header-options") header = opt;
				if (name_value == "content") content = opt;
			}

			// A port option needs a value-action attribute, and without one the option, mask
			// included, is skipped without an error. The transaction is stored only if it is
			// correct. The mask is checked only after that, so a bad value-action also drops a
			// valid mask.
			if (local_port != null)
			{
				string     value			=	(string)local_port.Attribute("value-action");
				string     mask				=	(string)local_port.Attribute("mask");

				if (value != null)
				{
					AnonValueTransaction transaction = new AnonValueTransaction(value);
					if (transaction.IsCorrect)
					{
						___Anon__TCP__Local					=	transaction;
						if (mask != null)
						{
							MaskPorts mask_ports = MaskPorts.Parse(mask);
							if (mask_ports.IsCorrect)
							{
								// A mask is accepted when it is empty or has length 2. A parsed
								// mask of any other length is reported, and the previous mask
								// stays.
								if (mask_ports.IsEmpty || (!mask_ports.IsEmpty && mask_ports.Length == 2))
								{
									___Anon__TCP__Local_Mask = mask_ports;
								}
								else
								{
									AppSettings.AddNewError(string.Format("TCP Local Port \"Mask length = 2\" was expected"));
								}
							}
							else
							{
								// Errors carry the port's name as a prefix so the log shows which
								// option failed.
								AppSettings.AddNewError(string.Format("TCP Local Port {0}", mask_ports.LastError));
							}
						}
					}
					else
					{
						AppSettings.AddNewError(string.Format("TCP Local Port {0}", transaction.LastError));
					}
				}
			}

			// Remote, source and destination ports take the same steps as the local port. Each
			// writes only its own transaction and mask fields and puts its own name in its errors.
			if (remote_port != null)
			{
				string value = (string)remote_port.Attribute("value-action");
				string mask = (string)remote_port.Attribute("mask");

				if (value != null)
				{
					AnonValueTransaction transaction = new AnonValueTransaction(value);

					if (transaction.IsCorrect)
					{
						___Anon__TCP__Remote = transaction;
						if (mask != null)
						{
							MaskPorts mask_ports = MaskPorts.Parse(mask);
							if (mask_ports.IsCorrect)
							{
								if (mask_ports.IsEmpty || (!mask_ports.IsEmpty && mask_ports.Length == 2))
								{
									___Anon__TCP__Remote_Mask = mask_ports;
								}
								else
								{
									AppSettings.AddNewError(string.Format("TCP Remote Port \"Mask length = 2\" was expected"));
								}
							}
							else
							{
								AppSettings.AddNewError(string.Format("TCP Remote Port {0}", mask_ports.LastError));
							}
						}
					}
					else
					{
						AppSettings.AddNewError(string.Format("TCP Remote Port {0}", transaction.LastError));
					}
				}
			}

			if (source_port != null)
			{
				string value = (string)source_port.Attribute("value-action");
				string mask = (string)source_port.Attribute("mask");

				if (value != null)
				{
					AnonValueTransaction transaction = new AnonValueTransaction(value);

					if (transaction.IsCorrect)
					{
						___Anon__TCP__Source = transaction;
						if (mask != null)
						{
							MaskPorts mask_ports = MaskPorts.Parse(mask);
							if (mask_ports.IsCorrect)
							{
								if (mask_ports.IsEmpty || (!mask_ports.IsEmpty && mask_ports.Length == 2))
								{
									___Anon__TCP__Source_Mask = mask_ports;
								}
								else
								{
									AppSettings.AddNewError(string.Format("TCP Source Port \"Mask length = 2\" was expected"));
								}
							}
							else
							{
								AppSettings.AddNewError(string.Format("TCP Source Port {0}", mask_ports.LastError));
							}
						}
					}
					else
					{
						AppSettings.AddNewError(string.Format("TCP Source Port {0}", transaction.LastError));
					}
				}
			}

			if (destination_port != null)
			{
				string value = (string)destination_port.Attribute("value-action");
				string mask = (string)destination_port.Attribute("mask");

				if (value != null)
				{
					AnonValueTransaction transaction = new AnonValueTransaction(value);

					if (transaction.IsCorrect)
					{
						___Anon__TCP__Destination = transaction;
						if (mask != null)
						{
							MaskPorts mask_ports = MaskPorts.Parse(mask);
							if (mask_ports.IsCorrect)
							{
								if (mask_ports.IsEmpty || (!mask_ports.IsEmpty && mask_ports.Length == 2))
								{
									___Anon__TCP__Destination_Mask = mask_ports;
								}
								else
								{
									AppSettings.AddNewError(string.Format("TCP Destination Port \"Mask length = 2\" was expected"));
								}
							}
							else
							{
								AppSettings.AddNewError(string.Format("TCP Destination Port {0}", mask_ports.LastError));
							}
						}
					}
					else
					{
						AppSettings.AddNewError(string.Format("TCP Destination Port {0}", transaction.LastError));
					}
				}
			}

			// Header field options use the anon attribute, which is parsed as a content type and
			// then converted. Only Dynamic, Hash and Static are stored. Any other converted result
			// leaves the field unchanged and reports nothing.
			if (seq != null)
			{
				string anon = (string)seq.Attribute("anon");
				string replace = (string)seq.Attribute("replace");

				if (anon != null)
				{
					AnonContentType AnonMapping;
					if (GeneralExt.TryParse_AnonMappingValue(anon, out AnonMapping))
					{
						AnonymizationType tmp = GeneralExt.ConvertToAnonymizationType(AnonMapping);

						// Dynamic and Hash ignore the replace attribute and leave the earlier
						// replacement value in place.
						if (tmp == AnonymizationType.Dynamic || tmp == AnonymizationType.Hash)
							___Anon__TCP__SequenceNumber = tmp;
						else if (tmp == AnonymizationType.Static)
						{
							// Static needs a replace attribute. Without one, the type is not
							// changed and an error is reported.
							if (replace != null)
							{
								___Anon__TCP__SequenceNumber = tmp;
								// If the replace text does not parse, the replacement becomes 0
								// and the fault is reported.
								if (!TryParseUInt(replace, out ___Anon__TCP__SequenceNumber_ReplaceWith))
									AppSettings.AddNewError("TCP Sequence Number Replace Tag has bad value");
							}
							else
								AppSettings.AddNewError("TCP Sequence Number Replace Tag is missing");
						}
					}

					else
						AppSettings.AddNewError("TCP Sequence Number AnonMapping has bad value");
				}
			}

			// Follows the same steps as the sequence number, with a uint replacement.
			if (ack != null)
			{
				string anon = (string)ack.Attribute("anon");
				string replace = (string)ack.Attribute("replace");

				if (anon != null)
				{
					AnonContentType AnonMapping;
					if (GeneralExt.TryParse_AnonMappingValue(anon, out AnonMapping))
					{
						AnonymizationType tmp = GeneralExt.ConvertToAnonymizationType(AnonMapping);

						if (tmp == AnonymizationType.Dynamic || tmp == AnonymizationType.Hash)
							___Anon__TCP__AcknowledgmentNumber = tmp;
						else if (tmp == AnonymizationType.Static)
						{
							if (replace != null)
							{
								___Anon__TCP__AcknowledgmentNumber = tmp;
								if (!TryParseUInt(replace, out ___Anon__TCP__AcknowledgmentNumber_ReplaceWith))
									AppSettings.AddNewError("TCP Acknowledgment Number Replace Tag has bad value");
							}
							else
								AppSettings.AddNewError("TCP Acknowledgment Number Replace Tag is missing");
						}
					}

					else
						AppSettings.AddNewError("TCP Acknowledgment Number AnonMapping has bad value");
				}
			}

			// Flags, window size and urgent pointer take the same steps but read the replacement
			// as an int through TryParseInt, so any value in int range is accepted; for example,
			// "0x12" gives 18.
			if (flags != null)
			{
				string anon = (string)flags.Attribute("anon");
				string replace = (string)flags.Attribute("replace");

				if (anon != null)
				{
					AnonContentType AnonMapping;
					if (GeneralExt.TryParse_AnonMappingValue(anon, out AnonMapping))
					{
						AnonymizationType tmp = GeneralExt.ConvertToAnonymizationType(AnonMapping);

						if (tmp == AnonymizationType.Dynamic || tmp == AnonymizationType.Hash)
							___Anon__TCP__Flags = tmp;
						else if (tmp == AnonymizationType.Static)
						{
							if (replace != null)
							{
								___Anon__TCP__Flags = tmp;
								// As with the sequence number, the type is already Static when
								// parsing fails, so bad text leaves a replacement of 0 along with
								// the error.
								if (!TryParseInt(replace, out ___Anon__TCP__Flags_ReplaceWith))
									AppSettings.AddNewError("TCP Flags Replace Tag has bad value");
							}
							else
								AppSettings.AddNewError("TCP Flags Replace Tag is missing");
						}
					}

					else
						AppSettings.AddNewError("TCP Flags AnonMapping has bad value");
				}
			}

			// Follows the same steps as flags, with an int replacement.
			if (window_size != null)
			{
				string anon = (string)window_size.Attribute("anon");
				string replace = (string)window_size.Attribute("replace");

				if (anon != null)
				{
					AnonContentType AnonMapping;
					if (GeneralExt.TryParse_AnonMappingValue(anon, out AnonMapping))
					{
						AnonymizationType tmp = GeneralExt.ConvertToAnonymizationType(AnonMapping);

						if (tmp == AnonymizationType.Dynamic || tmp == AnonymizationType.Hash)
							___Anon__TCP__WindowSize = tmp;
						else if (tmp == AnonymizationType.Static)
						{
							if (replace != null)
							{
								___Anon__TCP__WindowSize = tmp;
								if (!TryParseInt(replace, out ___Anon__TCP__WindowSize_ReplaceWith))
									AppSettings.AddNewError("TCP Window Size Replace Tag has bad value");
							}
							else
								AppSettings.AddNewError("TCP Window Size Replace Tag is missing");
						}
					}

					else
						AppSettings.AddNewError("TCP Window Size AnonMapping has bad value");
				}
			}

			// Follows the same steps as flags, with an int replacement.
			if (urgent != null)
			{
				string anon = (string)urgent.Attribute("anon");
				string replace = (string)urgent.Attribute("replace");

				if (anon != null)
				{
					AnonContentType AnonMapping;
					if (GeneralExt.TryParse_AnonMappingValue(anon, out AnonMapping))
					{
						AnonymizationType tmp = GeneralExt.ConvertToAnonymizationType(AnonMapping);

						if (tmp == AnonymizationType.Dynamic || tmp == AnonymizationType.Hash)
							___Anon__TCP__UrgentPointer = tmp;
						else if (tmp == AnonymizationType.Static)
						{
							if (replace != null)
							{
								___Anon__TCP__UrgentPointer = tmp;
								if (!TryParseInt(replace, out ___Anon__TCP__UrgentPointer_ReplaceWith))
									AppSettings.AddNewError("TCP Urgent Pointer Replace Tag has bad value");
							}
							else
								AppSettings.AddNewError("TCP Urgent Pointer Replace Tag is missing");
						}
					}

					else
						AppSettings.AddNewError("TCP Urgent Pointer AnonMapping has bad value");
				}
			}

			if (header != null)
			{
				string anon = (string)header.Attribute("anon");
				string replace = (string)header.Attribute("replace");

				// The replacement must fit a byte. Text that is too large, such as "0x1FF", is
				// reported.
				if (anon != null)
				{
					AnonContentType AnonMapping;
					if (GeneralExt.TryParse_AnonMappingValue(anon, out AnonMapping))
					{
						AnonymizationType tmp = GeneralExt.ConvertToAnonymizationType(AnonMapping);

						if (tmp == AnonymizationType.Dynamic || tmp == AnonymizationType.Hash)
							___Anon__TCP__HeaderOptions = tmp;
						else if (tmp == AnonymizationType.Static)
						{
							if (replace != null)
							{
								___Anon__TCP__HeaderOptions = tmp;
								if (!TryParseByte(replace, out ___Anon__TCP__HeaderOptions_ReplaceWith))
									AppSettings.AddNewError("TCP Header Options Replace Tag has bad value");
							}
							else
								AppSettings.AddNewError("TCP Header Options Replace Tag is missing");
						}
					}

					else
						AppSettings.AddNewError("TCP Header Options AnonMapping has bad value");
				}
			}

			// Content reads the content-anon attribute and stores the parsed content type without
			// converting it, so Standard is a valid stored value here, unlike for the header
			// fields.
			if (content != null)
			{
				string anon = (string)content.Attribute("content-anon");
				string replace = (string)content.Attribute("replace");

				if (anon != null)
				{
					AnonContentType _anon_content_type;
					if (GeneralExt.TryParse_AnonMappingValue(anon, out _anon_content_type))
					{
						// Any parsed type other than Dynamic, Hash, Standard or Static is not
						// applied and reports no error. The returns below end Import. This is the
						// last block, so nothing is skipped now, but code added after it would not
						// run in these cases.
						if (_anon_content_type == AnonContentType.Dynamic
						|| _anon_content_type == AnonContentType.Hash
						|| _anon_content_type == AnonContentType.Standard) {
							___Anon__TCP__Content = _anon_content_type;
							return;
						}
						else if (_anon_content_type == AnonContentType.Static)
						{
							// Static needs a replace attribute. Without one, the content type
							// stays as before and the error below is reported.
							if (replace != null)
							{
								___Anon__TCP__Content = _anon_content_type;
								// A byte is expected. Text that does not parse, or that is out of
								// range, is reported.
								if (!TryParseByte(replace, out ___Anon__TCP__Content_ReplaceWith))
									AppSettings.AddNewError("TCP Content Replace Tag has bad value");
								return;
							}

							AppSettings.AddNewError("TCP Content Replace Tag is missing");
							return;
						}
					}

					else
					AppSettings.AddNewError("TCP Content AnonMapping has bad value");				
				}
			}
		}

		//*****************************************************************

		public XElement Export()
		{
			// The protocol element is always returned. Its options are added only when
			// template.IsEmpty is false.
			XElement element = new XElement("protocol");
			element.SetAttributeValue("name", "TCP");

			if (!template.IsEmpty)
			{
				// All eleven options are written whatever their values, using the names and
				// attributes Import reads. Import matches options by name, so their order does not
				// matter to it.
				XElement local_port						=	new XElement("option");
				XElement remote_port					=	new XElement("option");
				XElement source_port					=	new XElement("option");
				XElement destination_port				=	new XElement("option");
				XElement seq							=	new XElement("option");
				XElement ack							=	new XElement("option");
				XElement flags							=	new XElement("option");
				XElement window_size					=	new XElement("option");
				XElement urgent							=	new XElement("option");
				XElement header							=	new XElement("option");
				XElement content						=	new XElement("option");

				source_port.SetAttributeValue("name", "source-port");
				destination_port.SetAttributeValue("name", "destination-port");
				local_port.SetAttributeValue("name", "local-port");
				remote_port.SetAttributeValue("name", "remote-port");
				seq.SetAttributeValue("name", "sequence-number");
				ack.SetAttributeValue("name", "acknowledgment-number");
				flags.SetAttributeValue("name", "flags");
				window_size.SetAttributeValue("name", "window-size");
				urgent.SetAttributeValue("name", "urgent-pointer");
				header.SetAttributeValue("name", "header-options");
				content.SetAttributeValue("name", "content");

				// SetAttributeValue leaves out an attribute whose value is null. A null Command or
				// converted string therefore drops that attribute instead of writing an empty one.
				source_port.SetAttributeValue("value-action", ___Anon__TCP__Source.Command);
				destination_port.SetAttributeValue("value-action", ___Anon__TCP__Destination.Command);
				local_port.SetAttributeValue("value-action", ___Anon__TCP__Local.Command);
				remote_port.SetAttributeValue("value-action", ___Anon__TCP__Remote.Command);
				seq.SetAttributeValue("anon", GeneralExt.ConvertToString(this.___Anon__TCP__SequenceNumber));
				ack.SetAttributeValue("anon", GeneralExt.ConvertToString(this.___Anon__TCP__AcknowledgmentNumber));
				flags.SetAttributeValue("anon", GeneralExt.ConvertToString(this.___Anon__TCP__Flags));
				window_size.SetAttributeValue("anon", GeneralExt.ConvertToString(this.___Anon__TCP__WindowSize));
				urgent.SetAttributeValue("anon", GeneralExt.ConvertToString(this.___Anon__TCP__UrgentPointer));
				header.SetAttributeValue("anon", GeneralExt.ConvertToString(this.___Anon__TCP__HeaderOptions));
				// Content is written under content-anon, the attribute Import reads for it, while
				// the header fields use anon.
				content.SetAttributeValue("content-anon", GeneralExt.ConvertToString(this.___Anon__TCP__Content));

				source_port.SetAttributeValue("mask", this.___Anon__TCP__Source_Mask.ToString());
				destination_port.SetAttributeValue("mask", this.___Anon__TCP__Destination_Mask.ToString());
				local_port.SetAttributeValue("mask", this.___Anon__TCP__Local_Mask.ToString());
				remote_port.SetAttributeValue("mask", this.___Anon__TCP__Remote_Mask.ToString());

				// A replace attribute is written only for Static values, as 0x followed by
				// uppercase hex with no padding. For example, a sequence number of 4660 becomes
				// "0x1234", and TryParseUInt reads that prefix back as hex.
				if (this.___Anon__TCP__SequenceNumber == AnonymizationType.Static)
					seq.SetAttributeValue("replace", string.Format("0x{0:X}", this.___Anon__TCP__SequenceNumber_ReplaceWith));

				if (this.___Anon__TCP__AcknowledgmentNumber == AnonymizationType.Static)
					ack.SetAttributeValue("replace", string.Format("0x{0:X}", this.___Anon__TCP__AcknowledgmentNumber_ReplaceWith));

				if (this.___Anon__TCP__Flags == AnonymizationType.Static)
					flags.SetAttributeValue("replace", string.Format("0x{0:X}", this.___Anon__TCP__Flags_ReplaceWith));

				if (this.___Anon__TCP__WindowSize == AnonymizationType.Static)
					window_size.SetAttributeValue("replace", string.Format("0x{0:X}", this.___Anon__TCP__WindowSize_ReplaceWith));

				if (this.___Anon__TCP__UrgentPointer == AnonymizationType.Static)
					urgent.SetAttributeValue("replace", string.Format("0x{0:X}", this.___Anon__TCP__UrgentPointer_ReplaceWith));

				if (this.___Anon__TCP__HeaderOptions == AnonymizationType.Static)
					header.SetAttributeValue("replace", string.Format("0x{0:X}", this.___Anon__TCP__HeaderOptions_ReplaceWith));

				// The content replacement is a byte, so it is written as at most two hex digits;
				// 255 becomes "0xFF", which TryParseByte accepts.
				if (this.___Anon__TCP__Content == AnonContentType.Static)
					content.SetAttributeValue("replace", string.Format("0x{0:X}", this.___Anon__TCP__Content_ReplaceWith));

				// The children are appended in this fixed order, starting with the four ports and
				// ending with content.
				element.Add(local_port);
				element.Add(remote_port);
				element.Add(source_port);
				element.Add(destination_port);
				element.Add(seq);
				element.Add(ack);
				element.Add(flags);
				element.Add(window_size);
				element.Add(urgent);
				element.Add(header);
				element.Add(content);
			}

			return element; // If template was deleted then method Export returns empty element <protocol name="TCP" />							
		}

		//*****************************************************************
		
	}

}
