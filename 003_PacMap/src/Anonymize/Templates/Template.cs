using System;
using System.Linq;
using System.Collections.Generic;
using PacMap.Anonymize.Templates.Items;
using System.Xml.Linq;
using PacMap.General;

namespace PacMap.Anonymize.Templates
{
    /// <summary>
    /// Represents the anonymize template settings for an common or local mapping.
    /// </summary>
    public class Template
    {
        #region Properties
        private string name = "";
        private string localIP = "", remoteIP = "";
        private bool isDefault;
        private bool isEmpty;
        private int localPort, remotePort;

        private  Temp__IPv4 ipv4;
        private  Temp__TCP  tcp;
        private  Temp__UDP  udp;
        private  Temp__HTTP http;

        /// <summary>
        /// Read by Import from the "general" protocol node and written back by Export.
        /// </summary>
        private AnonymizationType ___Anon__General = default(AnonymizationType);
        private byte ___Anon__General_ReplaceWith = default(byte);
        #endregion

        #region Common Constructor

        /// <summary>
        /// Initializes template object structure.
        /// </summary>
        /// <param name="innerName">name of the template.</param>
        public Template(String innerName)
        {
            // vyhodnotime zda-li se jedna o defaultni sablonu
            this.name = innerName;
            // The name sets these flags once. "default" suppresses the address and port attributes
            // on export, and "$empty$" exports only a fixed placeholder.
            if (name == "default") isDefault = true;
            if (name == "$empty$") isEmpty = true;

            // inicializujeme objekty jednotlivych protokolu
            ipv4 = new Temp__IPv4(this);
            // The protocol settings objects receive this template as their owner and exist before
            // Import runs, so the protocol getters never return null.
            tcp = new Temp__TCP(this);
            udp = new Temp__UDP(this);
            http = new Temp__HTTP(this);
        }

        #endregion

        #region Template Base Properties
      
        /// <summary>
        /// IP from which comes a network packets.
        /// </summary>
        public String LocalIP
        {
            get { return localIP; }
        }

        /// <summary>
        /// IP to which adresses these packets (for this instance of mapping).
        /// </summary>
        public String RemoteIP
        {
            get { return remoteIP; }
        }

        /// <summary>
        /// Local network service port number.
        /// </summary>
        public int LocalPort
        {
            get { return localPort; }
        }

        /// <summary>
        /// Remote network service port number.
        /// </summary>
        public int RemotePort
        {
            get { return remotePort; }
        }

        #endregion

        #region Template Specific Protocol Properties

        /// <summary>
        /// Provides settings for IPv4 temnplate.
        /// </summary>
        public Temp__IPv4 IPv4
        {
            get
            {
                return ipv4;
            }
        }

        /// <summary>
        /// Provides settings for TCP template.
        /// </summary>
        public Temp__TCP TCP
        {
            get
            {
                return tcp;
            }
        }

        /// <summary>
        /// Provides settings for UDP template.
        /// </summary>
        public Temp__UDP UDP
        {
            get
            {
                return udp;
            }
        }

        /// <summary>
        /// Provides settings for HTTP template.
        /// </summary>
        public Temp__HTTP HTTP
        {
            get
            {
                return http;
            }
        }

        #endregion

        #region General anonymization properties

        /// <summary>
        /// Return a value which indicates the anonymization of the transmission headers.
        /// </summary>
        public AnonymizationType General
        {
            get
            {
                return ___Anon__General;
            }
        }

        /// <summary>
        /// When the static general anonymization is set up,
        /// this semmphore byte will be used as replacement
        /// for all values in transmission headers.
        /// </summary>
        public byte General_ReplaceWith
        {
            get
            {
                return ___Anon__General_ReplaceWith;
            }
        }
        
        #endregion

        #region Misc Properties

        /// <summary>
        /// Indiciates whether the template doesn't exists. (Also in HTTP).
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return isEmpty;
            }
        }

        #endregion

        #region Mappping Import

        /// <summary>
        /// Imports settings for the anon. template from
        /// one member of the XML 'templates' node.
        /// </summary>
        /// <param name="element">singe member of the XML 'template" node.</param>
        public void Import(XElement element)
        {
            if (element == null)
                return;

            // get common settings
            var localip = (string)element.Attribute("local-ip");
            var remoteip = (string)element.Attribute("remote-ip");
            var localport = (string)element.Attribute("local-port");
            var remoteport = (string)element.Attribute("remote-port");
            int _localport, _remoteport;
            // The ports are used only when both parse as integers. A missing attribute reaches
            // TryParse as null, which returns false.
            bool _localportparsed = int.TryParse(localport, out _localport);
            bool _remoteportparsed = int.TryParse(remoteport, out _remoteport);

            if ( 
                localip != null && remoteip != null &&
                _localportparsed != false && _remoteportparsed != false
            )
            {
                this.localIP = localip;
                this.remoteIP = remoteip;
                this.localPort = _localport;
                this.remotePort = _remoteport;
            }
            else
            {
                this.localIP = "0.0.0.0";
                this.remoteIP = "0.0.0.0";
                this.localPort = 0;
                this.remotePort = 0;
            }

            // get protocol containers
            IEnumerable<XElement> accessprotocols = element.Elements("protocol");
            XElement generalprot = null, ipv4prot = null, tcpprot = null, udpprot = null, httpprot = null;
            // When a protocol name appears more than once, the last node wins. Protocols that are
            // not found keep the settings they already had.
            foreach (XElement item in accessprotocols)
            {
                // select current protocol
                string refers = (string)item.Attribute("name");
                if (refers == "general") generalprot = item;
                if (refers == "IPv4") ipv4prot = item;
                if (refers == "TCP") tcpprot = item;
                if (refers == "UDP") udpprot = item;
                if (refers == "HTTP") httpprot = item;
            }

            // import anonymization settings for protocols
            if (generalprot != null)
            {
                AnonContentType generalType;
                string generalReplace = (string)generalprot.Attribute("replace");
                if (((string)generalprot.Attribute("anon") ?? "").TryParse_AnonMappingValue(out generalType))
                    ___Anon__General = generalType.ConvertToAnonymizationType();
                else
                    AppSettings.AddNewError("General AnonMapping has bad value");
                if (generalReplace != null) Temp__TCP.TryParseByte(generalReplace, out ___Anon__General_ReplaceWith);
            }
            if (ipv4prot != null) IPv4.Import(ipv4prot);
            if (tcpprot != null) TCP.Import(tcpprot);
            if (udpprot != null) UDP.Import(udpprot);
            if (httpprot != null) HTTP.Import(httpprot);
        }

        #endregion

        #region Mapping Export

        /// <summary>
        /// Exports the template to the XML 'template' node.
        /// </summary>
        /// <returns>exported XML element.</returns>
        public XElement Export()
        {
            var query = new XElement("template");

            // The "$empty$" template is exported as a fixed zeroed entry named "user-template-1"
            // with no protocol nodes, and it returns early.
            if (isEmpty == false)
            {
                query.SetAttributeValue("name", name);
                
                // The default template carries no addresses or ports, so those attributes are only
                // written for the other templates.
                if (isDefault != true)
                {
                    query.SetAttributeValue("local-ip", localIP);
                    query.SetAttributeValue("remote-ip", remoteIP);
                    query.SetAttributeValue("local-port", localPort);
                    query.SetAttributeValue("remote-port", remotePort);
                }
            }
            else
            {
                query.SetAttributeValue("name", "user-template-1");
                query.SetAttributeValue("local-ip", "0.0.0.0");
                query.SetAttributeValue("remote-ip", "0.0.0.0");
                query.SetAttributeValue("local-port", 0);  
                query.SetAttributeValue("remote-port", 0);
                return query;
            }

            // export general attributes
            var general = new XElement("protocol");
            general.SetAttributeValue("name", "general");
            general.SetAttributeValue("anon", this.General.ConvertToString());
            // A replacement byte is only meaningful for static anonymization, written as
            // hexadecimal, so 10 becomes "0xA".
            if (this.General == AnonymizationType.Static)
                general.SetAttributeValue("replace",
                    string.Format("0x{0:X}", this.General_ReplaceWith)
                );
            query.Add(general);

            // export various protocol
            query.Add(ipv4.Export());
            query.Add(tcp.Export());
            query.Add(udp.Export());
            query.Add(http.Export());

            return query;
        }

        #endregion
    }
}
