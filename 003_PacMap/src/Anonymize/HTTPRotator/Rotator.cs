/*
 * Rewrites header values in a list of text lines using an ordered set of rotation rules, and loads
 * and saves that rule set as XML. Rotate walks the rules in insertion order and passes one working
 * copy of the lines through them, so each rule sees the result of the rules before it. Import
 * builds a Rotator from "item" elements and records parse problems in LastError and IsCorrect.
 * Export writes the same element layout back out.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using PacMap.General;
using PacMap.Anonymize.Transactions;
using System.Xml.Linq;

namespace PacMap.Anonymize.HTTPRotator
{
    public class Rotator
    {
        /// <summary>
        /// Rules in the order they were added. Rotate applies them in this order, and Add and
        /// Import both append here.
        /// </summary>
        private IList<RotatorItem> collection;
        /// <summary>
        /// Holds only the most recent Import problem; null means none occurred.
        /// </summary>
        private String lastError = null;
        private Boolean isCorrect = true;

        public Rotator()
        {
            collection = new List<RotatorItem>();
        }

        public IEnumerable<RotatorItem> Items
        {
            get
            {
                return collection;
            }
        }

        /// <summary>
        /// Reports the last Import problem, or an empty string when there was none, so callers
        /// never receive null.
        /// </summary>
        public String LastError
        {
            get
            {
                String result = "";
                if (lastError != null) result = lastError;                
                return result;
            }
        }

        public Boolean IsCorrect
        {
            get
            {
                return isCorrect;
            }
        }

        public void Add(RotatorItem newItem)
        {
            collection.Add(newItem);
        }

        /// <summary>
        /// Returns a new list; the input array is copied first and left unmodified. A rule whose
        /// target header is absent, or reads back as an empty string, is skipped.
        /// </summary>
        public IList<String> Rotate(String[] inputCollection)
        {
            IList<String> processedData = inputCollection.ToList();

            foreach (RotatorItem item in Items)
            {
                // check if such thing is in the package.
                String currentContent = GeneralExt.ParseHeaderIntelligence(processedData.ToArray(), item.CollectionTarget);

                if (currentContent != "")
                {
                    // we found the target. Process attributes and replace content.
                    Boolean doTheReplacement = false;

                    // ReplaceAlways forces replacement. The two checks below can only turn
                    // replacement on, never off.
                    if (item.ReplaceAlways) doTheReplacement = true;

                    if (item.ReplaceOnlyIfFoundExactExpression)
                    {
                        if (currentContent == item.WhatToBeReplaced) doTheReplacement = true;
                    }
                    else
                    {
                        // Contains only decides whether to replace: the whole header value is
                        // rewritten later, not just the matched substring. For example, a current
                        // value of "abc" with WhatToBeReplaced "b" qualifies.
                        if (currentContent.Contains(item.WhatToBeReplaced)) doTheReplacement = true;
                    }

                    // Starts as WhatToBeReplaced. This is what gets written if the rule has a
                    // transaction of none of the three handled kinds.
                    String requestToTheTransaction = item.WhatToBeReplaced;

                    if (doTheReplacement)
                    {
                        // perform transaction if not null, set what have to be set otherwise.
                        if (!item.ContainsTransaction)
                        {
                            requestToTheTransaction = item.ReplacingContent;
                        }
                        else
                        {
                            AnonValueTransaction valueTransaction = item.Transaction as AnonValueTransaction;
                            AnonDateTransaction dateTransaction = item.Transaction as AnonDateTransaction; 
                            AnonStringTransaction stringTransaction = item.Transaction as AnonStringTransaction;

                            if (valueTransaction != null)
                            {
                                // A value that does not parse as an Int32, such as "12a", is
                                // written back unchanged.
                                requestToTheTransaction = currentContent;
                                Int32 currentNumber;
                                if (int.TryParse(requestToTheTransaction, out currentNumber))
                                {
                                    Int32 afterValueTransformation = valueTransaction.Run(currentNumber);
                                    requestToTheTransaction = afterValueTransformation.ToString();
                                }
                            }

                            if (dateTransaction != null)
                            {
                                requestToTheTransaction = dateTransaction.Run(currentContent);
                            }

                            if (stringTransaction != null)
                            {
                                requestToTheTransaction = stringTransaction.Run(currentContent);
                            }
                        }
                    }

                    if (doTheReplacement)
                    {
                        // Each rule works on the lines produced by the previous rule, which is why
                        // processedData is reassigned rather than the input being reused.
                        processedData = GeneralExt.SaveHeaderIntelligence(processedData.ToArray(), item.CollectionTarget, requestToTheTransaction, true);
                    }
                }
            }

            return processedData;
        }

        /// <summary>
        /// Entries whose name attribute is not "rotator-item" are ignored. A bad entry is skipped
        /// while valid ones are still added, so the result can be partly filled and still marked
        /// incorrect. Only the last error message survives.
        /// </summary>
        static public Rotator Import(XElement element)
        {
            Rotator result = new Rotator();
            Boolean hasError = false;

            IEnumerable<XElement> items = element.Elements("item");
            if (items != null)
            {
                foreach (XElement item in items)
                {
                    String name = (String)item.Attribute("name");
                    
                    switch (name)
                    {
                        case "rotator-item":
                            String chunk = (String)item.Attribute("rotate");
                            if (chunk != null)
                            {
                                RotatorItem tempItem;
                                if (RotatorItem.TryParse(chunk, out tempItem))
                                {
                                    result.collection.Add(tempItem);
                                }
                                else
                                {
                                    result.lastError = String.Format(@"bad or unknown rotation ""{0}""", chunk);
                                }
                            }
                            else
                            {
                                result.lastError = @"""rotate"" tag expected";
                            }
                            break;
                    }
                }
            }

            if (result.lastError != null) hasError = true;

            result.isCorrect = !hasError;
            return result;
        }

        /// <summary>
        /// Produces a "rotator" element with one "item" per rule. Each item is named "rotator-item"
        /// and carries the rule's ToString text in "rotate", the layout Import reads. An empty rule
        /// set yields an empty "rotator" element.
        /// </summary>
        public XElement Export()
        {
            XElement element = new XElement("rotator");

            if (collection.Count != 0)
            {
                XElement item;
                foreach (RotatorItem rotatorItem in collection)
                {
                    item = new XElement("item");
                    item.SetAttributeValue("name", "rotator-item");

                    item.SetAttributeValue("rotate", rotatorItem.ToString());

                    element.Add(item);
                }
            }

            return element;
        }
    }
}
