/*
 * Parses one value-anonymization rule and applies it to integers. A rule is an optional + or -
 * followed by "none", a number (a static value), RANDOM(a,b), which draws a new value on each Run,
 * or RANDOM(a,X,b), which draws one value while parsing and reuses it. The sign makes Run add to
 * or subtract from the input, clamping to MaxValue or MinValue; with no sign, Run returns the
 * value itself. Parsing sets isCorrect or lastError. If parsing fails the type stays None, so Run
 * passes input through. Set MinValue and MaxValue before calling Run.
 */
using System;
using System.Linq;
using System.Drawing;

namespace PacMap.Anonymize.Transactions
{
    public class AnonValueTransaction : AnonTransaction
    {
        /// <summary>
        /// Holds the static number, or the random value drawn once while parsing a global RANDOM
        /// rule.
        /// </summary>
        private int operatingValue = 0;
        /// <summary>
        /// For RANDOM, X is the lower bound and Y the upper; for a static rule only X holds the
        /// number.
        /// </summary>
        private Point span = Point.Empty;
        private AnonymizationType type = AnonymizationType.None;
        private AnonValueType valueType = AnonValueType.None;
        /// <summary>
        /// Defaults to the range 0..65535. Run applies it only to Add and Sub results.
        /// </summary>
        private int minValue = 0;
        private int maxValue = 65535;
        private static readonly Random random = new Random();

        public AnonValueTransaction() 
        : base()
        { 
        
        }
        public AnonValueTransaction(string phrase)
            : base(phrase)
        { 
            // Only the exact text "none" takes this path; the type stays None, so Run returns its
            // input.
            if (phrase == "none")
            {
                isCorrect = true;
                isEmpty = true;
                return;
            }          

            // Treats the rule as global unless RANDOM with two values clears the flag below.
            isGlobal = true;
            bool assignmentIsValid = false;
            bool spanIsCorrect = false;
            
            int conversionResult = 0;
            string operableString;

            operableString = phrase;

            // An empty phrase leaves isCorrect unset and records an error.
            if (phrase != "")
            {
                string partOperator = phrase.Substring(0, 1);
                if ((partOperator == "+") || (partOperator == "-"))
                {
                    // A lone "+" or "-" leaves nothing, which later parses as a static 0.
                    if (phrase.Length > 1) operableString = operableString.Substring(1, operableString.Length - 1);
                    else operableString = "";
                }

                // Nine characters is the shortest "RANDOM(...)" form with one character inside the
                // parentheses.
                if (operableString.Length >= 9)
                {
                    string partRANDOM = operableString.Substring(0, 6);
                    if (partRANDOM == "RANDOM")
                    {
                        operableString = operableString.Substring(6, operableString.Length - 6);
                        string partLeft = operableString.Substring(0, 1);
                        string partRight = operableString.Substring(operableString.Length - 1, 1);
                        if ((partLeft == "(") && (partRight == ")"))
                        {
                            operableString = operableString.Substring(1, operableString.Length - 2); //without parenthesis, values only
                            // Empty entries are dropped, so "RANDOM(,5)" counts as one value and
                            // is rejected. Values that do not parse become 0; for example,
                            // "RANDOM(a,5)" spans 0..5.
                            string[] rightValues = operableString.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);        
                            if (rightValues.Count() == 1) lastError = "Random Anonmappings - two values expected";
                            else if (rightValues.Count() == 2)
                            {
                                
                                int leftSubParameter = 0;
                                int.TryParse(rightValues[0], out leftSubParameter);
                                int rightSubParameter = 0;
                                int.TryParse(rightValues[1], out rightSubParameter);
                                // Equal bounds are accepted and always give that value.
                                if (rightSubParameter >= leftSubParameter)
                                {
                                    span = new Point(leftSubParameter, rightSubParameter); //span is always set here
                                    spanIsCorrect = true;
                                    isGlobal = false;
                                    assignmentIsValid = true;
                                }
                                else lastError = "Random Anonmappings - right value must be greater or equal left value of span";
                            }
                            else if (rightValues.Count() == 3) //global value
                            {
                                // The middle marker matches x in either case.
                                if (rightValues[1].ToUpper() == "X")
                                {
                                    int leftSubParameter = 0;
                                    int.TryParse(rightValues[0], out leftSubParameter);
                                    int rightSubParameter = 0;
                                    int.TryParse(rightValues[2], out rightSubParameter);
                                    if (rightSubParameter >= leftSubParameter)
                                    {
                                        span = new Point(leftSubParameter, rightSubParameter); //span is always set here
                                        spanIsCorrect = true;
                                        isGlobal = true;
                                        assignmentIsValid = true;
                                        // Both bounds can be drawn, so for 10,X,20 the value falls
                                        // in 10..20, and for equal bounds it is that value.
                                        operatingValue = leftSubParameter + random.Next(rightSubParameter - leftSubParameter + 1);
                                    }
                                    else lastError = "Random Anonmappings - right value must be greater or equal left value of span";
                                }
                                else lastError = "Random Anonmappings - X expected as the middle value";
                            }
                            else lastError = "Random Anonmappings - too many parameters";
                        }
                    }
                }

                // A RANDOM error leaves the rule not correct; other text that cannot be parsed
                // ends up as a valid static 0.
                if (!spanIsCorrect && lastError == null) //span not assigned (previous if was not satisfied)
                {
                    // Text that does not parse as a number gives 0. For example, "RANDOM[1,2]" is
                    // stripped to "[1,2]" and becomes a static 0.
                    int.TryParse(operableString, out conversionResult);
                    span = new Point(conversionResult, 0);  //y part will be unused due to radnom-not-operation (static value used in script)
                    operatingValue = span.X;
                    spanIsCorrect = false;
                    isGlobal = true;
                    assignmentIsValid = true;
                }

                if (assignmentIsValid)
                {
                    // The "+none" and "-none" forms reach this point and keep the type None, so
                    // Run ignores their sign.
                    if (operableString == "none") type = AnonymizationType.None;
                    else if (!spanIsCorrect) type = AnonymizationType.Static;
                    else if (spanIsCorrect) type = AnonymizationType.Dynamic;
                    
                    AnonValueType realValueType = AnonValueType.None;
                    // The sign is taken from the phrase's first character; for example, "-5"
                    // becomes Sub with a static 5.
                    if (partOperator == "+") realValueType = AnonValueType.Add;
                    if (partOperator == "-") realValueType = AnonValueType.Sub;
                    valueType = realValueType;
                    
                    isCorrect = true;
                }
                else lastError = "Error Parsing Anonmappings string";

            }
            else lastError = "AnonMapping has empty format";
            
        }

        public int MinValue { get { return minValue; } set { minValue = value; } }
        
        public int MaxValue { get { return maxValue; } set { maxValue = value; } }
       

        /// <summary>
        /// Returns 0 only when the rule sets it. Add clamps only at the top and Sub only at the
        /// bottom. For example, "+RANDOM(1,3)" with input 65534 and the default maximum gives 65535
        /// whatever value is drawn.
        /// </summary>
        public int Run(int input)
        {
            int estimated = 0;
            if (type == AnonymizationType.None) estimated = input;
            else if (type == AnonymizationType.Static)
            {
                if (valueType == AnonValueType.None) estimated = operatingValue;
                else if (valueType == AnonValueType.Add)
                {
                    estimated = input + operatingValue;
                    if (estimated > maxValue) estimated = maxValue;
                }
                else if (valueType == AnonValueType.Sub)
                {
                    estimated = input - operatingValue;
                    if (estimated < minValue) estimated = minValue;
                }
            }
            else if (type == AnonymizationType.Dynamic)
            {
                int dynamicValue  = 0;
                // A global rule reuses the value drawn while parsing, so every call shifts by the
                // same amount.
                if (isGlobal) dynamicValue = operatingValue;
                else
                {
                    // One generator serves every call, so calls made close together differ; both
                    // bounds can be drawn.
                    dynamicValue = span.X + random.Next(span.Y - span.X + 1);
                }

                if (valueType == AnonValueType.None) estimated = dynamicValue;
                else if (valueType == AnonValueType.Add)
                {
                    estimated = input + dynamicValue;
                    if (estimated > maxValue) estimated = maxValue;
                }
                else if (valueType == AnonValueType.Sub)
                {
                    estimated = input - dynamicValue;
                    if (estimated < minValue) estimated = minValue;
                }

            }
            return estimated;
        }

        /// <summary>
        /// Shows the rule text held by the base class's Command.
        /// </summary>
        public override string ToString()
        {
            return String.Format("AVT({0})", Command);
        }
    }
}
