/*
 * Holds the UDP part of an anonymization template: four port rules (local, remote, source,
 * destination), each a value transaction with an optional port mask, plus a content rule with an
 * optional static replacement byte. Import reads these from the option children of a protocol
 * element. It replaces a field only when that field's text parses, and it reports each rejected
 * value through AppSettings.AddNewError instead of throwing. Export writes the current fields back
 * as option elements with the same names and attributes, so Import can read the exported element
 * again. Read-only properties give the rest of the program access to the fields.
 */
using System;
using System.Globalization;

using System.Xml.Linq;

using PacMap.Anonymize.Transactions;
using PacMap.General;
using PacMap.General.Masks;

namespace PacMap.Anonymize.Templates.Items
{
    public class Temp__UDP : Temp__base {
        /// <summary>
        /// The owner goes only to the base constructor; this class never assigns this.template
        /// itself, yet Export reads it.
        /// </summary>
        public Temp__UDP(Template owner) : base(owner) { }

        /// <summary>
        /// These getters only return the private fields below, and Import is the only member here
        /// that writes to those fields, so each value stays at its initializer until Import accepts
        /// a replacement.
        /// </summary>
        public AnonymizationType General { get { return ___Anon__UDP__General; } }
        public byte General_ReplaceWith { get { return ___Anon__UDP__General_ReplaceWith; } }

        public AnonValueTransaction Local { get { return ___Anon__UDP__Local; } }
        public MaskPorts Local_Mask { get { return ___Anon__UDP__Local_Mask; } }
        public AnonValueTransaction Remote { get { return ___Anon__UDP__Remote; } }
        public MaskPorts Remote_Mask { get { return ___Anon__UDP__Remote_Mask; } }
        public AnonValueTransaction Source { get { return ___Anon__UDP__Source; } }
        public MaskPorts Source_Mask { get { return ___Anon__UDP__Source_Mask; } }
        public AnonValueTransaction Destination { get { return ___Anon__UDP__Destination; } }
        public MaskPorts Destination_Mask { get { return ___Anon__UDP__Destination_Mask; } }
        public AnonContentType Content { get { return ___Anon__UDP__Content; } }
        public byte Content_ReplaceWith { get { return ___Anon__UDP__Content_ReplaceWith; } }

        /// <summary>
        /// Each Temp__UDP instance holds the settings of the template that owns it.
        /// </summary>
        AnonymizationType ___Anon__UDP__General = AnonymizationType.None;
        byte ___Anon__UDP__General_ReplaceWith = 0x00;

        /// <summary>
        /// Each port rule starts as a default transaction, and Import replaces the whole object
        /// when it accepts a parsed one, so a rejected command leaves this default, or an earlier
        /// accepted command, in place.
        /// </summary>
        AnonValueTransaction ___Anon__UDP__Local = new AnonValueTransaction();
        AnonValueTransaction ___Anon__UDP__Remote = new AnonValueTransaction();
        AnonValueTransaction ___Anon__UDP__Source = new AnonValueTransaction();
        AnonValueTransaction ___Anon__UDP__Destination = new AnonValueTransaction();

        /// <summary>
        /// A default mask stays in effect when an option has no mask attribute, when its command is
        /// rejected, or when the mask itself is rejected.
        /// </summary>
        MaskPorts ___Anon__UDP__Local_Mask = new MaskPorts();
        MaskPorts ___Anon__UDP__Remote_Mask = new MaskPorts();
        MaskPorts ___Anon__UDP__Source_Mask = new MaskPorts();
        MaskPorts ___Anon__UDP__Destination_Mask = new MaskPorts();

        /// <summary>
        /// The replacement byte is used only with Static content; Export writes the replace
        /// attribute for Static alone.
        /// </summary>
        AnonContentType ___Anon__UDP__Content = AnonContentType.Standard;
        byte ___Anon__UDP__Content_ReplaceWith = 0x00;

        /// <summary>
        /// Import can be called with partial input: any option that is absent or fails to parse
        /// leaves the matching field unchanged. Failures are added to AppSettings errors, and
        /// parsing goes on to the next option.
        /// </summary>
        public void Import(XElement element) {

            // A null element changes nothing and records no error.
            if (element == null) { return; }

            var options = element.Elements("option");
            XElement localport = null;
            XElement remoteport = null;
            XElement sourceport = null;
            XElement destinationport = null;
            XElement content = null;

            // Options are matched by name, so their order in the XML does not matter. If a name
            // appears twice, the later element overwrites the earlier one, and only that last one
            // is parsed.
            foreach (var option in options) {

                // An option without a name attribute casts to null, matches none of the checks,
                // and is skipped like an unknown name.
                var name = (string)option.Attribute("name");

                if (name == "local-port") {
                    localport = option; continue;
                }

                if (name == "remote-port") {
                    remoteport = option; continue;
                }

                if (name == "source-port") {
                    sourceport = option; continue;
                }

                if (name == "destination-port") {
                    destinationport = option; continue;
                }

                if (name == "content") {
                    content = option; continue;
                }
            }

            // load local
            if (localport != null) {

                // read attributes
                var commands = (string)localport.Attribute("value-action");
                // The mask is read here but used only after the value-action command is accepted;
                // without a value-action attribute the whole option, mask included, is ignored
                // silently.
                var mask = (string)localport.Attribute("mask");

                // try parsing command and mask
                if (commands != null) {
                    // The constructor parses the command text itself, and the result reports
                    // success through IsCorrect and the reason for failure through LastError.
                    var command = new AnonValueTransaction(commands);

                    // commands are accepted
                    if (command.IsCorrect) {
                        // The command is stored before the mask is checked, so a bad mask still
                        // leaves this new command active alongside the previous mask.
                        ___Anon__UDP__Local = command;

                        // try parsing mask
                        if (mask != null) {
                            var _msk = MaskPorts.Parse(mask);

                            // command for mask can be parsed
                            if (_msk.IsCorrect) {

                                // mask length is valid
                                if (_msk.IsEmpty || (!_msk.IsEmpty && _msk.Length == 2)) {
                                    // A mask is accepted when it is empty or has exactly two
                                    // entries. For example, a mask of length 3 is reported and the
                                    // earlier mask stays; the !IsEmpty test in the condition is
                                    // already implied by the first test failing.
                                    ___Anon__UDP__Local_Mask = _msk;
                                }
                                else {
                                    // This only records the error; the caller has to inspect the
                                    // collected errors to learn that the import was partial.
                                    AppSettings.AddNewError(
                                        string.Format("UDP Local Port \"Mask length = 2\" was expected")
                                        );
                                }
                            }
                            // invalid mask
                            else {
                                AppSettings.AddNewError(
                                    string.Format("UDP Local Port {0}", _msk.LastError)
                                    );
                            }
                        }
                    }
                    // commands cannot be parsed
                    else {
                        AppSettings.AddNewError(
                            string.Format("UDP Local Port {0}", command.LastError)
                            );
                    }
                }
            }

            // load remote
            if (remoteport != null) {

                // read attributes
                var commands = (string)remoteport.Attribute("value-action");
                var mask = (string)remoteport.Attribute("mask");

                // try parsing command and mask
                if (commands != null) {
                    var command = new AnonValueTransaction(commands);

                    // commands are accepted
                    if (command.IsCorrect) {
                        // The remote-port rules match local-port: command first, then an optional
                        // mask of length 0 or 2.
                        ___Anon__UDP__Remote = command;

                        // try parsing mask
                        if (mask != null) {
                            var _msk = MaskPorts.Parse(mask);

                            // command for mask can be parsed
                            if (_msk.IsCorrect) {

                                // mask length is valid
                                if (_msk.IsEmpty || (!_msk.IsEmpty && _msk.Length == 2)) {
                                    ___Anon__UDP__Remote_Mask = _msk;
                                }
                                else {
                                    AppSettings.AddNewError(
                                        string.Format("UDP Remote Port \"Mask length = 2\" was expected")
                                        );
                                }
                            }
                            // invalid mask
                            else {
                                AppSettings.AddNewError(
                                    string.Format("UDP Remote Port {0}", _msk.LastError)
                                    );
                            }
                        }
                    }
                    // commands cannot be parsed
                    else {
                        AppSettings.AddNewError(
                            string.Format("UDP Remote Port {0}", command.LastError)
                            );
                    }
                }
            }

            // load source
            if (sourceport != null) {

                // read attributes
                var commands = (string)sourceport.Attribute("value-action");
                var mask = (string)sourceport.Attribute("mask");

                // try parsing command and mask
                if (commands != null) {
                    var command = new AnonValueTransaction(commands);

                    // commands are accepted
                    if (command.IsCorrect) {
                        // Source-port follows the same order, so a rejected mask never undoes the
                        // accepted command.
                        ___Anon__UDP__Source = command;

                        // try parsing mask
                        if (mask != null) {
                            var _msk = MaskPorts.Parse(mask);

                            // command for mask can be parsed
                            if (_msk.IsCorrect) {

                                // mask length is valid
                                if (_msk.IsEmpty || (!_msk.IsEmpty && _msk.Length == 2)) {
                                    ___Anon__UDP__Source_Mask = _msk;
                                }
                                else {
                                    AppSettings.AddNewError(
                                        string.Format("UDP Source Port \"Mask length = 2\" was expected")
                                        );
                                }
                            }
                            // invalid mask
                            else {
                                AppSettings.AddNewError(
                                    string.Format("UDP Source Port {0}", _msk.LastError)
                                    );
                            }
                        }
                    }
                    // commands cannot be parsed
                    else {
                        AppSettings.AddNewError(
                            string.Format("UDP Source Port {0}", command.LastError)
                            );
                    }
                }
            }

            // load destination
            if (destinationport != null) {

                // read attributes
                var commands = (string)destinationport.Attribute("value-action");
                var mask = (string)destinationport.Attribute("mask");

                // try parsing command and mask
                if (commands != null) {
                    var command = new AnonValueTransaction(commands);

                    // commands are accepted
                    if (command.IsCorrect) {
                        // Destination-port uses the same rules; it is the last port option handled
                        // before content.
                        ___Anon__UDP__Destination = command;

                        // try parsing mask
                        if (mask != null) {
                            var _msk = MaskPorts.Parse(mask);

                            // command for mask can be parsed
                            if (_msk.IsCorrect) {

                                // mask length is valid
                                if (_msk.IsEmpty || (!_msk.IsEmpty && _msk.Length == 2)) {
                                    ___Anon__UDP__Destination_Mask = _msk;
                                }
                                else {
                                    AppSettings.AddNewError(
                                        string.Format("UDP Destination Port \"Mask length = 2\" was expected")
                                        );
                                }
                            }
                            // invalid mask
                            else {
                                AppSettings.AddNewError(
                                    string.Format("UDP Destination Port {0}", _msk.LastError)
                                    );
                            }
                        }
                    }
                    // commands cannot be parsed
                    else {
                        AppSettings.AddNewError(
                            string.Format("UDP Destination Port {0}", command.LastError)
                            );
                    }
                }
            }

            // import content
            if (content != null) {

                // The replace attribute is read for every content type but matters only when
                // content-anon parses to Static.
                var _tag = (string)content.Attribute("content-anon");
                var _rep = (string)content.Attribute("replace");

                // With no content-anon attribute, the content settings stay as they were and no
                // error is recorded.
                if (_tag != null) {

                    AnonContentType _value;
                    if (_tag.TryParse_AnonMappingValue(out _value)) {

                        // import dynamic
                        if (_value == AnonContentType.Dynamic
                            || _value == AnonContentType.Hash
                            || _value == AnonContentType.Standard) {

                            // For Dynamic, Hash and Standard, any replace attribute is ignored and
                            // the earlier replacement byte is kept, though Export will not write
                            // it out.
                            ___Anon__UDP__Content = _value;
                        }
                        else {

                            // import static
                            if (_value == AnonContentType.Static) {

                                // check tag
                                if (_rep != null) {

                                    // set class value
                                    ___Anon__UDP__Content = _value;

                                    // check for replace value
                                    byte _chk;
                                    bool _parsed;
                                    // A "0x" or "0X" prefix selects hexadecimal parsing of the
                                    // rest, so "0x1F" gives 31 and "0xff" gives 255.
                                    if (_rep.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) {
                                        _parsed = byte.TryParse(_rep.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out _chk);
                                    }
                                    else {
                                        // Text without the prefix is parsed as decimal with the
                                        // current culture, so "200" gives 200 while "1F" fails.
                                        _parsed = byte.TryParse(_rep, out _chk);
                                    }
                                    // A failed TryParse sets _chk to 0, so text such as "0xZZ" or
                                    // "300" becomes 0x00 and is reported.
                                    if (!_parsed) AppSettings.AddNewError("UDP Content Replace Tag has bad value");
                                    // Content becomes Static even when the byte fails to parse, so
                                    // a bad value still switches to Static with replacement 0.
                                    ___Anon__UDP__Content_ReplaceWith = _chk;
                                }
                                else {
                                    // With the replace attribute missing, the content type is not
                                    // changed to Static; the earlier setting is kept.
                                    AppSettings.AddNewError("UDP Content Replace Tag is missing");
                                }
                            }
                        }

                    }
                    else {
                        // This covers content-anon text that the extension parser does not
                        // recognise.
                        AppSettings.AddNewError("UDP Content AnonMapping has bad value");
                    }
                }
            }
        }

        /// <summary>
        /// Export builds the same structure Import reads: a protocol element named UDP holding
        /// option elements named by the name attribute.
        /// </summary>
        public XElement Export() {

            XElement result = new XElement("protocol");
            result.SetAttributeValue("name", "UDP");

            // When the template reports IsEmpty, only the bare protocol element with its name
            // attribute is returned and no options are written.
            if (this.template.IsEmpty) { return result; }

            // create options
            XElement source_port = new XElement("option");
            XElement destination_port = new XElement("option");
            XElement local_port = new XElement("option");
            XElement remote_port = new XElement("option");
            XElement content = new XElement("option");

            // write options
            source_port.SetAttributeValue("name", "source-port");
            destination_port.SetAttributeValue("name", "destination-port");
            local_port.SetAttributeValue("name", "local-port");
            remote_port.SetAttributeValue("name", "remote-port");
            content.SetAttributeValue("name", "content");

            // values
            source_port.SetAttributeValue("value-action", ___Anon__UDP__Source.Command);
            // Command is written as stored; if it is null, SetAttributeValue leaves the
            // value-action attribute out, and Import then skips that option.
            destination_port.SetAttributeValue("value-action", ___Anon__UDP__Destination.Command);
            local_port.SetAttributeValue("value-action", ___Anon__UDP__Local.Command);
            remote_port.SetAttributeValue("value-action", ___Anon__UDP__Remote.Command);
            // ConvertToString gives the text written to content-anon, which Import parses back
            // with TryParse_AnonMappingValue.
            content.SetAttributeValue("content-anon", ___Anon__UDP__Content.ConvertToString());

            if (___Anon__UDP__Content == AnonContentType.Static) {
                // The byte is written in hex without padding, so 31 becomes "0x1F" and 5 becomes
                // "0x5"; Import's "0x" branch reads both back to the same value.
                content.SetAttributeValue("replace", string.Format("0x{0:X}", ___Anon__UDP__Content_ReplaceWith));
            }

            // masks
            source_port.SetAttributeValue("mask", ___Anon__UDP__Source_Mask.ToString());
            destination_port.SetAttributeValue("mask", ___Anon__UDP__Destination_Mask.ToString());
            local_port.SetAttributeValue("mask", ___Anon__UDP__Local_Mask.ToString());
            remote_port.SetAttributeValue("mask", ___Anon__UDP__Remote_Mask.ToString());

            // Options are added as local, remote, source, destination, then content; Import finds
            // them by name, so this order matters only for how the XML reads.
            result.Add(local_port);
            result.Add(remote_port);
            result.Add(source_port);
            result.Add(destination_port);
            result.Add(content);

            return result;

        }

    }
}
