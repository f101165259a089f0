using System;
using System.Linq;

using PacMap.General;

namespace PacMap.Anonymize.Transactions
{
    /// <summary>
    ///  AnonTransaction is an abstract class that represents mechanism of data 
    ///  verification and translation of input in to output data back
    /// </summary>
    public abstract class AnonTransaction
    {
        protected bool isCorrect;
        protected String command = "";
        protected bool isEmpty = true;
        protected bool isGlobal;

        protected string lastError;

        /// <summary>
        ///  Create empty instance of the transaction object
        /// </summary>
        public AnonTransaction()
            : base()
        {
            isCorrect = true;
            isEmpty = true;
        }
        
        /// <summary>
        ///  Create new instance of the transaction object with command
        /// </summary>
        /// <param name="phrase">Transaction String</param>
        public AnonTransaction(String phrase)
            : this()
        {
            command = phrase;
            isEmpty = false;
            isCorrect = false;
        }

        /// <summary>
        ///  Checks if the Transaction is Correct
        /// </summary>
        public bool IsCorrect
        {
            get { return isCorrect; }
        }
        public bool IsEmpty
        {
            get
            {
                return isEmpty;
            }
        }

        public string LastError
        {
            get
            {
                return lastError;
            }
        }

        /// <summary>
        ///  Return command for object (substring from loading xml phrase)
        /// </summary>
        public string Command
        {
            get
            {
                String retVal = command;

                // The incorrect check comes second, so an incorrect transaction shows "?" even
                // when it is empty.
                if (IsEmpty) 
                {
                    retVal = "none";
                }

                if (!IsCorrect)
                {
                    retVal = "?";
                }

                return retVal;
            }
        }

        /// <summary>
        ///  Method that process transformation of the input object to output object
        /// </summary>
        /// <param name="input"> input string or object </param>
        /// <returns> return string or object </returns>
        public virtual object Run(object input)
        {
            return null;
        }

        /// <summary>
        ///  Textual representation of Transaction
        /// </summary>
        /// <returns>Transaction string representation</returns>
        public override String ToString()
        {
            // The text shows the command as Command reports it, e.g. "AT(none)" for an empty
            // transaction.
            return String.Format("AT({0})",  Command);
        }
    }
}
