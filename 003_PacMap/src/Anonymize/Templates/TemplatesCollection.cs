using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using PacMap.General;

namespace PacMap.Anonymize.Templates
{
    /// <summary>
    /// Represents the collection of the anon templates.
    /// </summary>
    public class TemplatesCollection
    {
        #region Properties
        /// <summary>
        /// The default template is created once and only ever filled by Import, so callers may keep
        /// a reference to it.
        /// </summary>
        private Template general;
        private IDictionary<string, Template> collection;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes object structure.
        /// </summary>
        public TemplatesCollection()
        {
            general = new Template("default");
            collection = new Dictionary<string, Template>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the default template.
        /// </summary>
        public Template Default
        {
            get
            {
                return general;
            }
        }

        /// <summary>
        /// Returns all optional templates in a collection.
        /// </summary>
        public IList<Template> Items
        {
            get
            {
                // Returns a new list on each call, so changes to the list do not reach the
                // dictionary.
                return collection.Values.ToList();
            }
        }

        /// <summary>
        /// Returns an optional collection by its name.
        /// </summary>
        /// <param name="name">name of the template.</param>
        /// <returns>template object.</returns>
        public Template GetAdditionalTemplate(string name)
        {
            // An unknown name returns null rather than throwing.
            if (collection.ContainsKey(name))
                return collection[name];
            return null;
        }

        /// <summary>
        /// Imports templates collection from the XML node
        /// holding the template nodes.
        /// </summary>
        /// <param name="element">XML element containing the template nodes.</param>
        public void Import(XElement element)
        {
            // init collections container
            IEnumerable<XElement> accesscollections = element.Elements("template");

            // vlozime defaultni kolekci
            if (accesscollections != null)
            {
                // first templates
                XElement defcol = null;
                // Only the last element named "default" is kept; earlier ones with that name are
                // ignored.
                foreach (XElement item in accesscollections)
                {
                    // select default collection
                    string refers = (string)item.Attribute("name");
                    if (refers == "default") defcol = item;
                }
                // import if exists default value
                if (defcol != null)
                {
                    // The default template is imported into the instance created by the
                    // constructor, so it is never replaced and never added to the dictionary.
                    general.Import(defcol);

                    // vyfiltrujeme pouze ostatni templaty, abychom nemeli default 2x
                    accesscollections = accesscollections.Where((item) =>
                        {
                            return (string)item.Attribute("name") != "default";
                        });
                }

                // load optional templates
                foreach (XElement item in accesscollections)
                {
                    string refers = (string)item.Attribute("name");
                    // A duplicate name keeps the first template imported under it. A missing name
                    // attribute gives a null key, which makes ContainsKey throw.
                    if (!collection.ContainsKey(refers))
                    {
                        // create template
                        Template temp = new Template(refers);
                        temp.Import(item);
                        collection[refers] = temp;
                    }
                }

                // purge null templates
                collection = collection.Where((item) =>
                {
                    return
                        item.Value.LocalIP != "0.0.0.0" &&
                        item.Value.RemoteIP != "0.0.0.0";
                })
                .ToDictionary(
                    (item) => { return item.Key; },
                    (item) => { return item.Value; }
                );
            }
        }

        #endregion

        #region Exporting from Templates

        /// <summary>
        /// Exports a collection to the XML node.
        /// </summary>
        /// <returns>exported XML element.</returns>
        public XElement Export()
        {
            // create templates export
            var query = new XElement("templates");
            // vlozime defaultni
            query.Add(general.Export());

            if (collection.Count > 0)
            {
                // vlozime additional templates
                foreach (Template add in collection.Values)
                    query.Add(add.Export());
            }
            else
            {
                // pokud additional templates nejsou pritomny tak vlozime prazdny templates
                Template temp = new Template("$empty$");
                query.Add(temp.Export());
            }

            return query;
        }

        #endregion
    }
}
