/*
 * Holds the HTTP settings of an anonymization template: one text rotator per request method,
 * target, host, host mask and cookie rules for GET, and response rules for Date, Expires,
 * Set-Cookie, a response rotator and how a body may be anonymized. Import takes a protocol element
 * whose "command" children are named "requests" and "response", resets every field through Clear,
 * then parses each option it finds into a transaction, mask or rotator. When an option is missing
 * or its parsed object is not IsCorrect, the default stays and an error goes to
 * AppSettings.AddNewError. Export writes the current state back in the element and attribute
 * layout that Import reads. The containingRequests flags decide which request method elements
 * Export writes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

using PacMap.Anonymize.HTTPRotator;
using PacMap.Anonymize.Transactions;
using PacMap.General;
using PacMap.General.Masks;
using static PacMap.Protocols.HTTP;

namespace PacMap.Anonymize.Templates.Items
{
    public class Temp__HTTP : Temp__base
    {
        #region GET
        /// <summary>
        /// GET - target
        /// </summary>
        private AnonStringTransaction ___Anon__HTTP__GET__Target = new AnonStringTransaction();
        /// <summary>
        /// GET - host
        /// </summary>
        private AnonStringTransaction ___Anon__HTTP__GET__Host = new AnonStringTransaction();
        /// <summary>
        /// GET - host rootkey mask
        /// </summary>
        private MaskURI ___Anon__HTTP__GET__Host_Mask = new MaskURI();
        /// <summary>
        /// GET - Cookies
        /// </summary>
        private AnonStringTransaction ___Anon__HTTP__GET__Cookies = new AnonStringTransaction();
        /// <summary>
        /// GET - text rotator
        /// </summary>
        private Rotator ___Anon__HTTP__GET__TextRotator = null;
        #endregion
        #region CONNECT
        /// <summary>
        /// CONNECT - text rotator
        /// </summary>
        private Rotator ___Anon__HTTP__CONNECT__TextRotator = null;
        #endregion
        #region DELETE
        /// <summary>
        /// DELETE - text rotator
        /// </summary>
        private Rotator ___Anon__HTTP__DELETE__TextRotator = null;
        #endregion
        #region HEAD
        /// <summary>
        /// HEAD - text rotator
        /// </summary>
        private Rotator ___Anon__HTTP__HEAD__TextRotator = null;
        #endregion
        #region OPTIONS
        /// <summary>
        /// OPTIONS - text rotator
        /// </summary>
        private Rotator ___Anon__HTTP__OPTIONS__TextRotator = null;
        #endregion
        #region POST
        /// <summary>
        /// POST - text rotator
        /// </summary>
        private Rotator ___Anon__HTTP__POST__TextRotator = null;
        #endregion
        #region PUT
        /// <summary>
        /// PUT - text rotator
        /// </summary>
        private Rotator ___Anon__HTTP__PUT__TextRotator = null;
        #endregion
        #region TRACE
        /// <summary>
        /// TRACE - text rotator
        /// </summary>
        private Rotator ___Anon__HTTP__TRACE__TextRotator = null;
        #endregion
        #region RESPONSE
        /// <summary>
        /// HTTP - Date
        /// </summary>
        private AnonDateTransaction ___Anon__HTTP__Date = new AnonDateTransaction();
        /// <summary>
        /// HTTP - Expires
        /// </summary>
        private AnonDateTransaction ___Anon__HTTP__Expires = new AnonDateTransaction();
        /// <summary>
        /// HTTP - Cookies
        /// </summary>
        private AnonStringTransaction ___Anon__HTTP__Cookies = new AnonStringTransaction();


        /// <summary>
        /// HTTP - text rotator
        /// </summary>
        private Rotator ___Anon__HTTP__TextRotator = new Rotator();

        /// <summary>
        /// HTTP - contains HTTP body - that data can be anonymiozed
        /// </summary>
        private AnonymizationType ___Anon__HTTP__IfHasDataWhatAnonymizationIsSupported = AnonymizationType.None;
       /// <summary>
        /// HTTP - contains HTTP body - that data can be anonymiozed with static function
        /// and then it contains a replace value
        /// </summary>
        private byte ___Anon__HTTP__IfHasDataWhatAnonymizationIsSupported_ReplaceWith = 0;
        #endregion

        /// <summary>
        /// Decides which request method elements Export writes. A new instance starts with only GET
        /// set, so exporting before any Import still writes a GET element built from the default
        /// transactions. Clear resets every entry to false, and Import sets an entry back to true
        /// only when that method's element is present, even if the element is empty.
        /// </summary>
        private IDictionary<CommandsEnum, bool> containingRequests = new Dictionary<CommandsEnum, bool>()
        {
            {CommandsEnum.Get,true},
            {CommandsEnum.Connect,false},
            {CommandsEnum.Delete,false},
            {CommandsEnum.Head,false},
            {CommandsEnum.Options,false},
            {CommandsEnum.Post,false},
            {CommandsEnum.Put,false},
            {CommandsEnum.Trace,false},
        };

        /// <summary>
        /// Only hands owner to the base class. Until Import runs, every field keeps its
        /// initializer: empty transactions and mask, null per-method rotators, a non-null response
        /// rotator and no body anonymization.
        /// </summary>
        public Temp__HTTP(Template owner) : base(owner) { }

        #region REQUESTS

        #region GET
        /// <summary>
        /// Exposes the live field, not a copy, so a later Import that assigns a new transaction is
        /// not seen by a reference fetched earlier.
        /// </summary>
        public AnonStringTransaction GET_Target { get { return ___Anon__HTTP__GET__Target; } }
        public AnonStringTransaction GET_Host { get { return ___Anon__HTTP__GET__Host; } }
        public MaskURI GET_Host_Mask { get { return ___Anon__HTTP__GET__Host_Mask; } }
        public AnonStringTransaction GET_Cookies { get { return ___Anon__HTTP__GET__Cookies; } }

        /// <summary>
        /// Null unless Import read a GET rotator that reported IsCorrect, so callers must test for
        /// null before using it.
        /// </summary>
        public Rotator GET_Rotator { get { return ___Anon__HTTP__GET__TextRotator; } }
        #endregion
        #region CONNECT
        /// <summary>
        /// Like every per-method rotator below, this is null until Import reads a valid rotator
        /// element for that method.
        /// </summary>
        public Rotator CONNECT_Rotator { get { return ___Anon__HTTP__CONNECT__TextRotator; } }
        #endregion
        #region DELETE
        public Rotator DELETE_Rotator { get { return ___Anon__HTTP__DELETE__TextRotator; } }

        #endregion
        #region HEAD
        public Rotator HEAD_Rotator { get { return ___Anon__HTTP__HEAD__TextRotator; } }

        #endregion
        #region OPTIONS
        public Rotator OPTIONS_Rotator { get { return ___Anon__HTTP__OPTIONS__TextRotator; } }

        #endregion
        #region POST
        public Rotator POST_Rotator { get { return ___Anon__HTTP__POST__TextRotator; } }

        #endregion
        #region PUT
        public Rotator PUT_Rotator { get { return ___Anon__HTTP__PUT__TextRotator; } }

        #endregion
        #region TRACE
        public Rotator TRACE_Rotator { get { return ___Anon__HTTP__TRACE__TextRotator; } }

        #endregion
        #endregion

        #region RESPONSE
        /// <summary>
        /// Defaults to a new AnonDateTransaction and is replaced only when the response "date"
        /// option has a "date-action" attribute that parses correctly.
        /// </summary>
        public AnonDateTransaction HTTP_Date { get { return ___Anon__HTTP__Date; } }
        public AnonDateTransaction HTTP_Expires { get { return ___Anon__HTTP__Expires; } }
        public AnonStringTransaction HTTP_Cookies { get { return ___Anon__HTTP__Cookies; } }

        /// <summary>
        /// Not null on a new instance, because its field starts as a new Rotator, but Clear sets it
        /// to null, so after any Import it is null unless the response section held a valid
        /// rotator.
        /// </summary>
        public Rotator HTTP_Rotator { get { return ___Anon__HTTP__TextRotator; } }

        /// <summary>
        /// None unless the response "data" option asked for Dynamic or Hash, or asked for Static
        /// and also gave a "replace" attribute.
        /// </summary>
        public AnonymizationType HTTP_Data { get { return ___Anon__HTTP__IfHasDataWhatAnonymizationIsSupported; } }
        /// <summary>
        /// Meaningful only when HTTP_Data is Static; for the other kinds it stays 0 from Clear.
        /// </summary>
        public byte HTTP_Data_ReplaceWith { get { return ___Anon__HTTP__IfHasDataWhatAnonymizationIsSupported_ReplaceWith; } }
        #endregion

        #region functions
        /// <summary>
        /// vsechno vymaze
        /// </summary>
        private void Clear()
        {
            #region GET
            // Sets every flag to false, unlike the field initializer, which starts with GET set.
            // Import then marks only the methods it finds, so a template without a GET element
            // exports no GET.
            containingRequests = new Dictionary<CommandsEnum, bool>()
            {
                {CommandsEnum.Get,false},
                {CommandsEnum.Connect,false},
                {CommandsEnum.Delete,false},
                {CommandsEnum.Head,false},
                {CommandsEnum.Options,false},
                {CommandsEnum.Post,false},
                {CommandsEnum.Put,false},
                {CommandsEnum.Trace,false},
            };

            // Each transaction and the mask are replaced with new instances rather than reset in
            // place, so objects handed out earlier by the properties keep their old state.
            ___Anon__HTTP__GET__Target = new AnonStringTransaction();
            ___Anon__HTTP__GET__Host = new AnonStringTransaction();
            ___Anon__HTTP__GET__Host_Mask = new MaskURI();
            ___Anon__HTTP__GET__Cookies = new AnonStringTransaction();
            ___Anon__HTTP__GET__TextRotator = null;
            #endregion
            #region CONNECT
            ___Anon__HTTP__CONNECT__TextRotator = null;
            #endregion
            #region DELETE
            ___Anon__HTTP__DELETE__TextRotator = null;
            #endregion
            #region HEAD
            ___Anon__HTTP__HEAD__TextRotator = null;
            #endregion
            #region OPTIONS
            ___Anon__HTTP__OPTIONS__TextRotator = null;
            #endregion
            #region POST
            ___Anon__HTTP__POST__TextRotator = null;
            #endregion
            #region PUT
            ___Anon__HTTP__PUT__TextRotator = null;
            #endregion
            #region TRACE
            ___Anon__HTTP__TRACE__TextRotator = null;
            #endregion
            #region RESPONSE
            ___Anon__HTTP__Date = new AnonDateTransaction();
            ___Anon__HTTP__Expires = new AnonDateTransaction();
            ___Anon__HTTP__Cookies = new AnonStringTransaction();

            // Unlike the field initializer, this leaves the response rotator null, so Export
            // writes a response rotator only if Import read one.
            ___Anon__HTTP__TextRotator = null;

            // Replace value 0 goes with None so that a later Static setting cannot pick up a byte
            // left over from an earlier import.
            ___Anon__HTTP__IfHasDataWhatAnonymizationIsSupported = AnonymizationType.None;
            ___Anon__HTTP__IfHasDataWhatAnonymizationIsSupported_ReplaceWith = 0;
            #endregion
        }


        /// <summary>
        /// Fills this object from a protocol element. It finds the two command sections, calls
        /// Clear, then handles each request method and each response option on its own. A bad
        /// option logs an error and leaves only that field at its default; it never aborts the rest
        /// of the import.
        /// </summary>
        public void Import(XElement element)
        {
            XElement requests = null;
            XElement response = null;
            // Only direct "command" children are looked at. If a name appears twice, the later
            // element wins, because each match overwrites the variable.
            foreach (XElement x in element.Elements("command"))
            {
                String name = (String)x.Attribute("name");
                if (name == "requests")
                    requests = x;
                if (name == "response")
                    response = x;
            }

            // Both sections are required. When either is missing the method returns before Clear,
            // so whatever was loaded before stays unchanged.
            if (requests == null || response == null)
            {
                AppSettings.AddNewError("HTTP Protocol - Request or Response field are missing");
                return;
            }

            // Resets every field and flag, so each setting the XML leaves out ends up at its
            // default instead of keeping a value from an earlier import.
            Clear();

            #region REQUESTS
            XElement get = null;
            XElement connect = null;
            XElement delete = null;
            XElement head = null;
            XElement options = null;
            XElement post = null;
            XElement put = null;
            XElement trace = null;
            // Matches on the element name exactly, so lowercase "get" or any other unknown name is
            // ignored. A repeated method name keeps its last element.
            foreach (XElement x in requests.Elements())
            {
                if (x.Name == "GET")
                    get = x;
                else if (x.Name == "CONNECT")
                    connect = x;
                else if (x.Name == "DELETE")
                    delete = x;
                else if (x.Name == "HEAD")
                    head = x;
                else if (x.Name == "OPTIONS")
                    options = x;
                else if (x.Name == "POST")
                    post = x;
                else if (x.Name == "PUT")
                    put = x;
                else if (x.Name == "TRACE")
                    trace = x;
            }

            #region GET
            // The flag is set as soon as a GET element exists, before any of its options are
            // checked, so Export writes GET even when every option inside it failed to parse.
            if (get != null)
            {
                containingRequests[CommandsEnum.Get] = true;
                XElement GET_target = null;
                XElement GET_host = null;
                XElement GET_cookie = null;
                XElement rotator = null;
                // Options are told apart by element name plus "name" attribute. An element without
                // a "name" attribute gives null and matches only the "rotator" branch. Repeated
                // options keep the last one.
                foreach (XElement option in get.Elements())
                {
                    String name = (String)option.Attribute("name");
                    if (option.Name == "option" && name == "target")
                        GET_target = option;
                    else if (option.Name == "option" && name == "host")
                        GET_host = option;
                    else if (option.Name == "option" && name == "cookie")
                        GET_cookie = option;
                    else if (option.Name == "rotator")
                        rotator = option;


                }


                // Prefix shared by all GET error messages, which then add the option's "name"
                // attribute and the parser's LastError.
                String optionName = "HTTP Protocol - GET - option:";

                #region GET__Target
                // A target option with no "string-action" attribute logs an error and keeps the
                // empty transaction from Clear.
                if (GET_target != null)
                {
                    String targetS = (String)GET_target.Attribute("string-action");
                    if (targetS != null)
                    {
                        AnonStringTransaction target = new AnonStringTransaction(targetS);
                        if (target.IsCorrect)
                            ___Anon__HTTP__GET__Target = target;
                        else
                            AppSettings.AddNewError(String.Format("{0} \"{1}\" - bad or unknown transaction - {2}", optionName, (String)GET_target.Attribute("name"), target.LastError));
                    }
                    else
                        AppSettings.AddNewError(String.Format("{0} \"{1}\" - \"string-action\" tag expected", optionName, (String)GET_target.Attribute("name")));
                }
                #endregion

                #region GET__Host
                if (GET_host != null)
                {
                    String hostS = (String)GET_host.Attribute("string-action");
                    String hostM = (String)GET_host.Attribute("mask");
                    if (hostS != null)
                    {
                        AnonStringTransaction host = new AnonStringTransaction(hostS);
                        if (host.IsCorrect)
                        {
                            ___Anon__HTTP__GET__Host = host;
                            // The mask is read only after the host transaction parsed correctly. A
                            // bad or missing "string-action" therefore drops the mask without a
                            // mask error, and an absent "mask" keeps the new MaskURI from Clear.
                            if (hostM != null)
                            {
                                // MaskURI.Parse returns an object with IsCorrect and LastError
                                // instead of a flag; only a correct mask replaces the default.
                                MaskURI hm = MaskURI.Parse(hostM);
                                if (hm.IsCorrect)
                                    ___Anon__HTTP__GET__Host_Mask = hm;
                                else
                                    AppSettings.AddNewError(String.Format("{0} \"{1}\" - bad or unknown mask - {2}", optionName, (String)GET_host.Attribute("name"), hm.LastError));
                            }
                        }
                        else
                            AppSettings.AddNewError(String.Format("{0} \"{1}\" - bad or unknown transaction - {2}", optionName, (String)GET_host.Attribute("name"), host.LastError));
                    }
                    else
                        AppSettings.AddNewError(String.Format("{0} \"{1}\" - \"string-action\" tag expected", optionName, (String)GET_host.Attribute("name")));
                }
                #endregion

                #region GET__cookie
                // Same pattern as target: the GET cookie rule comes from "string-action" and falls
                // back to the empty transaction on any failure.
                if (GET_cookie != null)
                {
                    String cookieS = (String)GET_cookie.Attribute("string-action");
                    if (cookieS != null)
                    {
                        AnonStringTransaction cookie = new AnonStringTransaction(cookieS);
                        if (cookie.IsCorrect)
                            ___Anon__HTTP__GET__Cookies = cookie;
                        else
                            AppSettings.AddNewError(String.Format("{0} \"{1}\" - bad or unknown transaction - {2}", optionName, (String)GET_cookie.Attribute("name"), cookie.LastError));
                    }
                    else
                        AppSettings.AddNewError(String.Format("{0} \"{1}\" - \"string-action\" tag expected", optionName, (String)GET_cookie.Attribute("name")));
                }
                #endregion

                #region GET_rotator
                // Rotator.Import is given the whole rotator element. Only a rotator reporting
                // IsCorrect is stored; otherwise the field stays null and Export writes no GET
                // rotator.
                if (rotator != null)
                {
                    Rotator importedRotator = Rotator.Import(rotator);
                    if (importedRotator.IsCorrect)
                        ___Anon__HTTP__GET__TextRotator = importedRotator;
                    else
                        AppSettings.AddNewError(String.Format("{0} rotator - rotator is not in correct state - {1}", optionName, importedRotator.LastError));
                }
                #endregion
            }
            #endregion
            #region CONNECT
            // CONNECT and the five methods after it take only a rotator. Any other child element
            // is ignored, and the method's flag is set even if its rotator fails.
            if (connect != null)
            {
                containingRequests[CommandsEnum.Connect] = true;
                XElement CONNECT_rotator = null;

                // Only the last "rotator" child counts when there are several.
                foreach (XElement option in connect.Elements())
                {
                    if (option.Name == "rotator")
                        CONNECT_rotator = option;
                }

                String optionName = "HTTP Protocol - CONNECT - option:";

                #region CONNECT_rotator
                if (CONNECT_rotator != null)
                {
                    // On failure the CONNECT rotator stays null from Clear, so a CONNECT element
                    // with a bad rotator still exports as an empty CONNECT element.
                    Rotator importedRotator = Rotator.Import(CONNECT_rotator);
                    if (importedRotator.IsCorrect)
                        ___Anon__HTTP__CONNECT__TextRotator = importedRotator;
                    else
                        AppSettings.AddNewError(String.Format("{0} rotator - rotator is not in correct state - {1}", optionName, importedRotator.LastError));
                }
                #endregion
            }
            #endregion
            #region DELETE
            // Same handling as CONNECT: the flag marks that DELETE appears, and only a valid
            // rotator is kept.
            if (delete != null)
            {
                containingRequests[CommandsEnum.Delete] = true;
                XElement DELETE_rotator = null;

                foreach (XElement option in delete.Elements())
                {
                    if (option.Name == "rotator")
                        DELETE_rotator = option;
                }

                String optionName = "HTTP Protocol - DELETE - option:";

                #region DELETE_rotator
                if (DELETE_rotator != null)
                {
                    Rotator importedRotator = Rotator.Import(DELETE_rotator);
                    if (importedRotator.IsCorrect)
                        ___Anon__HTTP__DELETE__TextRotator = importedRotator;
                    else
                        AppSettings.AddNewError(String.Format("{0} rotator - rotator is not in correct state - {1}", optionName, importedRotator.LastError));
                }
                #endregion
            }
            #endregion
            #region HEAD
            // Same handling as CONNECT, for HEAD.
            if (head != null)
            {
                containingRequests[CommandsEnum.Head] = true;
                XElement HEAD_rotator = null;

                foreach (XElement option in head.Elements())
                {
                    if (option.Name == "rotator")
                        HEAD_rotator = option;
                }

                String optionName = "HTTP Protocol - HEAD - option:";

                #region HEAD_rotator
                if (HEAD_rotator != null)
                {
                    Rotator importedRotator = Rotator.Import(HEAD_rotator);
                    if (importedRotator.IsCorrect)
                        ___Anon__HTTP__HEAD__TextRotator = importedRotator;
                    else
                        AppSettings.AddNewError(String.Format("{0} rotator - rotator is not in correct state - {1}", optionName, importedRotator.LastError));
                }
                #endregion
            }
            #endregion
            #region OPTIONS
            // Same handling as CONNECT, for OPTIONS. The local named options holds the OPTIONS
            // element, and option is the loop variable over its children.
            if (options != null)
            {
                containingRequests[CommandsEnum.Options] = true;
                XElement OPTIONS_rotator = null;

                foreach (XElement option in options.Elements())
                {
                    if (option.Name == "rotator")
                        OPTIONS_rotator = option;
                }

                String optionName = "HTTP Protocol - OPTIONS - option:";

                #region OPTIONS_rotator
                if (OPTIONS_rotator != null)
                {
                    Rotator importedRotator = Rotator.Import(OPTIONS_rotator);
                    if (importedRotator.IsCorrect)
                        ___Anon__HTTP__OPTIONS__TextRotator = importedRotator;
                    else
                        AppSettings.AddNewError(String.Format("{0} rotator - rotator is not in correct state - {1}", optionName, importedRotator.LastError));
                }
                #endregion
            }
            #endregion
            #region POST
            // Same handling as CONNECT, for POST.
            if (post != null)
            {
                containingRequests[CommandsEnum.Post] = true;
                XElement POST_rotator = null;

                foreach (XElement option in post.Elements())
                {
                    if (option.Name == "rotator")
                        POST_rotator = option;
                }

                String optionName = "HTTP Protocol - POST - option:";

                #region POST_rotator
                if (POST_rotator != null)
                {
                    Rotator importedRotator = Rotator.Import(POST_rotator);
                    if (importedRotator.IsCorrect)
                        ___Anon__HTTP__POST__TextRotator = importedRotator;
                    else
                        AppSettings.AddNewError(String.Format("{0} rotator - rotator is not in correct state - {1}", optionName, importedRotator.LastError));
                }
                #endregion
            }
            #endregion
            #region PUT
            // Same handling as CONNECT, for PUT.
            if (put != null)
            {
                containingRequests[CommandsEnum.Put] = true;
                XElement PUT_rotator = null;

                foreach (XElement option in put.Elements())
                {
                    if (option.Name == "rotator")
                        PUT_rotator = option;
                }

                String optionName = "HTTP Protocol - PUT - option:";

                #region PUT_rotator
                if (PUT_rotator != null)
                {
                    Rotator importedRotator = Rotator.Import(PUT_rotator);
                    if (importedRotator.IsCorrect)
                        ___Anon__HTTP__PUT__TextRotator = importedRotator;
                    else
                        AppSettings.AddNewError(String.Format("{0} rotator - rotator is not in correct state - {1}", optionName, importedRotator.LastError));
                }
                #endregion
            }
            #endregion
            #region TRACE
            // Same handling as CONNECT, for TRACE.
            if (trace != null)
            {
                containingRequests[CommandsEnum.Trace] = true;
                XElement TRACE_rotator = null;

                foreach (XElement option in trace.Elements())
                {
                    if (option.Name == "rotator")
                        TRACE_rotator = option;
                }

                String optionName = "HTTP Protocol - TRACE - option:";

                #region TRACE_rotator
                if (TRACE_rotator != null)
                {
                    Rotator importedRotator = Rotator.Import(TRACE_rotator);
                    if (importedRotator.IsCorrect)
                        ___Anon__HTTP__TRACE__TextRotator = importedRotator;
                    else
                        AppSettings.AddNewError(String.Format("{0} rotator - rotator is not in correct state - {1}", optionName, importedRotator.LastError));
                }
                #endregion
            }
            #endregion


            #endregion
            #region RESPONSE
            // Response options are gathered first and parsed afterwards, so their order in the XML
            // does not matter. A repeated option keeps its last element.
            XElement date = null;
            XElement expires = null;
            XElement setCookie = null;
            XElement rotatorLast = null;
            XElement data = null;

            // The rotator is matched by element name alone, while the other four need an "option"
            // element with a matching "name" attribute.
            foreach (XElement option in response.Elements())
            {
                String name = (String)option.Attribute("name");
                if (option.Name == "option" && name == "date")
                    date = option;
                else if (option.Name == "option" && name == "expires")
                    expires = option;
                else if (option.Name == "option" && name == "set-cookie")
                    setCookie = option;
                else if (option.Name == "rotator")
                    rotatorLast = option;
                else if (option.Name == "option" && name == "data")
                    data = option;
            } // 5 xelementu

            // Prefix for response error messages; unlike the GET prefix it names no method.
            String optionName_ = "HTTP Protocol - option:";

            #region HTTP__date
            // Date rules use the "date-action" attribute, not "string-action", and a failure keeps
            // the new AnonDateTransaction from Clear.
            if (date != null)
            {
                String dateS = (String)date.Attribute("date-action");
                if (dateS != null)
                {
                    AnonDateTransaction dateR = new AnonDateTransaction(dateS);
                    if (dateR.IsCorrect)
                        ___Anon__HTTP__Date = dateR;
                    else
                        AppSettings.AddNewError(String.Format("{0} \"{1}\" - bad or unknown transaction - {2}", optionName_, (String)date.Attribute("name"), dateR.LastError));
                }
                else
                    AppSettings.AddNewError(String.Format("{0} \"{1}\" - \"date-action\" tag expected", optionName_, (String)date.Attribute("name")));
            }
            #endregion

            #region HTTP__expires
            // Same as the Date option, for Expires.
            if (expires != null)
            {
                String expiresS = (String)expires.Attribute("date-action");
                if (expiresS != null)
                {
                    AnonDateTransaction expiresR = new AnonDateTransaction(expiresS);
                    if (expiresR.IsCorrect)
                        ___Anon__HTTP__Expires = expiresR;
                    else
                        AppSettings.AddNewError(String.Format("{0} \"{1}\" - bad or unknown transaction - {2}", optionName_, (String)expires.Attribute("name"), expiresR.LastError));
                }
                else
                    AppSettings.AddNewError(String.Format("{0} \"{1}\" - \"date-action\" tag expected", optionName_, (String)expires.Attribute("name")));
            }
            #endregion

            #region HTTP__setCookies
            // The response "set-cookie" option fills the field behind HTTP_Cookies, which is
            // separate from the GET cookie rule.
            if (setCookie != null)
            {
                String setCookieS = (String)setCookie.Attribute("string-action");
                if (setCookieS != null)
                {
                    AnonStringTransaction setCookieR = new AnonStringTransaction(setCookieS);
                    if (setCookieR.IsCorrect)
                        ___Anon__HTTP__Cookies = setCookieR;
                    else
                        AppSettings.AddNewError(String.Format("{0} \"{1}\" - bad or unknown transaction - {2}", optionName_, (String)setCookie.Attribute("name"), setCookieR.LastError));
                }
                else
                    AppSettings.AddNewError(String.Format("{0} \"{1}\" - \"string-action\" tag expected", optionName_, (String)setCookie.Attribute("name")));
            }
            #endregion

            #region HTTP__rotator
            // A bad response rotator logs an error and leaves the field null from Clear.
            if (rotatorLast != null)
            {
                Rotator importedRotator = Rotator.Import(rotatorLast);
                if (importedRotator.IsCorrect)
                    ___Anon__HTTP__TextRotator = importedRotator;
                else
                    AppSettings.AddNewError(String.Format("{0} rotator - rotator is not in correct state - {1}", optionName_, importedRotator.LastError));
            }
            #endregion

            #region Return response
            // Without a "data" option the body anonymization stays None and the replace byte stays
            // 0.
            if (data != null)
            {
                String reAnon = (String)data.Attribute("anon");
                String reReplace = (String)data.Attribute("replace");

                AnonContentType anonC;
                // The "anon" text is first parsed as an AnonContentType and then converted, so
                // only text that TryParse_AnonMappingValue accepts reaches the type checks;
                // anything else logs a bad AnonMapping value.
                if (GeneralExt.TryParse_AnonMappingValue(reAnon, out anonC))
                {
                    AnonymizationType anonT = GeneralExt.ConvertToAnonymizationType(anonC);
                    // A converted type other than Dynamic, Hash or Static is not stored, so the
                    // field keeps None from Clear without an error.
                    if (anonT == AnonymizationType.Dynamic || anonT == AnonymizationType.Hash)
                    {
                        // dynamic -> no replace ... because is dynamic
                        // hash -> no replace ... because hash function will rewrite all values
                        ___Anon__HTTP__IfHasDataWhatAnonymizationIsSupported = anonT;
                    }
                    else if (anonT == AnonymizationType.Static)
                    {
                        // Static needs a replace byte. Without the "replace" attribute an error is
                        // logged and the type stays None, so Export writes None and no replace
                        // value.
                        if (reReplace != null)
                        {
                            // static on single value
                            ___Anon__HTTP__IfHasDataWhatAnonymizationIsSupported = anonT;
                            byte reply;
                            bool parsed;
                            // A "0x" or "0X" prefix selects hex: "0x1f" parses "1f" as 31. Any
                            // other text is read as decimal, so "31" also gives 31, while "256"
                            // and a bare "0x" fail to parse.
                            if (reReplace.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                                parsed = byte.TryParse(reReplace.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out reply);
                            else
                                parsed = byte.TryParse(reReplace, out reply);
                            // Both parse branches leave reply at zero when the text does not
                            // parse, so a bad replace value is stored as 0 and reported.
                            if (!parsed) AppSettings.AddNewError("HTTP Protocol Replace Tag has bad value");
                            // Export writes the value back as "0x" plus uppercase hex, for example
                            // 255 becomes "0xFF", which the hex branch here reads back as 255.
                            ___Anon__HTTP__IfHasDataWhatAnonymizationIsSupported_ReplaceWith = reply;
                        }
                        else
                            AppSettings.AddNewError("HTTP Protocol Replace Tag is missing");
                    }
                }
                else
                    AppSettings.AddNewError("HTTP Protocol AnonMapping has bad value");
            }
            #endregion
            #endregion
        }
        #endregion

        /// <summary>
        /// Builds a protocol element named HTTP in the layout Import reads: a "requests" command
        /// with one element per flagged method, then a "response" command that always holds date,
        /// expires, set-cookie and data options, plus the rotator when one is set.
        /// </summary>
        public XElement Export()
        {
            XElement exp = new XElement("protocol");
            exp.SetAttributeValue("name", "HTTP");

            // An empty template exports only the bare protocol element. Import on that element
            // would find neither command, log an error and change nothing.
            if (template.IsEmpty)
                return exp; // bez casti commands

            // The requests command is always written, even when no method is flagged, so a
            // re-import still finds both sections.
            XElement commands = new XElement("command");
            commands.SetAttributeValue("name", "requests");

            #region Requests
            #region GET
            // The GET options are written from the current transactions whether or not they were
            // set by Import, so defaults are written out as well.
            if (containingRequests[CommandsEnum.Get])
            {
                XElement get = new XElement("GET");
                XElement target = new XElement("option");
                target.SetAttributeValue("name", "target");
                target.SetAttributeValue("string-action", ___Anon__HTTP__GET__Target.Command);
                get.Add(target);

                XElement host = new XElement("option");
                host.SetAttributeValue("name", "host");
                host.SetAttributeValue("string-action", ___Anon__HTTP__GET__Host.Command);
                // The mask is always written next to the host action, so an unchanged default
                // MaskURI is written too, in the form its ToString gives.
                host.SetAttributeValue("mask", ___Anon__HTTP__GET__Host_Mask.ToString());
                get.Add(host);

                XElement cookie = new XElement("option");
                cookie.SetAttributeValue("name", "cookie");
                cookie.SetAttributeValue("string-action", ___Anon__HTTP__GET__Cookies.Command);
                get.Add(cookie);

                // A null rotator is left out instead of being written empty; on re-import its
                // absence leaves the field null again.
                if (___Anon__HTTP__GET__TextRotator != null)
                    get.Add(___Anon__HTTP__GET__TextRotator.Export());

                commands.Add(get);
            }
            #endregion
            #region CONNECT
            // Each remaining method is written as an element whose only possible child is its
            // rotator, so a method that was flagged without a rotator comes out as an empty
            // element.
            if (containingRequests[CommandsEnum.Connect])
            {
                XElement connect = new XElement("CONNECT");
                if (___Anon__HTTP__CONNECT__TextRotator != null)
                    connect.Add(___Anon__HTTP__CONNECT__TextRotator.Export());

                commands.Add(connect);
            }
            #endregion
            #region DELETE
            if (containingRequests[CommandsEnum.Delete])
            {
                XElement delete = new XElement("DELETE");
                if (___Anon__HTTP__DELETE__TextRotator != null)
                    delete.Add(___Anon__HTTP__DELETE__TextRotator.Export());

                commands.Add(delete);
            }
            #endregion
            #region HEAD
            if (containingRequests[CommandsEnum.Head])
            {
                XElement head = new XElement("HEAD");
                if (___Anon__HTTP__HEAD__TextRotator != null)
                    head.Add(___Anon__HTTP__HEAD__TextRotator.Export());

                commands.Add(head);
            }
            #endregion
            #region OPTIONS
            if (containingRequests[CommandsEnum.Options])
            {
                XElement options = new XElement("OPTIONS");
                if (___Anon__HTTP__OPTIONS__TextRotator != null)
                    options.Add(___Anon__HTTP__OPTIONS__TextRotator.Export());

                commands.Add(options);
            }
            #endregion
            #region POST
            if (containingRequests[CommandsEnum.Post])
            {
                XElement post = new XElement("POST");
                if (___Anon__HTTP__POST__TextRotator != null)
                    post.Add(___Anon__HTTP__POST__TextRotator.Export());

                commands.Add(post);
            }
            #endregion
            #region PUT
            if (containingRequests[CommandsEnum.Put])
            {
                XElement put = new XElement("PUT");
                if (___Anon__HTTP__PUT__TextRotator != null)
                    put.Add(___Anon__HTTP__PUT__TextRotator.Export());

                commands.Add(put);
            }
            #endregion
            #region TRACE
            if (containingRequests[CommandsEnum.Trace])
            {
                XElement trace = new XElement("TRACE");
                if (___Anon__HTTP__TRACE__TextRotator != null)
                    trace.Add(___Anon__HTTP__TRACE__TextRotator.Export());

                commands.Add(trace);
            }
            #endregion
            #endregion

            // The requests command is added before the response command, though Import finds both
            // by their name attribute, not by order.
            exp.Add(commands);


            #region Response
            // All response options are written every time, each with the current transaction's
            // Command, including defaults.
            XElement response = new XElement("command");
            response.SetAttributeValue("name", "response");
            // 5x option
            XElement date = new XElement("option");
            date.SetAttributeValue("name", "date");
            date.SetAttributeValue("date-action", ___Anon__HTTP__Date.Command);
            response.Add(date);

            XElement expires = new XElement("option");
            expires.SetAttributeValue("name", "expires");
            expires.SetAttributeValue("date-action", ___Anon__HTTP__Expires.Command);
            response.Add(expires);

            XElement setCookie = new XElement("option");
            setCookie.SetAttributeValue("name", "set-cookie");
            setCookie.SetAttributeValue("string-action", ___Anon__HTTP__Cookies.Command);
            response.Add(setCookie);

            // rotator
            if (___Anon__HTTP__TextRotator != null)
                response.Add(___Anon__HTTP__TextRotator.Export());

            // data
            XElement data = new XElement("option");
            data.SetAttributeValue("name", "data");
            // ConvertToString gives the text for the current type, so a None setting is written
            // too.
            data.SetAttributeValue("anon", ___Anon__HTTP__IfHasDataWhatAnonymizationIsSupported.ConvertToString()); // static ... dynamic ... hash
            // pokud je static
            if (___Anon__HTTP__IfHasDataWhatAnonymizationIsSupported == AnonymizationType.Static)
                data.SetAttributeValue("replace", String.Format("0x{0:X}", ___Anon__HTTP__IfHasDataWhatAnonymizationIsSupported_ReplaceWith));

            // The replace attribute exists only for Static and is written as "0x" plus uppercase
            // hex without padding, for example 10 becomes "0xA", which the hex branch of Import
            // reads back as 10.
            response.Add(data);
            exp.Add(response);
            #endregion

            // The caller gets a new element tree on each call; changing it does not change this
            // object.
            return exp;
        }
    }
}
