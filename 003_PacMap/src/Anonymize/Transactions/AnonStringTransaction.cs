/*
 * Builds a list of string actions from an anonymization phrase and applies them to input text. The
 * constructor splits the phrase on '+' and checks each piece against four patterns: a quoted
 * constant, REPLACE, GET and GENERATE. Each match captures its arguments in a delegate that is
 * added to commands. The phrase counts as correct only when the number of delegates equals the
 * number of pieces. Run puts the input in buffer and joins the delegates' results in phrase order:
 * REPLACE rewrites buffer in place, GET cuts a 1-based range out of it, and constants and GENERATE
 * ignore it. Random characters come from sets chosen by the abc123 names and are drawn from one
 * shared cryptographic generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace PacMap.Anonymize.Transactions
{
    /// <summary>
    /// Anonymize string (transaction type)
    /// </summary>
    public class AnonStringTransaction : AnonTransaction
    {
        /// <summary>
        /// Phrase components
        /// </summary>
        private IList<StringAction> commands = new List<StringAction>();

        /// <summary>
        /// General action delegate
        /// </summary>
        private delegate string StringAction();

        /// <summary>
        /// String to modify buffer
        /// </summary>
        private string buffer = "";

        /// <summary>
        /// Random source used to pick anonymization characters
        /// </summary>
        private static readonly RandomNumberGenerator randomSource = RandomNumberGenerator.Create();

        /// <summary>
        /// Define abc123 types
        /// </summary>
        [Flags]
        private enum AbsEnum 
        { 
            /// <summary>
            /// Each member is its own bit, so a character set is any OR of them. abc stands for the
            /// lowercase array, ABC for uppercase, _123 for digits, dotted for the punctuation
            /// array and spaced for the single space.
            /// </summary>
            abc = 1, 
            ABC = 2, 
            _123 = 4, 
            /// <summary>
            /// In AbsDir, dotted and spaced only ever appear alongside at least one of abc, ABC or
            /// _123. A trailing '!' on a set name adds dotted, and '!!' adds both dotted and
            /// spaced.
            /// </summary>
            dotted = 8,
            spaced = 16
        };

        /// <summary>
        /// Define dictionary for abc123 types
        /// </summary>
        private readonly IDictionary<string, AbsEnum> AbsDir = new Dictionary<string, AbsEnum>()
        {
            { "abc", AbsEnum.abc },
            { "abc!", AbsEnum.abc | AbsEnum.dotted },
            { "abc!!", AbsEnum.abc | AbsEnum.dotted | AbsEnum.spaced },
            { "Abc", AbsEnum.abc | AbsEnum.ABC },
            { "Abc!", AbsEnum.abc | AbsEnum.ABC | AbsEnum.dotted },
            { "Abc!!", AbsEnum.abc | AbsEnum.ABC | AbsEnum.dotted | AbsEnum.spaced },
            { "ABC", AbsEnum.ABC },
            { "ABC!", AbsEnum.ABC | AbsEnum.dotted },
            { "ABC!!", AbsEnum.ABC | AbsEnum.dotted | AbsEnum.spaced },
            { "123", AbsEnum._123 },
            { "123!", AbsEnum._123 | AbsEnum.dotted },
            { "123!!", AbsEnum._123 | AbsEnum.dotted | AbsEnum.spaced },
            { "abc123", AbsEnum.abc | AbsEnum._123 },
            { "abc123!", AbsEnum.abc | AbsEnum._123 | AbsEnum.dotted }, 
            { "abc123!!", AbsEnum.abc | AbsEnum._123 | AbsEnum.dotted | AbsEnum.spaced }, 
            { "ABC123", AbsEnum.ABC | AbsEnum._123 },
            { "ABC123!", AbsEnum.ABC | AbsEnum._123 | AbsEnum.dotted },
            { "ABC123!!", AbsEnum.ABC | AbsEnum._123 | AbsEnum.dotted | AbsEnum.spaced },
            { "Abc123", AbsEnum.abc | AbsEnum.ABC | AbsEnum._123 },
            { "Abc123!", AbsEnum.abc | AbsEnum.ABC | AbsEnum._123 | AbsEnum.dotted },
            { "Abc123!!", AbsEnum.abc | AbsEnum.ABC | AbsEnum._123 | AbsEnum.dotted | AbsEnum.spaced },
            { "", AbsEnum.abc | AbsEnum.ABC | AbsEnum._123 },
            { "default", AbsEnum.abc | AbsEnum._123 },
            { "full", AbsEnum.abc | AbsEnum.ABC | AbsEnum._123 | AbsEnum.dotted | AbsEnum.spaced }
        };

        /// <summary>
        /// Letters
        /// </summary>
        private char[] only_abc;

        /// <summary>
        /// Capital letters
        /// </summary>
        private char[] only_ABC;

        /// <summary>
        /// Numbers
        /// </summary>
        private char[] only_123;

        /// <summary>
        /// Dotted letters
        /// </summary>
        private char[] only_dotted = new char[] { '.', ':', '/', '+', '-', '*', '%', ',', ';', '-', '=' };
        
        /// <summary>
        /// Spaced letters
        /// </summary>
        private char[] only_spaced = new char[] { ' ' };

        /// <summary>
        /// Empty object
        /// </summary>
        public AnonStringTransaction()
        {
            // Only fills the character arrays. No phrase is parsed, so commands stays empty.
            Initialize();
        }

        /// <summary>
        /// Object with phrase data
        /// </summary>
        /// <param name="phrase">Anonymization string to build transaction</param>
        public AnonStringTransaction(string phrase)
            : base(phrase)
        {
            #region Fill in arrays

            // The arrays must be filled before any delegate runs, because Replace and Generate
            // read them through PrepareRandomCollection.
            Initialize();

            #endregion

            #region Recognize command string

            // The literal phrase none marks the transaction as both correct and empty. Run then
            // hands the input back unchanged, and no commands are built.
            if (phrase == "none")
            {
                isCorrect = true;
                isEmpty = true;
                return;
            }

            // onlyFirstCmd is true when the phrase has exactly one piece. In that case REPLACE
            // delegates return the rewritten buffer as the output. In a chained phrase they return
            // an empty string and only change buffer for later pieces, and the count forms
            // REPLACE(c):n, REPLACE():n and REPLACE(set):n are not registered at all.
            bool onlyFirstCmd = false;
            isEmpty = false;
            // Because the split is on '+' with empty entries dropped, a constant cannot contain
            // '+'. An empty phrase, or one made only of '+', gives zero pieces; it then passes the
            // final check with no commands, so Run returns an empty string.
            string[] commandsFromString = phrase.Split(new char[] { '+' }, StringSplitOptions.RemoveEmptyEntries);
            if (commandsFromString.Count() == 1)
            {
                onlyFirstCmd = true;
            }
                
            // Every piece is tested against each pattern below in turn. A piece that matches none
            // adds no delegate, and that difference shows up in the final count check.
            foreach (var singleCommandString in commandsFromString)
            {
                #region Simple constant 'text' or "text"

                // A constant needs at least one character between matching quotes, so '' or "" is
                // not recognized. For example, 'N/A' matches, and its delegate returns N/A
                // whatever the buffer holds.
                if (singleCommandString.Length > 2)
                {
                    string left_quote = singleCommandString.Substring(0, 1);
                    string right_quote = singleCommandString.Substring(singleCommandString.Length - 1, 1);
                    string replaceText = singleCommandString.Substring(1, singleCommandString.Length - 2);

                    if ((left_quote == "'" && right_quote == "'") ||
                        (left_quote == "\"" && right_quote == "\""))
                    {
                        StringAction actionDelegate =
                            delegate
                            {
                                // replaceText is captured when the phrase is parsed, so the
                                // delegate returns it without reading buffer.
                                return StringConst(replaceText);
                            };
                        commands.Add(actionDelegate);
                    }
                }

                #endregion

                #region Simple command REPLACE(0,0)

                // REPLACE() at nine characters is the shortest REPLACE form. The first seven
                // characters give the name, the eighth the opening bracket, and attr is everything
                // between that bracket and the final character.
                if (singleCommandString.Length >= 9)
                {
                    string command = singleCommandString.Substring(0, 7);
                    string left_bracket = singleCommandString.Substring(7, 1);
                    string right_bracket = singleCommandString.Substring(singleCommandString.Length - 1, 1);
                    string attr = singleCommandString.Substring(8, singleCommandString.Length - 9);
                    int s = 0;
                    bool useValue = false;
                    string valueString = "";
                    // A count suffix follows the closing bracket, as in REPLACE(*):5. Splitting on
                    // ':' gives REPLACE(*) and 5, so the name, brackets and attr are read again
                    // from the first part, and attr becomes *. Any other number of ':'-separated
                    // parts keeps the values read above.
                    string[] options = singleCommandString.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                    if (options.Count() == 2 && options[0].Length >= 9)
                    {
                        command = options[0].Substring(0, 7);
                        left_bracket = options[0].Substring(7, 1);
                        right_bracket = options[0].Substring(options[0].Length - 1, 1);
                        attr = singleCommandString.Substring(8, options[0].Length - 9);
                        // If the suffix does not parse as an integer, useValue stays false, but
                        // command, brackets and attr still come from the part before the ':'.
                        bool r = int.TryParse(options[1], out s);
                        if (r)
                        {
                            useValue = true;
                            valueString = options[1];
                        }
                    }

                    // Whatever happens in this block, the same piece is still tested by the GET
                    // and GENERATE blocks further down.
                    if (command == "REPLACE" &&
                        left_bracket == "(" &&
                        right_bracket == ")")
                    {
                        #region Command REPLACE

                        // Empty entries are dropped, so REPLACE(2,,5) yields the two groups 2 and
                        // 5. The number of groups decides which of the forms below can match.
                        string[] groups = attr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        if (groups.Count() == 3)
                        {
                            #region REPLACE(n,n,c) or REPLACE(n,n,ABC)

                            // The first two groups are positions: a number, or x for the start and
                            // x or y for the end. Only the strings are passed on, and Replace
                            // parses them again and turns any non-number into the matching
                            // default.
                            int a = 0;
                            int b = 0;
                            bool l = int.TryParse(groups[0], out a);
                            bool r = int.TryParse(groups[1], out b);

                            if (l || groups[0] == "x")
                            {
                                if (r || groups[1] == "x" || groups[1] == "y")
                                {
                                    // REPLACE(n,n,c) requires the third group to be a single
                                    // character. For example, on Ab-12xy, REPLACE(2,5,*) replaces
                                    // the letters and digits in positions 2 to 5 with '*' while
                                    // keeping '-', which gives A*-**xy.
                                    if (groups[2].Length == 1)
                                    {
                                        char character = groups[2][0];
                                        StringAction actionDelegate =
                                            delegate
                                            {
                                                // what is empty, so Replace targets letters of both
                                                // cases and digits in the range, and byFixed puts
                                                // the captured character in their place.
                                                Replace(groups[0], groups[1], "", true, character, false, "", false, 0);

                                                // With a single piece the rewritten buffer is the
                                                // whole result. Otherwise this piece adds nothing to
                                                // the output, and later pieces such as GET() see the
                                                // change.
                                                if (onlyFirstCmd)
                                                {
                                                    return buffer;
                                                }
                                                else
                                                {
                                                    return "";
                                                }
                                            };
                                        commands.Add(actionDelegate);
                                    }
                                }
                            }

                            #endregion
                        }

                        if (groups.Count() == 4)
                        {
                            #region REPLACE(n,n,ABC,c) or REPLACE(n,n,abc123,c)

                            int a = 0;
                            int b = 0;
                            bool l = int.TryParse(groups[0], out a);
                            bool r = int.TryParse(groups[1], out b);

                            if (l || groups[0] == "x")
                            {
                                if (r || groups[1] == "x" || groups[1] == "y")
                                {
                                    // REPLACE(n,n,ABC,c): the third group names which characters
                                    // to replace and the fourth gives the fixed character. For
                                    // example, REPLACE(1,x,123,#) on ab12 targets only the digits
                                    // and gives ab##.
                                    if (groups[3].Length == 1 && IsAbc123Command(groups[2]))
                                    {
                                        if (groups[3].Length == 1)
                                        {
                                            char character = groups[3][0];
                                            StringAction actionDelegate =
                                                delegate
                                                {
                                                    Replace(groups[0], groups[1], groups[2], true, character, false, "", false, 0);

                                                    if (onlyFirstCmd)
                                                    {
                                                        return buffer;
                                                    }
                                                    else
                                                    {
                                                        return "";
                                                    }
                                                };
                                            commands.Add(actionDelegate);
                                        }
                                    }
                                }
                            }

                            #endregion
                        }

                        // groups[1] is the one fixed character, as in "REPLACE(abc,*)". The
                        // characters of the set are replaced by that fixed character.
                        if (groups.Count() == 2 && IsAbc123Command(groups[0]) && groups[1].Length == 1)
                        {
                            #region REPLACE(ABC,c) or REPLACE(abc123,c)

                            char character = groups[1][0];
                            StringAction actionDelegate =
                                delegate
                                {
                                    // Passing x and y makes Replace cover the whole buffer. For
                                    // example, REPLACE(abc,*) on Ab1c replaces only the lowercase
                                    // letters and gives A*1*.
                                    Replace("x", "y", groups[0], true, character, false, "", false, 0);

                                    if (onlyFirstCmd)
                                    {
                                        return buffer;
                                    }
                                    else
                                    {
                                        return "";
                                    }
                                };
                            commands.Add(actionDelegate);

                            #endregion
                        }

                        // REPLACE(c) applies only when there is no usable count suffix. Every
                        // letter and digit in the buffer becomes the character, so REPLACE(#)
                        // turns ab-1 into ##-#.
                        if (groups.Count() == 1 && useValue == false && groups[0].Length == 1)
                        {
                            #region REPLACE(c)

                            char character = groups[0][0];
                            StringAction actionDelegate =
                                delegate
                                {
                                    Replace("x", "y", "", true, character, false, "", false, 0);

                                    if (onlyFirstCmd)
                                    {
                                        return buffer;
                                    }
                                    else
                                    {
                                        return "";
                                    }
                                };
                            commands.Add(actionDelegate);

                            #endregion
                        }

                        if (groups.Count() == 1)
                        {
                            // REPLACE(c):n is accepted only in a single-piece phrase. Replace then
                            // leaves buffer alone, and Generate returns the character repeated n
                            // times with a minimum of one. So REPLACE(*):3 gives *** for any
                            // input, and REPLACE(*):0 gives a single *.
                            if (useValue)
                            {
                                if (onlyFirstCmd)
                                {
                                    if (groups[0].Length == 1)
                                    {
                                        #region REPLACE(c:n)

                                        char character = groups[0][0];
                                        int value = 0;
                                        int.TryParse(valueString, out value);
                                        StringAction actionDelegate =
                                            delegate
                                            {
                                                return Replace("x", "y", "", true, character, false, "", true, value); // n x n
                                            };
                                        commands.Add(actionDelegate);

                                        #endregion
                                    }
                                }
                            }
                        }

                        // REPLACE() with no arguments replaces every letter and digit of the
                        // buffer with a random letter of either case or digit. All other
                        // characters stay in place, so the length is kept.
                        if (attr == "")
                        {
                            if (useValue == false)
                            {
                                #region REPLACE()

                                StringAction actionDelegate =
                                    delegate
                                    {
                                        Replace("x", "y", "", false, ' ', true, "", false, 0);

                                        if (onlyFirstCmd)
                                        {
                                            return buffer;
                                        }
                                        else
                                        {
                                            return "";
                                        }
                                    };
                                commands.Add(actionDelegate);

                                #endregion
                            }
                        }

                        if (attr == "")
                        {
                            if (useValue)
                            {
                                #region REPLACE(:n)

                                // REPLACE():n is single-piece only and ignores the input's length.
                                // The result is n random letters or digits, and with n of 0 or
                                // less Generate's random loop never runs, so the result is empty.
                                if (onlyFirstCmd)
                                {
                                    int value = 0;
                                    int.TryParse(valueString, out value);
                                    StringAction actionDelegate =
                                        delegate
                                        {
                                            return Replace("x", "y", "", false, ' ', true, "", true, value); // n x n !!
                                        };
                                    commands.Add(actionDelegate);
                                }

                                #endregion
                            }
                        }
                        
                        // REPLACE(set), such as REPLACE(123), replaces the letters and digits of
                        // the whole buffer with random characters from the named set. For example,
                        // aB-x becomes three digits around the kept '-'.
                        if (groups.Count() == 1 && useValue == false)
                        {
                            if (IsAbc123Command(groups[0]))
                            {
                                #region REPLACE(ABC) or REPLACE(abc123)

                                StringAction actionDelegate =
                                    delegate
                                    {
                                        Replace("x", "y", "", false, ' ', true, groups[0], false, 0); // n x n !

                                        if (onlyFirstCmd)
                                        {
                                            return buffer;
                                        }
                                        else
                                        {
                                            return "";
                                        }
                                    };
                                commands.Add(actionDelegate);

                                #endregion
                            }
                        }

                        if (groups.Count() == 1)
                        {
                            if (useValue)
                            {
                                if (onlyFirstCmd)
                                {
                                    // REPLACE(set):n is single-piece only and ignores buffer. It
                                    // returns n random characters drawn from the named set.
                                    if (IsAbc123Command(groups[0]))
                                    {
                                        #region REPLACE(abc123:n)

                                        int value = 0;
                                        int.TryParse(valueString, out value);
                                        StringAction actionDelegate =
                                            delegate
                                            {
                                                return Replace("x", "y", "", false, ' ', true, groups[0], true, value); // n x n !
                                            };
                                        commands.Add(actionDelegate);

                                        #endregion
                                    }
                                }
                            }
                        }

                        // In REPLACE(set,set), the first name picks which characters of the buffer
                        // are replaced and the second names the set their replacements come from.
                        // For example, REPLACE(123,abc) on id-42 keeps id- and puts two random
                        // lowercase letters where 42 was.
                        if (groups.Count() == 2 && IsAbc123Command(groups[0]) && IsAbc123Command(groups[1]))
                        {
                            #region REPLACE(abc123,abc123)

                            StringAction actionDelegate =
                                delegate
                                {
                                    Replace("x", "y", groups[0], false, ' ', true, groups[1], false, 0);// n x n
                                    
                                    if (onlyFirstCmd)
                                    {
                                        return buffer;
                                    }
                                    else
                                    {
                                        return "";
                                    }
                                };
                            commands.Add(actionDelegate);

                            #endregion
                        }

                        // REPLACE(n,n) puts random letters and digits in place of the letters and
                        // digits within the positions. Out-of-range bounds are clamped in Replace:
                        // on a six-character buffer, REPLACE(2,9) reaches the end because 9
                        // becomes 6.
                        if (groups.Count() == 2)
                        {
                            #region REPLACE(n,n)

                            int a = 0;
                            int b = 0;
                            bool l = int.TryParse(groups[0], out a);
                            bool r = int.TryParse(groups[1], out b);

                            if (l || groups[0] == "x")
                            {
                                if (r || groups[1] == "x" || groups[1] == "y")
                                {
                                    StringAction actionDelegate =
                                        delegate
                                        {
                                            Replace(groups[0], groups[1], "", false, ' ', true, "", false, 0);

                                            if (onlyFirstCmd)
                                            {
                                                return buffer;
                                            }
                                            else
                                            {
                                                return "";
                                            }
                                        };
                                    commands.Add(actionDelegate);
                                }
                            }

                            #endregion
                        }

                        // In REPLACE(n,n,set), the named set only supplies the replacements. The
                        // characters that get replaced are still the letters of both cases and
                        // digits within the range.
                        if (groups.Count() == 3)
                        {
                            #region REPLACE(n,n,abc123)

                            int a = 0;
                            int b = 0;
                            bool l = int.TryParse(groups[0], out a);
                            bool r = int.TryParse(groups[1], out b);

                            if (l || groups[0] == "x")
                            {
                                if (r || groups[1] == "x" || groups[1] == "y")
                                {
                                    if (IsAbc123Command(groups[2]))
                                    {
                                        StringAction actionDelegate =
                                            delegate
                                            {
                                                Replace(groups[0], groups[1], "", false, ' ', true, groups[2], false, 0);

                                                if (onlyFirstCmd)
                                                {
                                                    return buffer;
                                                }
                                                else
                                                {
                                                    return "";
                                                }
                                            };

                                        commands.Add(actionDelegate);
                                    }
                                }
                            }

                            #endregion
                        }

                        // In REPLACE(n,n,set,set), the third group picks the characters to replace
                        // within the range and the fourth names the set their random replacements
                        // come from. A single-character fourth group is handled by the
                        // REPLACE(n,n,ABC,c) form above instead.
                        if (groups.Count() == 4)
                        {
                            #region REPLACE(n,n,abc123,abc123)

                            int a = 0;
                            int b = 0;
                            bool l = int.TryParse(groups[0], out a);
                            bool r = int.TryParse(groups[1], out b);

                            if (l || groups[0] == "x")
                            {
                                if (r || groups[1] == "x" || groups[1] == "y")
                                {
                                    if (IsAbc123Command(groups[2]) && IsAbc123Command(groups[3]))
                                    {
                                        StringAction actionDelegate =
                                            delegate
                                            {
                                                Replace(groups[0], groups[1], groups[2], false, ' ', true, groups[3], false, 0); // n n !

                                                if (onlyFirstCmd)
                                                {
                                                    return buffer;
                                                }
                                                else
                                                {
                                                    return "";
                                                }
                                            };
                                        commands.Add(actionDelegate);
                                    }
                                }
                            }

                            #endregion
                        }

                        #endregion
                    }
                }

                #endregion

                #region Simple command Get(0,0)

                // GET has a three-letter name, so GET() at five characters is its shortest form.
                // GET takes no count suffix.
                if (singleCommandString.Length >= 5)
                {
                    string command = singleCommandString.Substring(0, 3);
                    string left_bracket = singleCommandString.Substring(3, 1);
                    string right_bracket = singleCommandString.Substring(singleCommandString.Length - 1, 1);
                    string attr = singleCommandString.Substring(4, singleCommandString.Length - 5);

                    if (command == "GET" &&
                        left_bracket == "(" &&
                        right_bracket == ")")
                    {
                        string[] groups = attr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                        // GET() returns the whole buffer as it stands when the delegate runs,
                        // including changes made by earlier REPLACE pieces of the same phrase.
                        if (attr == "")
                        {
                            StringAction actionDelegate =
                                delegate
                                {
                                    return Get("x", "y");
                                };
                            commands.Add(actionDelegate);
                        }

                        // GET(n,n) returns the 1-based inclusive range. For example, on ABCDEFG,
                        // GET(2,4) gives BCD and GET(5,x) gives EFG.
                        if (groups.Count() == 2)
                        {
                            int a = 0;
                            int b = 0;
                            bool l = int.TryParse(groups[0], out a);
                            bool r = int.TryParse(groups[1], out b);

                            if (l || groups[0] == "x")
                            {
                                if (r || groups[1] == "x" || groups[1] == "y")
                                {
                                    StringAction actionDelegate =
                                        delegate
                                        {
                                            return Get(groups[0], groups[1]);
                                        };
                                    commands.Add(actionDelegate);
                                }
                            }
                        }
                    }
                }

                #endregion

                #region Simple command GENERATE(0)

                // GENERATE has an eight-letter name, so GENERATE() at ten characters is the
                // shortest form. The suffix after ':' is read the same way as for REPLACE, as in
                // GENERATE(abc):5.
                if (singleCommandString.Length >= 10)
                {
                    string command = singleCommandString.Substring(0, 8);
                    string left_bracket = singleCommandString.Substring(8, 1);
                    string right_bracket = singleCommandString.Substring(singleCommandString.Length - 1, 1);
                    string attr = singleCommandString.Substring(9, singleCommandString.Length - 10);
                    int s = 0;
                    bool useValue = false;
                    string valueString = "";
                    string[] options = singleCommandString.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                    if (options.Count() == 2 && options[0].Length >= 10)
                    {
                        command = options[0].Substring(0, 8);
                        left_bracket = options[0].Substring(8, 1);
                        right_bracket = options[0].Substring(options[0].Length - 1, 1);
                        attr = singleCommandString.Substring(9, options[0].Length - 10);
                        bool r = int.TryParse(options[1], out s);
                        if (r)
                        {
                            useValue = true;
                            valueString = options[1];
                        }
                    }

                    // A piece shorter than ten characters, or one with any other name, adds
                    // nothing here.
                    if (command == "GENERATE" &&
                        left_bracket == "(" &&
                        right_bracket == ")")
                    {
                        string[] groups = attr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                        // GENERATE():n returns n random letters of either case or digits. Without
                        // a count suffix no GENERATE form matches, so the piece adds no delegate.
                        // Unlike the REPLACE count forms, these forms are also registered in
                        // chained phrases, since they read nothing from buffer.
                        if (attr == "")
                        {
                            if (useValue)
                            {
                                int value = 0;
                                int.TryParse(valueString, out value); // n
                                StringAction actionDelegate =
                                    delegate
                                    {
                                        return Generate(false, ' ', true, "", value);
                                    };
                                commands.Add(actionDelegate);
                            }
                        }

                        if (groups.Count() == 1)
                        {
                            if (useValue)
                            {
                                StringAction actionDelegate = null;
                                int value = 0;
                                int.TryParse(valueString, out value); // n
                                // A set name yields n random characters from that set; for
                                // example, GENERATE(123):4 gives four digits. Any other single
                                // character is repeated n times, so GENERATE(#):3 gives ###.
                                if (IsAbc123Command(groups[0]))
                                {
                                    #region GENERATE(ABC:n) or GENERATE(abc123:n)

                                    if (actionDelegate == null)
                                    {
                                        actionDelegate =
                                            delegate
                                            {
                                                return Generate(false, ' ', true, groups[0], value); // n
                                            };
                                    }
                                    commands.Add(actionDelegate);

                                    #endregion
                                }
                                else
                                {
                                    if (groups[0].Length == 1)
                                    {
                                        #region GENERATE(c:n)

                                        char character = groups[0][0];
                                        StringAction actionDelegate2 =
                                            delegate
                                            {
                                                return Generate(true, character, false, "", value);// n
                                            };
                                        commands.Add(actionDelegate2);

                                        #endregion
                                    }
                                }
                            }
                        }
                    }
                }

                #endregion
            }

            #endregion

            #region Final check

            // The phrase is marked correct only when the delegate count equals the piece count.
            // Otherwise Run returns its input unchanged. Delegates already built stay in the list
            // either way.
            if (commandsFromString.Count() == commands.Count)
            {
                isCorrect = true;
            }

            #endregion
        }

        /// <summary>
        /// Fills in all characters to use for abc123 functions
        /// </summary>
        private void Initialize()
        {
            #region Prepare 123 array

            // Character codes 48 to 57 are the digits '0' to '9'. The next two loops fill 'a' to
            // 'z' and 'A' to 'Z' in the same way.
            IList<char> digits = new List<char>();
            for (int i = 48; i <= 57; i++)
            {
                digits.Add((char)i);
            }

            only_123 = digits.ToArray();

            #endregion

            #region Prepare abc array

            IList<char> lowerLetters = new List<char>();
            for (int i = 97; i <= 122; i++)
            {
                lowerLetters.Add((char)i);
            }

            only_abc = lowerLetters.ToArray();

            #endregion

            #region Prepare ABC array

            IList<char> upperLetters = new List<char>();
            for (int i = 65; i <= 90; i++)
            {
                upperLetters.Add((char)i);
            }

            only_ABC = upperLetters.ToArray();

            #endregion
        }

        /// <summary>
        /// Prepares random characters set to use in anonymization
        /// </summary>
        /// <param name="bywhat">Choosen abc123 set</param>
        /// <returns>Set of allowed chars</returns>
        private IList<char> PrepareRandomCollection(AbsEnum bywhat)
        {
            #region Create random collection from which will be taken up characters

            // Each case appends whole arrays in the fixed order lowercase, uppercase, digits,
            // dotted, space. Every value ToAbc can return, including its fallback, has a case
            // here; any other combination matches no case and leaves the list empty.
            IList<char> rndObject = new List<char>();

            switch (bywhat)
            {
                case AbsEnum.abc:
                    rndObject = rndObject.Concat(only_abc).ToList();
                    break;
                case AbsEnum.abc | AbsEnum.dotted:
                    rndObject = rndObject.Concat(only_abc).ToList();
                    rndObject = rndObject.Concat(only_dotted).ToList();
                    break;
                case AbsEnum.abc | AbsEnum.dotted | AbsEnum.spaced:
                    rndObject = rndObject.Concat(only_abc).ToList();
                    rndObject = rndObject.Concat(only_dotted).ToList();
                    rndObject = rndObject.Concat(only_spaced).ToList();
                    break;
                case AbsEnum.ABC:
                    rndObject = rndObject.Concat(only_ABC).ToList();
                    break;
                case AbsEnum.ABC | AbsEnum.dotted:
                    rndObject = rndObject.Concat(only_ABC).ToList();
                    rndObject = rndObject.Concat(only_dotted).ToList();
                    break;
                case AbsEnum.ABC | AbsEnum.dotted | AbsEnum.spaced:
                    rndObject = rndObject.Concat(only_ABC).ToList();
                    rndObject = rndObject.Concat(only_dotted).ToList();
                    rndObject = rndObject.Concat(only_spaced).ToList();
                    break;
                case AbsEnum.abc | AbsEnum.ABC:
                    rndObject = rndObject.Concat(only_abc).ToList();
                    rndObject = rndObject.Concat(only_ABC).ToList();
                    break;
                case AbsEnum.abc | AbsEnum.ABC | AbsEnum.dotted:
                    rndObject = rndObject.Concat(only_abc).ToList();
                    rndObject = rndObject.Concat(only_ABC).ToList();
                    rndObject = rndObject.Concat(only_dotted).ToList();
                    break;
                case AbsEnum.abc | AbsEnum.ABC | AbsEnum.dotted | AbsEnum.spaced:
                    rndObject = rndObject.Concat(only_abc).ToList();
                    rndObject = rndObject.Concat(only_ABC).ToList();
                    rndObject = rndObject.Concat(only_dotted).ToList();
                    rndObject = rndObject.Concat(only_spaced).ToList();
                    break;
                case AbsEnum._123:
                    rndObject = rndObject.Concat(only_123).ToList();
                    break;
                case AbsEnum._123 | AbsEnum.dotted:
                    rndObject = rndObject.Concat(only_123).ToList();
                    rndObject = rndObject.Concat(only_dotted).ToList();
                    break;
                case AbsEnum._123 | AbsEnum.dotted | AbsEnum.spaced:
                    rndObject = rndObject.Concat(only_123).ToList();
                    rndObject = rndObject.Concat(only_dotted).ToList();
                    rndObject = rndObject.Concat(only_spaced).ToList();
                    break;
                case AbsEnum.abc | AbsEnum._123:
                    rndObject = rndObject.Concat(only_abc).ToList();
                    rndObject = rndObject.Concat(only_123).ToList();
                    break;
                case AbsEnum.abc | AbsEnum._123 | AbsEnum.dotted:
                    rndObject = rndObject.Concat(only_abc).ToList();
                    rndObject = rndObject.Concat(only_123).ToList();
                    rndObject = rndObject.Concat(only_dotted).ToList();
                    break;
                case AbsEnum.abc | AbsEnum._123 | AbsEnum.dotted | AbsEnum.spaced:
                    rndObject = rndObject.Concat(only_abc).ToList();
                    rndObject = rndObject.Concat(only_123).ToList();
                    rndObject = rndObject.Concat(only_dotted).ToList();
                    rndObject = rndObject.Concat(only_spaced).ToList();
                    break;
                case AbsEnum.ABC | AbsEnum._123:
                    rndObject = rndObject.Concat(only_ABC).ToList();
                    rndObject = rndObject.Concat(only_123).ToList();
                    break;
                case AbsEnum.ABC | AbsEnum._123 | AbsEnum.dotted :
                    rndObject = rndObject.Concat(only_ABC).ToList();
                    rndObject = rndObject.Concat(only_123).ToList();
                    rndObject = rndObject.Concat(only_dotted).ToList();
                    break;
                case AbsEnum.ABC | AbsEnum._123 | AbsEnum.dotted | AbsEnum.spaced:
                    rndObject = rndObject.Concat(only_ABC).ToList();
                    rndObject = rndObject.Concat(only_123).ToList();
                    rndObject = rndObject.Concat(only_dotted).ToList();
                    rndObject = rndObject.Concat(only_spaced).ToList();
                    break;
                case AbsEnum.abc | AbsEnum.ABC | AbsEnum._123:
                    rndObject = rndObject.Concat(only_abc).ToList();
                    rndObject = rndObject.Concat(only_ABC).ToList();
                    rndObject = rndObject.Concat(only_123).ToList();
                    break;
                case AbsEnum.abc | AbsEnum.ABC | AbsEnum._123 | AbsEnum.dotted:
                    rndObject = rndObject.Concat(only_abc).ToList();
                    rndObject = rndObject.Concat(only_ABC).ToList();
                    rndObject = rndObject.Concat(only_123).ToList();
                    rndObject = rndObject.Concat(only_dotted).ToList();
                    break;
                case AbsEnum.abc | AbsEnum.ABC | AbsEnum._123 | AbsEnum.dotted | AbsEnum.spaced:
                    rndObject = rndObject.Concat(only_abc).ToList();
                    rndObject = rndObject.Concat(only_ABC).ToList();
                    rndObject = rndObject.Concat(only_123).ToList();
                    rndObject = rndObject.Concat(only_dotted).ToList();
                    rndObject = rndObject.Concat(only_spaced).ToList();
                    break;
            }

            #endregion

            return rndObject;
        }

        /// <summary>
        /// Picks a random index in range from 0 to count - 1
        /// </summary>
        /// <param name="count">Number of elements to choose from</param>
        /// <returns>Random index</returns>
        private static int NextIndex(int count)
        {
            // A count of zero or less returns 0 without drawing any random bytes.
            if (count <= 0)
            {
                return 0;
            }

            // Four random bytes form an unsigned 32-bit number, which is reduced modulo count. For
            // example, with count 62 (letters of both cases plus digits), a draw of 100 gives
            // index 38.
            byte[] data = new byte[4];
            // randomSource is static and shared by every instance, so each draw takes a lock on
            // it.
            lock (randomSource)
            {
                randomSource.GetBytes(data);
            }

            return (int)(BitConverter.ToUInt32(data, 0) % (uint)count);
        }

        /// <summary>
        /// Check if phrase contain abc123 command
        /// </summary>
        /// <param name="phrase">String to check</param>
        /// <returns>If syntax is correct</returns>
        private bool IsAbc123Command(string phrase)
        {
            bool found = false;

            #region Check parameter option (used to replace char with another random char)

            // Letter names are compared after ToLower, so ABC, Abc123 and FULL all pass, while the
            // 123 forms are compared exactly as written. Passing here does not mean ToAbc knows
            // the name: ToAbc matches AbsDir keys case-sensitively, so aBc passes this check but
            // gets ToAbc's fallback set.
            found = phrase.ToLower() == "abc" ||
                phrase.ToLower() == "abc!" ||
                phrase.ToLower() == "abc!!" ||
                phrase == "123" ||
                phrase == "123!" ||
                phrase == "123!!" ||
                phrase.ToLower() == "abc123" ||
                phrase.ToLower() == "default" ||
                phrase == "" ||
                phrase.ToLower() == "abc123!" ||
                phrase.ToLower() == "abc123!!" ||
                phrase.ToLower() == "full";

            #endregion

            return found;
        }
        
        /// <summary>
        /// Returns abc 123 sort command in enum
        /// </summary>
        /// <param name="input">String to compare with abc123 sort command</param>
        /// <returns>Command sort</returns>
        private AbsEnum ToAbc(string input)
        {
            // Any name that is not an exact key of AbsDir falls back to lowercase letters, digits
            // and dotted punctuation.
            AbsEnum output = AbsEnum.abc | AbsEnum._123 | AbsEnum.dotted;
            if (AbsDir.ContainsKey(input))
            {
                output = AbsDir[input];
            }

            return output;
        }

        /// <summary>
        /// Returns abc123 sort command in enum
        /// </summary>
        /// <param name="input">Command sort</param>
        /// <returns>String contains abc123 sort command</returns>
        private string ToString(AbsEnum input)
        {
            string output = "";
            // First returns the first key whose value matches and throws when there is none.
            // Several keys share a value, such as the empty key and Abc123, so which name comes
            // back depends on the dictionary's enumeration order.
            output = AbsDir.Where(item => item.Value == input).First().Key;

            return output;
        }

        /// <summary>
        /// Replace parts of input string with new values
        /// </summary>
        /// <param name="left">Left bracket end value</param>
        /// <param name="right">Right bracket end value</param>
        /// <param name="what">What character are allowed</param>
        /// <param name="byFixed">Transform input to fixed characters</param>
        /// <param name="character">If need fixed value to anonymize</param>
        /// <param name="byRandom">Transform input to random abc123</param>
        /// <param name="by">If need random value to anonymize</param>
        /// <param name="isNewLength">New length of anonymize</param>
        /// <param name="newLength">If need new length of anonymize</param>
        /// <returns>String with full result</returns>
        private string Replace(string left, string right, string what, 
            bool byFixed, char character, 
            bool byRandom, string by,
            bool isNewLength, int newLength)
        {
            // Replace works on the 1-based inclusive range from left to right of buffer, where
            // non-numeric bounds mean the start and the end. It splits buffer into the part before
            // the range, the range itself and the part after, rewrites the range, then stores the
            // joined string back in buffer and returns it.
            int start = 0;
            int length = 0;

            #region Set correct left position range
            
            int l;
            // A left bound that is not a number, or lies outside 1 to buffer.Length, becomes 1.
            if (int.TryParse(left, out l))
            {
                if (l < 1 || l > buffer.Length)
                {
                    l = 1;
                }
            }
            else
            {
                l = 1;
            }

            #endregion

            #region Set correct right position range

            int r;
            // A right bound that is not a number, or lies outside 1 to buffer.Length, becomes
            // buffer.Length.
            if (int.TryParse(right, out r))
            {
                if (r < 1 || r > buffer.Length)
                {
                    r = buffer.Length;
                }
            }
            else
            {
                r = buffer.Length;
            }

            #endregion

            #region When left range is grater than right range, invert ranges

            // Whenever left is not below right, the whole buffer is used. This includes a
            // one-position range, so REPLACE(3,3,*) acts on every position rather than just the
            // third.
            if (l >= r)
            {
                l = 1;
                r = buffer.Length;
            }

            #endregion

            // For example, on a seven-character buffer with bounds 2 and 5, start is 1 and length
            // is 4. On an empty buffer the bounds end up as 1 and 0, so both start and length are
            // 0, and every Substring below takes zero characters.
            start = l - 1;
            length = r - l + 1;

            // With a new length the range is ignored and buffer is left unchanged, and the result
            // comes from Generate instead.
            if (isNewLength == false)
            {
                string subString = "";
                string mainSubString;
                string subString2 = "";

                #region Get left substring

                int LeftStart = 0;
                // The left part is simply the first start characters of buffer.
                int LeftStop = start - LeftStart;

                if (LeftStop < 0)
                {
                    LeftStop = 0;
                }

                subString = buffer.Substring(LeftStart, LeftStop);

                #endregion

                #region Get right substring

                int RightStart = start + length;
                int RightStop = buffer.Length - RightStart;

                // When the range runs to the end, RightStart equals buffer.Length and the right
                // part becomes empty. The second clamp covers an empty buffer, where buffer.Length
                // - 1 is -1.
                if (RightStart > buffer.Length - 1)
                {
                    RightStart = buffer.Length - 1;
                    RightStop = 0;
                }

                if (RightStart < 0)
                {
                    RightStart = 0;
                }

                subString2 = buffer.Substring(RightStart, RightStop);

                #endregion

                #region Get main substring

                mainSubString = buffer.Substring(start, length);

                #endregion

                #region Convert what to ENUM

                AbsEnum wh = ToAbc(what);
                // what selects which characters of the range are replaced. An empty what, or
                // default, means letters of both cases and digits here, although AbsDir maps
                // default to lowercase and digits only. So default means different sets for what
                // and by.
                if (what == "" || what == "default")
                {
                    wh = AbsEnum.abc | AbsEnum.ABC | AbsEnum._123;
                }
                IList<char> a = PrepareRandomCollection(wh);

                #endregion

                // Each 1-based position of the range records whether its character belongs to the
                // what set. Characters outside the set, such as '-' with the default set, are
                // copied through unchanged.
                IDictionary<int, bool> toAnonymize = new Dictionary<int, bool>();
                for (int i = 1; i <= mainSubString.Length; i++)
                {
                    if (a.Any(item => item == mainSubString[i - 1]))
                    {
                        toAnonymize[i] = true;
                    }
                    else
                    {
                        toAnonymize[i] = false;
                    }
                }

                #region Convert by to ENUM

                // by selects the set random replacements come from. An empty by maps through
                // AbsDir to letters of both cases and digits.
                AbsEnum byWhat = ToAbc(by);
                IList<char> b = PrepareRandomCollection(byWhat);

                #endregion

                #region Anonymize

                string output = "";
                foreach (KeyValuePair<int, bool> rnditem in toAnonymize)
                {
                    char ch = '\0';
                    // The fixed character wins whenever byFixed is set. Otherwise each replaced
                    // position draws its own random index, so equal input characters are replaced
                    // independently.
                    if (rnditem.Value && byFixed)
                    {
                        ch = character;
                    }
                    else if (rnditem.Value)
                    {
                        int i = NextIndex(b.Count);
                        ch = b[i];
                    }
                    else
                    {
                        ch = mainSubString[rnditem.Key - 1];
                    }

                    output = output + ch;
                }

                #endregion

                mainSubString = output;

                // Writing the result back to buffer is what lets later pieces of a chained phrase
                // see the change.
                buffer = subString + mainSubString + subString2;

                return buffer;
            }
            else
            {
                // Generate gets the same fixed or random choice as the caller. So REPLACE(*):3
                // yields ***, and REPLACE(abc):3 yields three random lowercase letters.
                string output = Generate(byFixed, character, byRandom, by, newLength);

                return output;
            }
        }
        
        /// <summary>
        /// Gets substring from input string
        /// </summary>
        /// <param name="left">Left bracket end value</param>
        /// <param name="right">Right bracket end value</param>
        /// <returns>String with full result</returns>
        private string Get(string left, string right)
        {
            // Get clamps its bounds the same way as Replace but leaves buffer unchanged. For
            // example, on ABCDEFGH, GET(3,5) gives CDE, while GET(5,3) and GET(4,4) both give the
            // whole string because left is not below right.
            int start = 0;
            int length = 0;

            #region Set correct left position range

            int l;
            if (int.TryParse(left, out l))
            {
                if (l < 1 || l > buffer.Length)
                {
                    l = 1;
                }
            }
            else
            {
                l = 1;
            }

            #endregion

            #region Set correct right position range

            int r;
            if (int.TryParse(right, out r))
            {
                if (r < 1 || r > buffer.Length)
                {
                    r = buffer.Length;
                }
            }
            else
            {
                r = buffer.Length;
            }

            #endregion

            #region When left range is grater than right range, invert ranges

            if (l >= r)
            {
                l = 1;
                r = buffer.Length;
            }

            #endregion

            start = l - 1;
            length = r - l + 1;

            // On an empty buffer, start and length are both 0, so the result is empty.
            string output = buffer.Substring(start, length);
            return output;
        }

        /// <summary>
        /// Generate fixed string with random or fixed parameters
        /// </summary>
        /// <param name="byFixed">Use fixed values (true) or random values (false)</param>
        /// <param name="character">Character to generate</param>
        /// <param name="byRandom">Use abc123 random lists to build fixed values</param>
        /// <param name="by">abc123 sort to use</param>
        /// <param name="newLength">New length of anonymize</param>
        /// <returns>String with generated values</returns>
        private string Generate(bool byFixed, char character, bool byRandom, string by, int newLength)
        {
            // Generate never reads buffer. Every call in this class sets exactly one of byFixed
            // and byRandom.
            string output = "";

            if (byFixed)
            {
                // Only the fixed branch enforces a minimum of one character. The random loop below
                // simply does not run for a length of 0 or less.
                if (newLength < 1)
                {
                    newLength = 1;
                }

                for (int i = 1; i <= newLength; i++)
                {
                    output = output + character;
                }
            }

            if (byRandom)
            {
                // ToAbc picks the set, and an empty by gives letters of both cases and digits.
                AbsEnum byWhat = ToAbc(by);
                IList<char> b = PrepareRandomCollection(byWhat);

                for (int j = 1; j <= newLength; j++)
                {
                    int i = NextIndex(b.Count);
                    char ch = b[i];

                    output = output + ch;
                }
            }

            return output;
        }

        /// <summary>
        /// Simple const string
        /// </summary>
        /// <param name="input">Constant text</param>
        /// <returns>The same text</returns>
        private string StringConst(string input)
        {
            return input;
        }

        /// <summary>
        /// Anonymize input using chosen phrase
        /// </summary>
        /// <param name="input">Phrase to anonymize</param>
        /// <returns>Output of anonymization</returns>
        public string Run(string input)
        {
            // Both a none phrase and a phrase that failed the final check return the input as it
            // is.
            if (isEmpty && isCorrect)
            {
                return input;
            }

            if (!isCorrect)
            {
                return input;
            }

            // buffer is reset to the input on every call, so nothing carries over from an earlier
            // Run, and all pieces of one call share it. For example, GET(1,3)+'-'+GET(5,x) on
            // ABCDEFG gives ABC-EFG, and REPLACE(2,4,*)+GET() on ab12cd gives a***cd.
            buffer = input;
            string response = "";

            foreach (StringAction action in commands)
            {
                // Actions run in phrase order and their results are appended. In a chained phrase,
                // REPLACE pieces append an empty string.
                response = response + action();
            }

            return response;
        }

        /// <summary>
        /// Formats object
        /// </summary>
        /// <returns>Formated string</returns>
        public override string ToString()
        {
            // Wraps the inherited Command value as AST(...).
            return string.Format("AST({0})", Command);
        }
    }
}
