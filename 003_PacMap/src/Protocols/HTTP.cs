/*
 * Parses one payload as an HTTP request or response. It splits the payload into a start line,
 * header lines up to the first empty line, and the body bytes after it. The constructor copies a
 * few values (GET target, Host and Cookie; response status, Date, Expires and Set-Cookie) into
 * private fields. Anonymize replaces those fields and may rotate the header list;
 * UpdateSpecialDataFields then writes the fields back into the header lines. Save reassembles the
 * lines with CRLF plus the body, and GetFullInformation builds a display tree and position ranges
 * from the same state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PacMap.Anonymize;
using PacMap.General;
using PacMap.Packet;
using HTTPRotator = PacMap.Anonymize.HTTPRotator;

namespace PacMap.Protocols
{
	public class HTTP : Protocol
	{
		/// <summary>
		/// True only when the start line names a known command and an empty line ends the header.
		/// While false, Save returns the input unchanged, Anonymize does nothing and
		/// GetFullInformation returns null.
		/// </summary>
		private bool isCorrect = false;
		
		private string header = "";
		private string version = "";
		private CommandsEnum actualCommand = CommandsEnum.UNSPECIFIED;
		
		/// <summary>
		/// Holds the header lines before the first empty line, start line included. byteContent
		/// holds what follows that empty line and stays null when nothing does.
		/// </summary>
		private string[] headerCollection = null;
		private byte[] byteContent = null;
		
		/// <summary>
		/// Names are matched upper-cased against the first token, and UNSPECIFIED is left out so it
		/// can never match.
		/// </summary>
		public readonly IList<CommandsEnum> possibleCommands = new List<CommandsEnum>()
		{
			CommandsEnum.Http,
			CommandsEnum.Get,
			CommandsEnum.Connect,
			CommandsEnum.Delete,
			CommandsEnum.Head,
			CommandsEnum.Options,
			CommandsEnum.Post,
			CommandsEnum.Put,
			CommandsEnum.Trace
		};
		
		public HTTP(byte[] input, Packet.Packet owner)
			: base(input, owner)
		{
			this.shortName = "HTTP";
			
			string[] strings = input.ConvertToStringCollection().ToArray<string>();
			
			string finalString = "";
			
			if (strings.Count() > 0)
			{
				header = strings[0];
				
				// The first token of the first line, split on '/' and space, gives "HTTP" for a
				// response ("HTTP/1.1 200 OK") or the method for a request, and is matched against
				// the upper-cased enum names.
				// An empty first line gives no token and no command.
				finalString = strings[0].Split(new char[] {'/', ' '}, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
			}
			
			foreach (CommandsEnum item in possibleCommands)
			{
				if (item.ToString().ToUpper() == finalString)
				{
					actualCommand = item;
				}
			}
			
			if (actualCommand != CommandsEnum.UNSPECIFIED)
			{
				isCorrect = true;
				
				packet.Protocol = "$10" + shortName;
				
				SetPacketInformation(strings);
				
				int emptyLinePosition = 0;
				
				int i = 0;
				
				// Keeps the index of the first empty line, so empty lines inside the body stay in
				// the body. Without an empty line the header is not complete in this segment, and
				// the segment is kept as it is.
				foreach (string item in strings)
				{
					if (item == "" && emptyLinePosition == 0)
					{
						emptyLinePosition = i;
					}
					
					i++;
				}
				
				if (emptyLinePosition == 0)
				{
					isCorrect = false;
				}
				
				// Index 0 is the matched start line and can't be empty, so a position of 0 means
				// no empty line was found and the filter keeps no lines. Each line is placed by
				// the index of its first occurrence.
				headerCollection = strings.Where(item => strings.ToList().IndexOf(item) < emptyLinePosition).ToArray();
				
				if (IsRequest)
				{
					// The version is the last token and the GET target the second, so "GET /a
					// HTTP/1.1" gives target "/a" and version "HTTP/1.1".
					List<string> headerCollection2 = strings[0].Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries).ToList();
					
					version = headerCollection2.Last();
					
					if (actualCommand == CommandsEnum.Get)
					{
						__get_target = headerCollection2[1];
						__get_host = GeneralExt.ParseHeaderIntelligence(headerCollection, "Host");
						__get_cookie = GeneralExt.ParseHeaderIntelligence(headerCollection, "Cookie");
					}
				}
				
				if (IsResponse)
				{
					// The version is the first token and the rest is rejoined with single spaces,
					// so "HTTP/1.1 404 Not Found" gives "HTTP/1.1" and "404 Not Found".
					List<string> headerCollection2 = strings[0].Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries).ToList();
					
					version = headerCollection2.First();
					
					string tempString = "";
					
					for (int i2 = 1; i2 <= headerCollection2.Count - 1; i2++)
					{
						if (tempString != "")
						{
							tempString = tempString + " ";
						}
						
						tempString = tempString + headerCollection2[i2];
					}
					
					__http_serverResponded = tempString;
					
					__http_date = GeneralExt.ParseHeaderIntelligence(headerCollection, "Date");
					__http_expires = GeneralExt.ParseHeaderIntelligence(headerCollection, "Expires");
					__http_setCookie = GeneralExt.ParseHeaderIntelligence(headerCollection, "Set-Cookie");					
				}
				
				// Each line counts its length plus 2 for CRLF, then 2 more for the empty line.
				// Lines of 14 and 7 characters put the body at offset 27.
				int headerLength = 0;
				
				foreach (string item in headerCollection)
				{
					headerLength = headerLength + item.Length + 2;
				}
				
				headerLength = headerLength + 2;
				
				System.IO.Stream data = new System.IO.MemoryStream(input);
				
				data.Position = headerLength;
				
				// A header longer than the input gives a negative rest and no body. An empty body
				// reads 0 bytes, so byteContent stays null and HasData is false.
				int rest = (int)(data.Length - data.Position);
				
				if (rest >= 0)
				{
					byte[] byteData = new byte[rest];
					
					int read = data.Read(byteData, 0, rest);
					
					if (read > 0)
					{
						this.byteContent = byteData;
					}
				}
			}
			else
			{
				isCorrect = false;
				mainInformation = "$08[HTTP Segment]";
			}
			
			packet.Info = mainInformation;
		}
		
		public bool IsCorrect
		{
			get
			{
				return isCorrect;
			}
		}
		
		/// <summary>
		/// Returns the part after the last '/' of a version starting with "HTTP" ("1.1" from
		/// "HTTP/1.1"); otherwise it returns an empty string.
		/// </summary>
		public string Version
		{
			get
			{
				string returnString = "";
				
				if (version.Length >= 4)
				{
					if (version.Substring(0, 4) == "HTTP")
					{
						returnString = version.Split(new char[] {'/'}, StringSplitOptions.RemoveEmptyEntries).ToList().Last();
					}
				}
				
				return returnString;
			}
		}
		
		/// <summary>
		/// Any command other than Http counts as a request, UNSPECIFIED included.
		/// </summary>
		public bool IsRequest
		{
			get
			{
				bool returnBool = false;
				
				if (actualCommand != CommandsEnum.Http)
				{
					returnBool = true;
				}
				
				return returnBool;
			}
		}
		
		public bool IsResponse
		{
			get
			{
				bool returnBool = false;
				
				if (actualCommand == CommandsEnum.Http)
				{
					returnBool = true;
				}
				
				return returnBool;
			}
		}
		
		public bool HasData
		{
			get
			{
				if (this.byteContent != null)
				{
					return true;
				}
				
				return false;
			}
		}
		
		/// <summary>
		/// Inserts "$02" after the first four characters, so "GET /a HTTP/1.1" becomes "GET $02/a
		/// HTTP/1.1". The line must have at least four characters.
		/// </summary>
		private void SetPacketInformation(string[] collection)
		{
			header = collection[0];
			
			mainInformation = header.Substring(0, 4) + "$02" + header.Substring(4, header.Length - 4);
		}
		
		/// <summary>
		/// For GET, the start line is regenerated from method, target and version, and Host and
		/// Cookie are written back; for responses, Date, Expires and Set-Cookie are. The new first
		/// line also renews mainInformation.
		/// </summary>
		private void UpdateSpecialDataFields()
		{
			IList<string> tempHeaderCollection = this.headerCollection.ToList();
			
			if (actualCommand == CommandsEnum.Get)
			{
				tempHeaderCollection.Remove(this.headerCollection[0]);
				
				string newLine = string.Format("{0} {1} {2}", "GET", __get_target, this.version);
				
				tempHeaderCollection.Insert(0, newLine);
				
				tempHeaderCollection = GeneralExt.SaveHeaderIntelligence(tempHeaderCollection.ToArray<string>(), "Host", this.__get_host, true);
				tempHeaderCollection = GeneralExt.SaveHeaderIntelligence(tempHeaderCollection.ToArray<string>(), "Cookie", this.__get_cookie, true);
			}
			else if (actualCommand == CommandsEnum.Http)
			{
				tempHeaderCollection = GeneralExt.SaveHeaderIntelligence(tempHeaderCollection.ToArray<string>(), "Date", this.__http_date, true);
				tempHeaderCollection = GeneralExt.SaveHeaderIntelligence(tempHeaderCollection.ToArray<string>(), "Expires", this.__http_expires, true);
				tempHeaderCollection = GeneralExt.SaveHeaderIntelligence(tempHeaderCollection.ToArray<string>(), "Set-Cookie", this.__http_setCookie, true);
			}
			
			this.headerCollection = tempHeaderCollection.ToArray<string>();
			
			this.SetPacketInformation(this.headerCollection);
		}
		
		/// <summary>
		/// Each char is cast to one byte. Every line ends with CRLF, and one more CRLF ends the
		/// header before any body.
		/// </summary>
		public override byte[] Save()
		{
			if (!isCorrect)
			{
				return this.content;
			}
			
			IList<byte> returnBytes = new List<byte>();
			
			foreach (string lineOfHeader in headerCollection)
			{
				IList<byte> tmpInt = new List<byte>();
				
				foreach (char chr in lineOfHeader)
				{
					tmpInt.Add((byte)chr);
				}
				
				tmpInt.Add((byte)13);
				tmpInt.Add((byte)10);
				
				returnBytes = returnBytes.Concat(tmpInt).ToList();
			}
			
			returnBytes.Add((byte)13);
			returnBytes.Add((byte)10);
			
			if (HasData)
			{
				returnBytes = returnBytes.Concat(byteContent).ToList();
			}
			
			return returnBytes.ToArray();
		}
		
		/// <summary>
		/// Fields are anonymized before the rotator runs and UpdateSpecialDataFields after it, so
		/// the new values land in whatever header list the rotator returns.
		/// </summary>
		public override void Anonymize()
		{
			if (isCorrect)
			{
				HTTPRotator.Rotator rotator = null;
				
				// A recognized command always has a matching case; the rotator stays null when the
				// template has none for the command.
				switch (this.actualCommand)
				{
					case CommandsEnum.Get:
						rotator = packet.AnonSettings.HTTP.GET_Rotator;
						break;
					case CommandsEnum.Connect:
						rotator = packet.AnonSettings.HTTP.CONNECT_Rotator;
						break;
					case CommandsEnum.Delete:
						rotator = packet.AnonSettings.HTTP.DELETE_Rotator;
						break;
					case CommandsEnum.Head:
						rotator = packet.AnonSettings.HTTP.HEAD_Rotator;
						break;
					case CommandsEnum.Options:
						rotator = packet.AnonSettings.HTTP.OPTIONS_Rotator;
						break;
					case CommandsEnum.Post:
						rotator = packet.AnonSettings.HTTP.POST_Rotator;
						break;
					case CommandsEnum.Put:
						rotator = packet.AnonSettings.HTTP.PUT_Rotator;
						break;
					case CommandsEnum.Trace:
						rotator = packet.AnonSettings.HTTP.TRACE_Rotator;
						break;
					case CommandsEnum.Http:
						rotator = packet.AnonSettings.HTTP.HTTP_Rotator;
						break;
				}
				
				if (this.actualCommand == CommandsEnum.Get)
				{
					__get_target = packet.AnonSettings.HTTP.GET_Target.Run(__get_target);
					
					// The host is anonymized whole, then GET_Host_Mask keeps the original value of
					// each label its mask marks with 255.
					string tempAnon = packet.AnonSettings.HTTP.GET_Host.Run(__get_host);
					
					__get_host = GeneralExt.ConvertToString(packet.AnonSettings.HTTP.GET_Host_Mask.Proceed(__get_host.ConvertStringToBytes().ToArray(), tempAnon.ConvertStringToBytes().ToArray()));
					
					__get_cookie = packet.AnonSettings.HTTP.GET_Cookies.Run(__get_cookie);
				}
				
				if (this.actualCommand == CommandsEnum.Http)
				{
					__http_date = packet.AnonSettings.HTTP.HTTP_Date.Run(__http_date);
					__http_expires = packet.AnonSettings.HTTP.HTTP_Expires.Run(__http_expires);
					__http_setCookie = packet.AnonSettings.HTTP.HTTP_Cookies.Run(__http_setCookie);
				}
				
				if (rotator != null)
					headerCollection = rotator.Rotate(headerCollection).ToArray<string>();
				
				UpdateSpecialDataFields();
				
				// Only a response body is anonymized, over its full length.
				if (this.actualCommand == CommandsEnum.Http)
				{
					if (HasData)
					{
						Anonymizator anonymizator = new Anonymizator();
						
						object anonymizedData = null;
						
						anonymizator.AnonMap(byteContent, out anonymizedData, packet.AnonSettings.HTTP.HTTP_Data, packet.AnonSettings.HTTP.HTTP_Data_ReplaceWith, byteContent.Length);
						
						byteContent = (byte[])anonymizedData;
					}
				}
			}
		}
		
		/// <summary>
		/// Returns three items: a nested dictionary keyed by protocol name and header lines, a list
		/// of 1-based inclusive ranges as Points (X start, Y end) with nested sub-ranges, and the
		/// short name. Duplicate header lines collapse into one key, since the indexer overwrites.
		/// </summary>
		public override object GetFullInformation()
		{
			if (!IsCorrect)
			{
				return null;
			}
			
			IList<object> returnList = new List<object>();
			
			IDictionary<string, object> mainInfo = new Dictionary<string, object>();
			IList<KeyValuePair<Point, object>> informationIndexes = new List<KeyValuePair<Point, object>>();
			IList<string> greenInformation = new List<string>();
			
			returnList.Add(mainInfo);
			returnList.Add(informationIndexes);
			returnList.Add(greenInformation);
			
			string protocolName = "Hypertext Transfer Protocol";
			string httpHeader = this.headerCollection[0];
			
			IDictionary<string, object> header = new Dictionary<string, object>();
			
			mainInfo[protocolName] = header;
			
			if (actualCommand == CommandsEnum.Get)
			{
				string string1 = string.Format("Request Method: {0}", ((CommandsEnum)this.actualCommand).ToString().ToUpper());
				string string2 = string.Format("Request URI: {0}", this.__get_target);
				string string3 = string.Format("Request Version: {0}", this.version);
				
				IDictionary<string, object> header2 = new Dictionary<string, object>();
				
				header2[string1] = null;
				header2[string2] = null;
				header2[string3] = null;
				
				header[httpHeader] = header2;
			}
			else if (actualCommand == CommandsEnum.Http)
			{
				IDictionary<string, object> header2 = new Dictionary<string, object>();
				
				string propName1 = string.Format("Response Version: {0}", this.version);
				
				header2[propName1] = null;
				
				// The first token is the status code; any further tokens form the phrase.
				string[] responseMessageParts = this.__http_serverResponded.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
				
				string propName2 = string.Format("Status Code: {0}", responseMessageParts[0]);
				
				header2[propName2] = null;
				
				if (responseMessageParts.Count() >= 2)
				{
					string propName3 = string.Format("Response Phrase: {0}", string.Join(" ", responseMessageParts.Skip(1)));
					
					header2[propName3] = null;
				}
				
				header[httpHeader] = header2;
			}
			else
			{
				header[httpHeader] = null;
			}
			
			for (int i = 1; i <= headerCollection.Count() - 1; i++)
			{
				string propName = headerCollection[i];
				
				header[propName] = null;
			}
			
			if (IsResponse)
			{
				string propName = string.Format("Contains Additional HTTP Data = {0}", HasData ? "Yes" : "No");
				
				header[propName] = null;
			}
			
			Point mainPoint = new Point(1, this.TotalLength);
			IList<KeyValuePair<Point, object>> subInfo = new List<KeyValuePair<Point, object>>();
			
			informationIndexes.Add(new KeyValuePair<Point, object>(mainPoint, subInfo));
			
			//nested data indexes generation:
			
			Point headerIndex = new Point(1, this.headerCollection[0].Length + 2);
			
			if (actualCommand == CommandsEnum.Get)
			{
				//nested data indexes for Request-Line GET
				
				Point m1index = new Point(1, 3);
				// With target "/a" and version "HTTP/1.1", the method spans 1–3, the target 5–6
				// and the version 8–15, each skipping one space.
				Point m2index = new Point(5, 4 + __get_target.Length);
				Point m3index = new Point(5 + __get_target.Length + 1, 5 + __get_target.Length + version.Length);
				
				IList<KeyValuePair<Point, object>> informationIndexes2 = new List<KeyValuePair<Point, object>>();
				
				informationIndexes2.Add(new KeyValuePair<Point, object>(m1index, null));
				informationIndexes2.Add(new KeyValuePair<Point, object>(m2index, null));
				informationIndexes2.Add(new KeyValuePair<Point, object>(m3index, null));
				
				subInfo.Add(new KeyValuePair<Point, object>(headerIndex, informationIndexes2));
			}
			else if (actualCommand == CommandsEnum.Http)
			{
				//nested data indexes for Response-Line HTTP
				
				IList<KeyValuePair<Point, object>> informationIndexes2 = new List<KeyValuePair<Point, object>>();
				
				// For "HTTP/1.1 200 OK", the version spans 1–8, the code 10–12 and the phrase
				// 14–15.
				Point m1index = new Point(1, version.Length);
				
				informationIndexes2.Add(new KeyValuePair<Point, object>(m1index, null));
				
				string[] responseMessageParts = this.__http_serverResponded.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
				
				Point m2index = new Point(version.Length + 1 + 1, version.Length + 1 + responseMessageParts[0].Length);
				
				informationIndexes2.Add(new KeyValuePair<Point, object>(m2index, null));
				
				if (responseMessageParts.Count() >= 2)
				{
					Point m3index = new Point(m2index.Y + 1 + 1, m2index.Y + 1 + string.Join(" ", responseMessageParts.Skip(1)).Length);
					
					informationIndexes2.Add(new KeyValuePair<Point, object>(m3index, null));
				}
				
				subInfo.Add(new KeyValuePair<Point, object>(headerIndex, informationIndexes2));
			}
			else
			{
				subInfo.Add(new KeyValuePair<Point, object>(headerIndex, null));
			}
			
			int tempCount = headerIndex.Y;
			
			for (int i = 1; i <= this.headerCollection.Count() - 1; i++)
			{
				string myString = headerCollection[i];
				
				// Each later line covers its text plus CRLF, starting right after the previous
				// range.
				Point myPoint = new Point(tempCount + 1, tempCount + myString.Length + 2);
				
				subInfo.Add(new KeyValuePair<Point, object>(myPoint, null));
				
				tempCount = tempCount + myString.Length + 2;
			}
			
			if (IsResponse)
			{
				Point dataIndex = Point.Empty;
				
				// Without a body, the range marks the two-byte empty line; with one, it skips
				// those two bytes and covers the body.
				if (!HasData)
				{
					dataIndex = new Point(tempCount + 1, tempCount + 2);
					
					tempCount = tempCount + 2;
				}
				else
				{
					dataIndex = new Point(tempCount + 2 + 1, tempCount + 2 + byteContent.Length);
				}
				
				subInfo.Add(new KeyValuePair<Point, object>(dataIndex, null));
			}
			
			//generation of choosen indexies ends here
			
			greenInformation.Add(this.shortName);
			
			return returnList;
		}
		
		/// <summary>
		/// These are parsed in the constructor, replaced by Anonymize and written back by
		/// UpdateSpecialDataFields. They stay empty for commands that don't fill them.
		/// </summary>
		private string __get_target = "";
		private string __get_host = "";
		private string __get_cookie = "";
		
		private string __http_serverResponded = "";
		private string __http_date = "";
		private string __http_expires = "";
		private string __http_setCookie = "";
		
		public enum CommandsEnum
		{
			Http,
			Get,
			Head,
			Post,
			Put,
			Delete,
			Trace,
			Options,
			Connect,
			UNSPECIFIED
		}
	}
}
