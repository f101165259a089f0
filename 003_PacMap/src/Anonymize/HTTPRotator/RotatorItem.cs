using System;
using System.Collections.Generic;
using System.Linq;
using PacMap.Anonymize.Transactions;

namespace PacMap.Anonymize.HTTPRotator
{
    /// <summary>
    /// Represents the specific http rotator item, which is used for post parsing
    /// parameter replacing.
    /// </summary>
    public class RotatorItem
    {
        /// <summary>
        /// The parameterless constructor produces an item that is empty but correct, and ToString
        /// prints it as "none". Both Create overloads clear isEmpty.
        /// </summary>
        private bool isEmpty = false;
        private bool isCorrect = false;
        private bool replaceOnlyIfFoundExactExp = false;
        private bool replaceAlways = false;
        private bool isOverriden = false;

        private string collectionTarget = "";
        private string whatToReplace = "";
        private string replacingContent = "";
        private AnonTransaction overridingObject;

        #region Constructors

        /// <summary>
        /// Initalizes rotator item.
        /// </summary>
        public RotatorItem()
        {
           
            // nastavime o tomto ze je spravny
            isCorrect = true;
            isEmpty = true;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns the collection where belongs where to rotate index.
        /// </summary>
        public string CollectionTarget
        {
            get
            {
                return collectionTarget;
            }
        }

        /// <summary>
        /// Return what should be replaced.
        /// </summary>
        public string WhatToBeReplaced
        {
            get
            {
                return whatToReplace;
            }
        }

        /// <summary>
        /// Returs a content string for replacing.
        /// </summary>
        public string ReplacingContent
        {
            get
            {
                return replacingContent;
            }
        }

        /// <summary>
        /// Returns whether the rotator should replace 
        /// only a value found exactly as the expression.
        /// </summary>
        public bool ReplaceOnlyIfFoundExactExpression
        {
            get
            {
                return replaceOnlyIfFoundExactExp;
            }
        }

        /// <summary>
        /// Returns whether the rotator should always replace the value.
        /// </summary>
        public bool ReplaceAlways
        {
            get
            {
                return replaceAlways;
            }
        }
        
        /// <summary>
        /// Returns where the anon rotator item is found correctly or not.
        /// </summary>
        public bool IsCorrect
        {
            get
            {
                return isCorrect;
            }
        }

        /// <summary>
        /// Returs whether rotator item contains transaction object for replacing.
        /// </summary>
        public bool ContainsTransaction
        {
            get
            {
                return isOverriden;
            }
        }

        /// <summary>
        /// Returns a transaction object if is it supported.
        /// </summary>
        public AnonTransaction Transaction
        {
            get
            {
                return overridingObject;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Tries to parse phrase from rotator item in templates.
        /// </summary>
        /// <param name="phrase">string phrase.</param>
        /// <param name="result">parsed rotator item.</param>
        /// <returns>true if is string phrase parsed.</returns>
        public static bool TryParse(string phrase, out RotatorItem result)
        {
            // navratova hodnota parsovani
            bool succeeded = false;

            // Create never returns null, so result is always set, even when parsing fails.
            result = RotatorItem.Create(phrase);
            if (result.IsCorrect)
                succeeded = true;

            // vratime vysledek a parsovanou fazi
            return succeeded;
        }

        /// <summary>
        /// Converts rotator item to a string.
        /// </summary>
        /// <returns>basic representation of this object.</returns>
        public override string ToString()
        {
            if (!isEmpty)
            {
                // output base string
                string refers = "";
                string repl = this.whatToReplace;
                // Exact-match patterns are written back in single quotes, even when they were
                // parsed with double quotes.
                if (replaceOnlyIfFoundExactExp)
                    repl = "'" + repl + "'";

                // Format is "target:pattern#content", or "target:pattern#!transaction" when a
                // transaction replaces the content.
                if (!isOverriden)
                    refers = string.Format("{0}:{1}#{2}", collectionTarget, repl, replacingContent);
                else
                    refers = string.Format("{0}:{1}#!{2}", collectionTarget, repl, overridingObject.ToString());



                return refers;
            }
            else return "none";
        }

        /// <summary>
        /// Creates a new instance of RotatorItem structure.
        /// </summary>
        /// <param name="ct">Collection where index belongs to.</param>
        /// <param name="wtbr">What should be replaced.</param>
        /// <param name="rc">Content for replacing.</param>
        /// <param name="exactexpression">Whether replace only if whole expression</param>
        /// <returns>new RotatorItem.</returns>
        public static RotatorItem Create(string ct, string wtbr, string rc, bool exactexpression)
        {
            RotatorItem refers = new RotatorItem();
            refers.isEmpty = false;
            // The target and the replacement are required. An empty pattern is allowed and means
            // replace always.
            if (ct != "" && rc != "")
            {
                refers.isCorrect = true;
                if (wtbr == "") refers.replaceAlways = true;

                refers.collectionTarget = ct;
                refers.whatToReplace = wtbr;
                refers.replacingContent = rc;
                refers.replaceOnlyIfFoundExactExp = exactexpression;
            }
            else
                refers.isCorrect = false;
            return refers;
        }

        /// <summary>
        /// Creates an instance of RotatorItem structure.
        /// </summary>
        /// <param name="phrase">single string phrase from rotator item.</param>
        /// <returns>new rotator item.</returns>
        public static RotatorItem Create(string phrase)
        {
            RotatorItem refers = new RotatorItem();
            refers.isEmpty = false;
            // Empty pieces are removed, so an empty pattern such as "a::b" yields only two parts
            // and is rejected.
            string[] split = phrase.Split(new char[] { ':', '#' }, StringSplitOptions.RemoveEmptyEntries);
            // Extra separators belong to the replacement. For "c:p#x:y" the split gives c,p,x,y;
            // the phrase is cut after 1+1+2 characters to give "x:y", with its separators as written.
            if (split.Count() > 3)
            {
                // concat the rest as desired fourth member
                string fourth = phrase;
                int indexof = split[0].Length + split[1].Length;
                fourth = fourth.Substring(indexof + 2, fourth.Length - indexof- 2);
                split = new List<string>() { split[0], split[1], fourth }.ToArray();
            }

            // The first separator must be ':' and the second '#', so "c#p:x" is rejected even
            // though it splits into three parts.
            if (split.Count() == 3 &&
                phrase[split[0].Length] == ':' &&
                phrase[split[0].Length + split[1].Length + 1] == '#')
            {
                // specify replace items {AnonItem:what:replacewith}
                string targetcollection = split[0];
                string findpattern = split[1];
                string replace = split[2];
                bool exactexpression = false;

                // exactexpression simple detection
                if (findpattern.Length > 1 &&
                    (findpattern[0] == '"' && findpattern[findpattern.Length - 1] == '"' ||
                    findpattern[0] == '\'' && findpattern[findpattern.Length - 1] == '\''))
                {
                    exactexpression = true;
                    findpattern = findpattern.Substring(1, findpattern.Length - 2);
                    if (findpattern == "")
                        refers.replaceAlways = true;
                }



                // Create replaces the item built above, so replaceAlways set just before is lost.
                // It is recomputed inside Create from the now-empty pattern.
                refers = RotatorItem.Create(
                    targetcollection, 
                    findpattern, 
                    replace, 
                    exactexpression
                );
            }
            else
                refers.isCorrect = false;

            // test for overriden transactions
            if (refers.IsCorrect)
            {
                AnonTransaction transaction = null;
                // A replacement starting with '!' and naming a valid transaction takes the place
                // of the literal content. Otherwise the text is kept as it is.
                bool isOverridden = TestForOverridingTransaction(refers.replacingContent, out transaction);
                if (isOverridden)
                {
                    refers.isEmpty = false;
                    refers.isCorrect = true;

                    refers.replacingContent = "";
                    refers.isOverriden = true;
                    refers.overridingObject = transaction;
                }
            }

            return refers;
        }

        /// <summary>
        /// Tests whether the string is overriden by some transaction.
        /// </summary>
        /// <param name="bywhat">string.</param>
        /// <param name="transaction">found transaction.</param>
        /// <returns>true, if there is any transaction</returns>
        private static bool TestForOverridingTransaction(string bywhat, out AnonTransaction transaction)
        {
            // navratova hodnota parsovani
            bool succeeded = false;
            transaction = null;

            // minimalni delka stringu a prvni znak
            // !AVT(some)
            if (bywhat.Length > 1 && bywhat[0] == '!')
            {
                // Expected form is "!XXX(arg)" with a three-letter code. For "!AVT(ab)" the rest
                // is "AVT(ab)", the code is "AVT" and the argument is "ab".
                string bywhathalfresult = bywhat.Substring(1, bywhat.Length - 1);

                // 5 je minimalni delka s platnymi symboly a jmenem + (alespon 1 znak) + )
                // AVT(nekdo)
                if (bywhathalfresult.Length > 5 &&
                    bywhathalfresult.Substring(3, 1) == "(" &&
                    bywhathalfresult.Substring(bywhathalfresult.Length - 1, 1) == ")"
                    )
                {
                    IList<string> splitItems = new List<string>();
                    splitItems.Add(bywhathalfresult.Substring(0, 3));
                    splitItems.Add(bywhathalfresult.Substring(4, bywhathalfresult.Length - 5));
                    // jmeno + parametr

                    if (splitItems[0] == "AVT")
                    {
                        // pokud je zacatek shodny s AVT
                        succeeded = true;
                        transaction = new AnonValueTransaction(splitItems[1]);
                    }

                    

                    if (splitItems[0] == "ADT")
                    {
                        // pokud je zacatek shodny s ADT
                        succeeded = true;
                        transaction = new AnonDateTransaction(splitItems[1]);
                    }


                    if (splitItems[0] == "AST")
                    {
                        // pokud je zacatek shodny s AST
                        succeeded = true;
                        transaction = new AnonStringTransaction(splitItems[1]);
                    }
                }
            }

            // A transaction that reports itself as incorrect is discarded, so the replacement text
            // stays literal.
            if (succeeded && !transaction.IsCorrect)
            {
                succeeded = false;
                transaction = null;
            }

            return succeeded;
        }

        #endregion
    }
}
