/*
 * Holds the IPv4 part of an anonymization template: for each header field a chosen anonymization
 * type, plus replacement values, address masks and a TTL value transaction, all read through
 * get-only properties. Import walks the "option" children of a protocol XML element and picks them
 * out by their name attribute. It checks each one and only then overwrites the matching setting,
 * reporting problems through AppSettings.AddNewError. Export writes the current settings back as a
 * "protocol" element named IPv4, with one "option" per field, using the option names and attribute
 * keys that Import reads. Settings that are missing or rejected on import keep their previous
 * values, so the field initializers act as the defaults.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Linq;

using PacMap.General;
using PacMap.Anonymize.Transactions;
using PacMap.General.Masks;

namespace PacMap.Anonymize.Templates.Items
{
    /// <summary>
    /// Template section for IPv4. Each template keeps its own settings, changed by Import and
    /// written by Export.
    /// </summary>
    public class Temp__IPv4 : Temp__base
    {
        #region **************** private members ***************

        /// <summary>
        /// Import and Export in this class leave General and General_ReplaceWith at these initial
        /// values.
        /// </summary>
        private AnonymizationType ___Anon__IPv4__General = AnonymizationType.None;
        private byte ___Anon__IPv4__General_ReplaceWith = 0x00;

        /// <summary>
        /// Local and remote addresses start as Hash, while source and destination start as None; an
        /// imported option can set any address type only to Dynamic, Hash or Static.
        /// </summary>
        private AnonymizationType ___Anon__IPv4__Local = AnonymizationType.Hash;
        private AnonymizationType ___Anon__IPv4__Remote = AnonymizationType.Hash;

        private AnonymizationType ___Anon__IPv4__Source = AnonymizationType.None;
        private AnonymizationType ___Anon__IPv4__Destination = AnonymizationType.None;

        /// <summary>
        /// Masks start as newly built objects and are replaced only by a parsed mask that passes
        /// the checks in Import; Export writes each one with ToString under the "mask" attribute.
        /// </summary>
        private MaskIPv4Address ___Anon__IPv4__Local_Mask = new MaskIPv4Address();
        private MaskIPv4Address ___Anon__IPv4__Remote_Mask = new MaskIPv4Address();

        private MaskIPv4Address ___Anon__IPv4__Source_Mask = new MaskIPv4Address();
        private MaskIPv4Address ___Anon__IPv4__Destination_Mask = new MaskIPv4Address();

        /// <summary>
        /// Header fields other than the addresses start with no anonymization; Export writes their
        /// replacement values below only when the type is Static.
        /// </summary>
        private AnonymizationType ___Anon__IPv4__Tos = AnonymizationType.None;
        private AnonymizationType ___Anon__IPv4__Identification = AnonymizationType.None;
        private AnonymizationType ___Anon__IPv4__Flags = AnonymizationType.None;
        private AnonymizationType ___Anon__IPv4__Fragment = AnonymizationType.None;

        /// <summary>
        /// TTL is handled as a value transaction, not as an anonymization type; Import swaps in a
        /// new transaction built from the "value-action" text, and Export writes its Command back
        /// under the same key.
        /// </summary>
        private AnonValueTransaction ___Anon__IPv4__Ttl = new AnonValueTransaction();
        /// <summary>
        /// Content is typed as AnonContentType, unlike the other fields, and starts as Standard.
        /// </summary>
        private AnonContentType ___Anon__IPv4__Content = AnonContentType.Standard;

        /// <summary>
        /// Replacement addresses are kept as the raw text of the "replace" attribute; Import stores
        /// it without parsing and Export writes it back unchanged.
        /// </summary>
        private String ___Anon__IPv4__Local_ReplaceWith = "0.0.0.0";
        private String ___Anon__IPv4__Remote_ReplaceWith = "0.0.0.0";

        private String ___Anon__IPv4__Source_ReplaceWith = "0.0.0.0";
        private String ___Anon__IPv4__Destination_ReplaceWith = "0.0.0.0";

        /// <summary>
        /// Export writes replacement values in hexadecimal, so a stored Tos of 16 comes out as
        /// "0x10".
        /// </summary>
        private byte ___Anon__IPv4__Tos_ReplaceWith = 0x00;
        /// <summary>
        /// Identification is the only replacement held as an int; Import fills it through
        /// Temp__TCP.TryParseInt instead of the byte parser used for the other header fields.
        /// </summary>
        private int ___Anon__IPv4__Identification_ReplaceWith = 0x00;
        private byte ___Anon__IPv4__Flags_ReplaceWith = 0x00;
        private byte ___Anon__IPv4__Fragment_ReplaceWith = 0x00;

        /// <summary>
        /// The content replacement is a single byte, parsed like Tos and written by Export as "0x"
        /// hex.
        /// </summary>
        private byte ___Anon__IPv4__Content_ReplaceWith = 0x00;
        #endregion

        #region **************** Constructor *********************

        /// <summary>
        /// The constructor sets the bounds of the TTL transaction to 0..255, the range of the
        /// one-byte IPv4 TTL field.
        /// </summary>
        public Temp__IPv4(Template owner)
            : base(owner)
        {
            ___Anon__IPv4__Ttl.MaxValue = 0xFF;
            ___Anon__IPv4__Ttl.MinValue = 0x0;
        }
        #endregion

        #region **************** public Read Properties ************

        /// <summary>
        /// All properties are get-only; inside this class the settings change only through Import.
        /// </summary>
        public AnonymizationType General
        { get { return ___Anon__IPv4__General; } }

        public byte General_ReplaceWith
        { get { return ___Anon__IPv4__General_ReplaceWith; } }

        public AnonymizationType Local
        { get { return ___Anon__IPv4__Local; } }

        public MaskIPv4Address Local_Mask
        { get { return ___Anon__IPv4__Local_Mask; } }

        public String Local_ReplaceWith
        { get { return ___Anon__IPv4__Local_ReplaceWith; } }

        public AnonymizationType Remote
        { get { return ___Anon__IPv4__Remote; } }

        public MaskIPv4Address Remote_Mask
        { get { return ___Anon__IPv4__Remote_Mask; } }

        public String Remote_ReplaceWith
        { get { return ___Anon__IPv4__Remote_ReplaceWith; } }

        public AnonymizationType Source
        { get { return ___Anon__IPv4__Source; } }

        public MaskIPv4Address Source_Mask
        { get { return ___Anon__IPv4__Source_Mask; } }

        public String Source_ReplaceWith
        { get { return ___Anon__IPv4__Source_ReplaceWith; } }

        public AnonymizationType Destination
        { get { return ___Anon__IPv4__Destination; } }

        public MaskIPv4Address Destination_Mask
        { get { return ___Anon__IPv4__Destination_Mask; } }

        public String Destination_ReplaceWith
        { get { return ___Anon__IPv4__Destination_ReplaceWith; } }

        public AnonymizationType Tos
        { get { return ___Anon__IPv4__Tos; } }

        public byte Tos_ReplaceWith
        { get { return ___Anon__IPv4__Tos_ReplaceWith; } }

        public AnonymizationType Identification
        { get { return ___Anon__IPv4__Identification; } }

        public int Identification_ReplaceWith
        { get { return ___Anon__IPv4__Identification_ReplaceWith; } }

        public AnonymizationType Flags
        { get { return ___Anon__IPv4__Flags; } }

        public byte Flags_ReplaceWith
        { get { return ___Anon__IPv4__Flags_ReplaceWith; } }

        public AnonymizationType FragmentOffset
        { get { return ___Anon__IPv4__Fragment; } }

        public byte FragmentOffset_ReplaceWith
        { get { return ___Anon__IPv4__Fragment_ReplaceWith; } }

        public AnonValueTransaction Ttl
        { get { return ___Anon__IPv4__Ttl; } }

        public AnonContentType Content
        { get { return ___Anon__IPv4__Content; } }

        public byte Content_ReplaceWith
        { get { return ___Anon__IPv4__Content_ReplaceWith; } }

        #endregion

        #region **************** public Import & Export Methods ************

        /// <summary>
        /// Reads settings from one protocol element; a null element leaves every setting unchanged.
        /// Each field's option is handled on its own, so a bad option logs an error and keeps that
        /// field's old setting without stopping the others.
        /// </summary>
        public void Import(XElement element)
        {
            if (element == null) { return; }

            // Only direct "option" children are considered; their order does not matter because
            // each one is matched by name.
            IEnumerable<XElement> options = element.Elements("option");

            XElement _IP_Source = null;
            XElement _IP_Destination = null;

            XElement _IP_Local = null;
            XElement _IP_Remote = null;

            XElement _tos = null;
            XElement _identification = null;
            XElement _flags = null;
            XElement _fragmentOffset = null;
            XElement _ttl = null;
            XElement _content = null;
            string _name;

            // Names are compared exactly and case-sensitively, and unknown names are skipped. When
            // two options share a name the later one wins, because each match overwrites the
            // variable; with two "tos" options, the second one is used.
            foreach (XElement option in options)
            {
                // A missing name attribute converts to null, which matches none of the names, so
                // that option is ignored.
                _name = (string)option.Attribute("name");
                if (_name == "source-ip")
                { _IP_Source = option; }

                if (_name == "destination-ip")
                { _IP_Destination = option; }

                if (_name == "local-ip")
                { _IP_Local = option; }

                if (_name == "remote-ip")
                { _IP_Remote = option; }

                if (_name == "tos")
                { _tos = option; }

                if (_name == "identification")
                { _identification = option; }

                if (_name == "flags")
                { _flags = option; }

                if (_name == "fragment-offset")
                { _fragmentOffset = option; }

                if (_name == "ttl")
                { _ttl = option; }

                if (_name == "content")
                { _content = option; }
            }

            // Source address: "anon" selects the type, "replace" supplies the Static address and
            // "mask" an optional mask. Without an "anon" attribute nothing is changed, even if
            // mask or replace are present.
            if (_IP_Source != null)
            {
                string val, maskValue, replaceWith;
                AnonContentType type;
                AnonymizationType anonType;
                // Each attribute read yields null when the attribute is absent; all three are read
                // up front, even when mask or replace end up unused.
                val = (string)_IP_Source.Attribute("anon");
                maskValue = (string)_IP_Source.Attribute("mask");
                replaceWith = (string)_IP_Source.Attribute("replace");
                if (val != null)
                {
                    // TryParse_AnonMappingValue yields an AnonContentType, which is then converted
                    // to an AnonymizationType; text it rejects produces the "bad value" error and
                    // leaves both type and mask untouched.
                    if (val.TryParse_AnonMappingValue(out type))
                    {
                        anonType = type.ConvertToAnonymizationType();
                        // Dynamic and Hash are stored at once, Static only with a replace
                        // attribute, and any other converted type, None included, leaves the
                        // stored type as it was. The single | evaluates both comparisons but gives
                        // the same result as ||.
                        if (anonType == AnonymizationType.Dynamic | anonType == AnonymizationType.Hash)
                        { ___Anon__IPv4__Source = anonType; }
                        else
                        {
                            if (anonType == AnonymizationType.Static)
                            {
                                // Without a replace attribute, the error is logged and both the
                                // type and the replacement address keep their previous values.
                                if (replaceWith != null)
                                {
                                    ___Anon__IPv4__Source = anonType;
                                    ___Anon__IPv4__Source_ReplaceWith = replaceWith;
                                }
                                else
                                { AppSettings.AddNewError("IPv4 Source IP Replace Tag is missing"); }
                            }
                        }

                        // The mask step is guarded by the requested type, not by what was stored,
                        // so a Static request that failed for lack of a replace attribute can
                        // still update the mask.
                        if (anonType != AnonymizationType.None)
                        {
                            // A missing mask attribute keeps the current mask.
                            if (maskValue != null)
                            {
                                // The parsed mask is checked through IsCorrect; when it is false,
                                // its LastError text is logged with an "IPv4 Source IP - " prefix
                                // and the old mask stays.
                                MaskIPv4Address mask = MaskIPv4Address.Parse(maskValue);
                                if (mask.IsCorrect)
                                {
                                    // A parsed mask is accepted when it is empty or its Length is
                                    // 4; any other length logs an error and keeps the old mask.
                                    if (mask.IsEmpty || (!mask.IsEmpty && mask.Length == 4))
                                    { ___Anon__IPv4__Source_Mask = mask; }
                                    else
                                    { AppSettings.AddNewError(string.Format("IPv4 Source IP \"Mask length = 4\" was expected")); }
                                }
                                else
                                { AppSettings.AddNewError(string.Format("IPv4 Source IP - {0}", mask.LastError)); }
                            }
                        }
                    }
                    else
                    { AppSettings.AddNewError("IPv4 Source IP AnonMapping has bad value"); }
                }
            }

            // Destination address follows the same steps as the source block, with its own fields
            // and error texts.
            if (_IP_Destination != null)
            {
                string val, maskValue, replaceWith;
                AnonContentType type;
                AnonymizationType anonType;
                val = (string)_IP_Destination.Attribute("anon");
                maskValue = (string)_IP_Destination.Attribute("mask");
                replaceWith = (string)_IP_Destination.Attribute("replace");
                if (val != null)
                {
                    if (val.TryParse_AnonMappingValue(out type))
                    {
                        anonType = type.ConvertToAnonymizationType();
                        if (anonType == AnonymizationType.Dynamic | anonType == AnonymizationType.Hash)
                        { ___Anon__IPv4__Destination = anonType; }
                        else
                        {
                            if (anonType == AnonymizationType.Static)
                            {
                                if (replaceWith != null)
                                {
                                    ___Anon__IPv4__Destination = anonType;
                                    ___Anon__IPv4__Destination_ReplaceWith = replaceWith;
                                }
                                else
                                { AppSettings.AddNewError("IPv4 Destination IP Replace Tag is missing"); }
                            }
                        }

                        if (anonType != AnonymizationType.None)
                        {
                            if (maskValue != null)
                            {
                                MaskIPv4Address mask = MaskIPv4Address.Parse(maskValue);
                                if (mask.IsCorrect)
                                {
                                    if (mask.IsEmpty || (!mask.IsEmpty && mask.Length == 4))
                                    { ___Anon__IPv4__Destination_Mask = mask; }
                                    else
                                    { AppSettings.AddNewError(string.Format("IPv4 Destination IP \"Mask length = 4\" was expected")); }
                                }
                                else
                                { AppSettings.AddNewError(string.Format("IPv4 Destination IP - {0}", mask.LastError)); }
                            }
                        }
                    }
                    else
                    { AppSettings.AddNewError("IPv4 Destination IP AnonMapping has bad value"); }
                }
            }

            // Local address follows the same steps; since its default is Hash, an option that
            // converts to None leaves Hash in place.
            if (_IP_Local != null)
            {
                string val, maskValue, replaceWith;
                AnonContentType type;
                AnonymizationType anonType;
                val = (string)_IP_Local.Attribute("anon");
                maskValue = (string)_IP_Local.Attribute("mask");
                replaceWith = (string)_IP_Local.Attribute("replace");
                if (val != null)
                {
                    if (val.TryParse_AnonMappingValue(out type))
                    {
                        anonType = type.ConvertToAnonymizationType();
                        if (anonType == AnonymizationType.Dynamic | anonType == AnonymizationType.Hash)
                        { ___Anon__IPv4__Local = anonType; }
                        else
                        {
                            if (anonType == AnonymizationType.Static)
                            {
                                if (replaceWith != null)
                                {
                                    ___Anon__IPv4__Local = anonType;
                                    ___Anon__IPv4__Local_ReplaceWith = replaceWith;
                                }
                                else
                                { AppSettings.AddNewError("IPv4 Local IP Replace Tag is missing"); }
                            }
                        }

                        if (anonType != AnonymizationType.None)
                        {
                            if (maskValue != null)
                            {
                                MaskIPv4Address mask = MaskIPv4Address.Parse(maskValue);
                                if (mask.IsCorrect)
                                {
                                    if (mask.IsEmpty || (!mask.IsEmpty && mask.Length == 4))
                                    { ___Anon__IPv4__Local_Mask = mask; }
                                    else
                                    { AppSettings.AddNewError(string.Format("IPv4 Local IP \"Mask length = 4\" was expected")); }
                                }
                                else
                                { AppSettings.AddNewError(string.Format("IPv4 Local IP - {0}", mask.LastError)); }
                            }
                        }
                    }
                    else
                    { AppSettings.AddNewError("IPv4 Local IP AnonMapping has bad value"); }
                }
            }

            // Remote address follows the same steps, with Hash as its default like the local
            // address.
            if (_IP_Remote != null)
            {
                string val, maskValue, replaceWith;
                AnonContentType type;
                AnonymizationType anonType;
                val = (string)_IP_Remote.Attribute("anon");
                maskValue = (string)_IP_Remote.Attribute("mask");
                replaceWith = (string)_IP_Remote.Attribute("replace");
                if (val != null)
                {
                    if (val.TryParse_AnonMappingValue(out type))
                    {
                        anonType = type.ConvertToAnonymizationType();
                        if (anonType == AnonymizationType.Dynamic | anonType == AnonymizationType.Hash)
                        { ___Anon__IPv4__Remote = anonType; }
                        else
                        {
                            if (anonType == AnonymizationType.Static)
                            {
                                if (replaceWith != null)
                                {
                                    ___Anon__IPv4__Remote = anonType;
                                    ___Anon__IPv4__Remote_ReplaceWith = replaceWith;
                                }
                                else
                                { AppSettings.AddNewError("IPv4 Remote IP Replace Tag is missing"); }
                            }
                        }

                        if (anonType != AnonymizationType.None)
                        {
                            if (maskValue != null)
                            {
                                MaskIPv4Address mask = MaskIPv4Address.Parse(maskValue);
                                if (mask.IsCorrect)
                                {
                                    if (mask.IsEmpty || (!mask.IsEmpty && (mask.Length == 4)))
                                    { ___Anon__IPv4__Remote_Mask = mask; }
                                    else
                                    { AppSettings.AddNewError(string.Format("IPv4 Remote IP \"Mask length = 4\" was expected")); }
                                }
                                else
                                { AppSettings.AddNewError(string.Format("IPv4 Remote IP - {0}", mask.LastError)); }
                            }
                        }
                    }
                    else
                    { AppSettings.AddNewError("IPv4 Remote IP AnonMapping has bad value"); }
                }
            }

            // ToS follows the same type rules as the address blocks, but it has no mask and its
            // replace text is parsed into a byte.
            if (_tos != null)
            {
                string val, replaceWith;
                AnonContentType type;
                AnonymizationType anonType;
                byte value;
                val = (string)_tos.Attribute("anon");
                replaceWith = (string)_tos.Attribute("replace");
                if (val != null)
                {
                    if (val.TryParse_AnonMappingValue(out type))
                    {
                        anonType = type.ConvertToAnonymizationType();
                        // Any converted type other than Dynamic, Hash or Static leaves Tos
                        // unchanged, as with the address fields.
                        if (anonType == AnonymizationType.Dynamic | anonType == AnonymizationType.Hash)
                        { ___Anon__IPv4__Tos = anonType; }
                        else
                        {
                            if (anonType == AnonymizationType.Static)
                            {
                                if (replaceWith != null)
                                {
                                    ___Anon__IPv4__Tos = anonType;
                                    // The TryParse result is ignored. Text that does not parse as
                                    // a byte, decimal or 0x hexadecimal as Export writes it, leaves
                                    // value at 0, and 0 is stored while the type still becomes Static.
                                    Temp__TCP.TryParseByte(replaceWith, out value);
                                    ___Anon__IPv4__Tos_ReplaceWith = value;
                                }
                                else
                                { AppSettings.AddNewError("IPv4 TOS Replace Tag is missing"); }
                            }
                        }
                    }
                    else
                    { AppSettings.AddNewError("IPv4 TOS AnonMapping has bad value"); }
                }
            }

            // Identification follows the same type rules, with its replace text parsed into an
            // int.
            if (_identification != null)
            {
                string val, replaceWith;
                AnonContentType type;
                AnonymizationType anonType;
                int value;
                val = (string)_identification.Attribute("anon");
                replaceWith = (string)_identification.Attribute("replace");
                if (val != null)
                {
                    if (val.TryParse_AnonMappingValue(out type))
                    {
                        anonType = type.ConvertToAnonymizationType();
                        if (anonType == AnonymizationType.Dynamic | anonType == AnonymizationType.Hash)
                        { ___Anon__IPv4__Identification = anonType; }
                        else
                        {
                            if (anonType == AnonymizationType.Static)
                            {
                                if (replaceWith != null)
                                {
                                    ___Anon__IPv4__Identification = anonType;
                                    // The out value is stored whether or not TryParseInt reports
                                    // success.
                                    Temp__TCP.TryParseInt(replaceWith, out value);
                                    ___Anon__IPv4__Identification_ReplaceWith = value;
                                }
                                else
                                { AppSettings.AddNewError("IPv4 Identification Replace Tag is missing"); }
                            }
                        }
                    }
                    else
                    { AppSettings.AddNewError("IPv4 Identification AnonMapping has bad value"); }
                }
            }

            // Flags are handled like Tos, with a byte parsed from the replace text.
            if (_flags != null)
            {
                string val, replaceWith;
                AnonContentType type;
                AnonymizationType anonType;
                byte value;
                val = (string)_flags.Attribute("anon");
                replaceWith = (string)_flags.Attribute("replace");
                if (val != null)
                {
                    if (val.TryParse_AnonMappingValue(out type))
                    {
                        anonType = type.ConvertToAnonymizationType();
                        if (anonType == AnonymizationType.Dynamic | anonType == AnonymizationType.Hash)
                        { ___Anon__IPv4__Flags = anonType; }
                        else
                        {
                            if (anonType == AnonymizationType.Static)
                            {
                                if (replaceWith != null)
                                {
                                    ___Anon__IPv4__Flags = anonType;
                                    // As with Tos, the out byte is stored whatever the parse
                                    // result.
                                    Temp__TCP.TryParseByte(replaceWith, out value);
                                    ___Anon__IPv4__Flags_ReplaceWith = value;
                                }
                                else
                                { AppSettings.AddNewError("IPv4 Flags Replace Tag is missing"); }
                            }
                        }
                    }
                    else
                    { AppSettings.AddNewError("IPv4 Flags AnonMapping has bad value"); }
                }
            }

            // Fragment offset is handled like Flags, and its value is also kept in a byte.
            if (_fragmentOffset != null)
            {
                string val, replaceWith;
                AnonContentType type;
                AnonymizationType anonType;
                byte value;
                val = (string)_fragmentOffset.Attribute("anon");
                replaceWith = (string)_fragmentOffset.Attribute("replace");
                if (val != null)
                {
                    if (val.TryParse_AnonMappingValue(out type))
                    {
                        anonType = type.ConvertToAnonymizationType();
                        if (anonType == AnonymizationType.Dynamic | anonType == AnonymizationType.Hash)
                        { ___Anon__IPv4__Fragment = anonType; }
                        else
                        {
                            if (anonType == AnonymizationType.Static)
                            {
                                if (replaceWith != null)
                                {
                                    ___Anon__IPv4__Fragment = anonType;
                                    Temp__TCP.TryParseByte(replaceWith, out value);
                                    ___Anon__IPv4__Fragment_ReplaceWith = value;
                                }
                                else
                                { AppSettings.AddNewError("IPv4 Fragment Offset Replace Tag is missing"); }
                            }
                        }
                    }
                    else
                    { AppSettings.AddNewError("IPv4 Fragment Offset AnonMapping has bad value"); }
                }
            }

            // TTL reads only the "value-action" attribute; a missing attribute passes null to the
            // AnonValueTransaction constructor.
            if (_ttl != null)
            {
                string value;
                AnonValueTransaction trans;
                value = (string)_ttl.Attribute("value-action");
                trans = new AnonValueTransaction(value);
                // The new transaction keeps the 0..255 range of the TTL field.
                trans.MaxValue = 0xFF;
                trans.MinValue = 0x0;
                // On success the new transaction replaces the old one; otherwise the LastError
                // message is logged and the previous transaction, with its own 0..255 bounds,
                // stays.
                if (trans.IsCorrect)
                { ___Anon__IPv4__Ttl = trans; }
                else
                { AppSettings.AddNewError(string.Format("IPv4 TTL {0}", trans.LastError)); }
            }

            {
                // The content block reads "content-anon" instead of "anon" and compares the parsed
                // AnonContentType directly, without converting it.
                string val, replaceWith;
                AnonContentType type;
                byte value;
                if (_content != null)
                {
                    val = (string)_content.Attribute("content-anon");
                    replaceWith = (string)_content.Attribute("replace");
                    if (val != null)
                    {
                        if (val.TryParse_AnonMappingValue(out type))
                        {
                            // Dynamic, Hash and Standard are stored at once; Static needs a
                            // replace attribute, and any other parsed value leaves Content
                            // unchanged.
                            if (type == AnonContentType.Dynamic | type == AnonContentType.Hash | type == AnonContentType.Standard)
                            {
                                ___Anon__IPv4__Content = type;
                            }
                            else
                            {
                                if (type == AnonContentType.Static)
                                {
                                    if (replaceWith != null)
                                    {
                                        ___Anon__IPv4__Content = type;
                                        // The out byte is stored whatever the parse result, as for
                                        // Tos.
                                        Temp__TCP.TryParseByte(replaceWith, out value);
                                        ___Anon__IPv4__Content_ReplaceWith = value;
                                    }
                                    else
                                    { AppSettings.AddNewError("IPv4 Content Replace Tag is missing"); }
                                }
                            }
                        }
                        else
                        { AppSettings.AddNewError("IPv4 Content AnonMapping has bad value"); }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a fresh "protocol" element from the current settings on each call and changes no
        /// field. The element uses the same option names and attribute keys that Import looks for.
        /// </summary>
        public XElement Export()
        {
            XElement temp, tempIP_Source, tempIP_Destination, tempIP_Local, tempIP_Remote, tempTos, tempIdent;
            XElement tempFlags, tempTtl, tempFragOffs, tempContent;
            temp = new XElement("protocol");
            temp.SetAttributeValue("name", "IPv4");

            // For an empty template the element carries only its name attribute and no options.
            if (template.IsEmpty)
            { return temp; }

            // Every option is created and written even when its type is None, so a non-empty
            // template always exports ten options.
            tempIP_Source = new XElement("option");
            tempIP_Destination = new XElement("option");
            tempIP_Local = new XElement("option");
            tempIP_Remote = new XElement("option");
            tempTos = new XElement("option");
            tempIdent = new XElement("option");
            tempFlags = new XElement("option");
            tempFragOffs = new XElement("option");
            tempTtl = new XElement("option");
            tempContent = new XElement("option");

            tempIP_Source .SetAttributeValue("name", "source-ip");
            tempIP_Destination .SetAttributeValue("name", "destination-ip");
            tempIP_Local.SetAttributeValue("name", "local-ip");
            tempIP_Remote.SetAttributeValue("name", "remote-ip");
            tempTos.SetAttributeValue("name", "tos");
            tempIdent.SetAttributeValue("name", "identification");
            tempFlags.SetAttributeValue("name", "flags");
            tempFragOffs.SetAttributeValue("name", "fragment-offset");
            tempTtl.SetAttributeValue("name", "ttl");
            tempContent.SetAttributeValue("name", "content");

            // Types are written with ConvertToString under "anon", the attribute Import reads
            // through TryParse_AnonMappingValue.
            tempIP_Source.SetAttributeValue("anon", ___Anon__IPv4__Source.ConvertToString());
            tempIP_Destination.SetAttributeValue("anon", ___Anon__IPv4__Destination.ConvertToString());

            tempIP_Local.SetAttributeValue("anon", ___Anon__IPv4__Local.ConvertToString());
            tempIP_Remote.SetAttributeValue("anon", ___Anon__IPv4__Remote.ConvertToString());

            tempTos.SetAttributeValue("anon", ___Anon__IPv4__Tos.ConvertToString());
            tempIdent.SetAttributeValue("anon", ___Anon__IPv4__Identification.ConvertToString());
            tempFlags.SetAttributeValue("anon", ___Anon__IPv4__Flags.ConvertToString());
            tempFragOffs.SetAttributeValue("anon", ___Anon__IPv4__Fragment.ConvertToString());

            // TTL is written as the transaction's Command text under "value-action", the attribute
            // Import reads for it.
            tempTtl.SetAttributeValue("value-action", ___Anon__IPv4__Ttl.Command);
            tempContent.SetAttributeValue("content-anon", ___Anon__IPv4__Content.ConvertToString());

            // Masks are written for every address whatever its type, although Import reads a mask
            // only when the requested type is not None.
            tempIP_Source.SetAttributeValue("mask", ___Anon__IPv4__Source_Mask.ToString());
            tempIP_Destination.SetAttributeValue("mask", ___Anon__IPv4__Destination_Mask.ToString());

            tempIP_Local.SetAttributeValue("mask", ___Anon__IPv4__Local_Mask.ToString());
            tempIP_Remote.SetAttributeValue("mask", ___Anon__IPv4__Remote_Mask.ToString());

            // A replace attribute is added only for Static types, which matches Import, where only
            // Static needs one.
            if (___Anon__IPv4__Source == AnonymizationType.Static)
            { tempIP_Source.SetAttributeValue("replace", ___Anon__IPv4__Source_ReplaceWith); }
            if (___Anon__IPv4__Destination == AnonymizationType.Static)
            { tempIP_Destination.SetAttributeValue("replace", ___Anon__IPv4__Destination_ReplaceWith); }

            if (___Anon__IPv4__Local == AnonymizationType.Static)
            { tempIP_Local.SetAttributeValue("replace", ___Anon__IPv4__Local_ReplaceWith); }
            if (___Anon__IPv4__Remote == AnonymizationType.Static)
            { tempIP_Remote.SetAttributeValue("replace", ___Anon__IPv4__Remote_ReplaceWith); }

            // Numbers are written as 0x followed by uppercase hex without padding; a Tos of 10
            // becomes "0xA", and an Identification of 258 becomes "0x102".
            if (___Anon__IPv4__Tos == AnonymizationType.Static)
            { tempTos.SetAttributeValue("replace", string.Format("0x{0:X}", ___Anon__IPv4__Tos_ReplaceWith)); }
            if (___Anon__IPv4__Identification == AnonymizationType.Static)
            { tempIdent.SetAttributeValue("replace", string.Format("0x{0:X}", ___Anon__IPv4__Identification_ReplaceWith)); }
            if (___Anon__IPv4__Flags == AnonymizationType.Static)
            { tempFlags.SetAttributeValue("replace", string.Format("0x{0:X}", ___Anon__IPv4__Flags_ReplaceWith)); }
            if (___Anon__IPv4__Fragment == AnonymizationType.Static)
            { tempFragOffs.SetAttributeValue("replace", string.Format("0x{0:X}", ___Anon__IPv4__Fragment_ReplaceWith)); }

            // Content's replace is guarded by AnonContentType.Static, the content enum, and not by
            // AnonymizationType.
            if (___Anon__IPv4__Content == AnonContentType.Static)
            { tempContent.SetAttributeValue("replace", string.Format("0x{0:X}", ___Anon__IPv4__Content_ReplaceWith)); }

            // Options are appended local and remote first, then source and destination, then the
            // other fields; Import matches by name, so this order only shapes the XML text.
            temp.Add(tempIP_Local);
            temp.Add(tempIP_Remote);
            temp.Add(tempIP_Source);
            temp.Add(tempIP_Destination);
            temp.Add(tempTos);
            temp.Add(tempIdent);
            temp.Add(tempFlags);
            temp.Add(tempFragOffs);
            temp.Add(tempTtl);
            temp.Add(tempContent);
            return temp;
        }

        #endregion
    }
}
