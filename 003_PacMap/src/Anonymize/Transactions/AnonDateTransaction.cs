/*
 * Anonymizes date strings by replacing each with either a fixed date or a random date drawn from a
 * span, written in HTTP-date form. The constructor parses a rule phrase into a filter interval, a
 * replacement span and two modes, and marks the rule correct only when one of its patterns
 * matched. Run reads that state for every input. An input that does not parse as a date comes back
 * unchanged, and so does every input when the rule is empty or incorrect.
 */
namespace PacMap.Anonymize.Transactions {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class AnonDateTransaction : AnonTransaction {
        /// <summary>
        /// Stays Unspecified when no pattern in the phrase matched, and that keeps isCorrect false.
        /// </summary>
        private WhenReplacing when = WhenReplacing.Unspecified;
        private ReplacingContent content = ReplacingContent.Unspecified;
        /// <summary>
        /// Inclusive bounds for OnlyIfInInterval. X is the lower bound and Y the upper; neither is
        /// read in Always mode.
        /// </summary>
        private DateSpan filter = DateSpan.Empty;
        /// <summary>
        /// For SingleDate only X is used and Y is left as DateTime(0). For DateSpan, X and Y bound
        /// the random result.
        /// </summary>
        private DateSpan span = DateSpan.Empty;
        private static readonly Random random = new Random();

        public AnonDateTransaction() {
        }

        /// <summary>
        /// Parses the phrase in the order of the patterns above. A later match overwrites fields an
        /// earlier one set, so the last match decides the rule.
        /// </summary>
        public AnonDateTransaction(string phrase)
            : base(phrase) {
            /* Possible patterns:
             * (<date>)
             * (<date>;<date>)
             * (<date>;<date>):(<date>)
             * (<date>;<date>):(<date>;<date>)
             */
            if (phrase == "none") {
                // "none" gives a correct but empty rule, which Run treats as passing every input
                // through.
                this.isCorrect = true;
                this.isEmpty = true;
                return;
            }

            this.isEmpty = false;

            bool removeSeparator = false;
            // Splitting on both parentheses leaves "a;b", ":", "c" for "(a;b):(c)". Three items
            // with a lone ":" is how the two-group form is recognized.
            IList<string> items = phrase.Split(new char[] { '(', ')' }, StringSplitOptions.RemoveEmptyEntries);
            if (items.Any(item => item == ":") && items.Count == 3) {
                // Restores the parentheses so both branches below can run the same first/last
                // character checks.
                items = new List<string>() { "(" + items[0] + ")", "(" + items[2] + ")" };
                removeSeparator = true;
            }

            if (!removeSeparator) {
                DateTime singleDate;
                // The whole phrase, as written, is tried as one date.
                if (DateTime.TryParse(phrase, out singleDate)) {
                    this.when = WhenReplacing.Always;
                    this.content = ReplacingContent.SingleDate;
                    // A single date has no upper end, so Y is filled with DateTime(0) and never
                    // read.
                    this.span = new DateSpan(singleDate, new DateTime(0));
                }
                if (phrase.Length > 2) {
                    string fc = phrase.Substring(0, 1);
                    string lc = phrase.Substring(phrase.Length - 1, 1);
                    string inner = phrase.Substring(1, phrase.Length - 2);
                    string[] parts = inner.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    // Requires exactly two non-empty parts. "(a;;b)" still counts because empty
                    // entries are dropped, while "(a)" or "(a;b;c)" do not match here.
                    if (fc == "(" && lc == ")" && parts.Count() == 2) {
                        DateTime a, b;
                        bool firstPartOk = DateTime.TryParse(parts[0], out a);
                        bool secondPartOk = DateTime.TryParse(parts[1], out b);

                        if (firstPartOk) {
                            if (secondPartOk) {
                                // A reversed span such as (2021-05-01;2021-01-01) is rejected
                                // silently, and the fields stay as they were.
                                if (a.Ticks <= b.Ticks) {
                                    this.when = WhenReplacing.Always;
                                    this.content = ReplacingContent.DateSpan;
                                    this.span = new DateSpan(a, b);
                                }
                            }
                        }
                    }
                }
            } else {
                if (items[0].Length > 2) {
                    string fc = items[0].Substring(0, 1);
                    string lc = items[0].Substring(items[0].Length - 1, 1);
                    string inner = items[0].Substring(1, items[0].Length - 2);
                    string[] parts = inner.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    if (fc == "(" && lc == ")" && parts.Count() == 2) {
                        DateTime a, b, c;
                        bool firstPartOk = DateTime.TryParse(parts[0], out a);
                        bool secondPartOk = DateTime.TryParse(parts[1], out b);
                        // Strips the parentheses from the second group. For "(a;b):(c;d)" this
                        // text is "c;d", and that branch is handled by the block below.
                        bool thirdPartOk = DateTime.TryParse(items[1].Substring(1, items[1].Length - 2), out c);

                        if (firstPartOk) {
                            if (secondPartOk) {
                                if (thirdPartOk) {
                                    if (a.Ticks <= b.Ticks) {
                                        this.when = WhenReplacing.OnlyIfInInterval;
                                        this.content = ReplacingContent.SingleDate;
                                        this.filter = new DateSpan(a, b);
                                        this.span = new DateSpan(c, new DateTime(0));
                                    }
                                }
                            }
                        }
                    }
                }

                // Both groups need at least one character between their parentheses before the
                // substrings below are taken.
                if (items[0].Length > 2 && items[1].Length > 2) {
                    string fc = items[0].Substring(0, 1);
                    string lc = items[0].Substring(items[0].Length - 1, 1);
                    string inner = items[0].Substring(1, items[0].Length - 2);
                    string[] parts = inner.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                    string fc2 = items[1].Substring(0, 1);
                    string lc2 = items[1].Substring(items[1].Length - 1, 1);
                    string inner2 = items[1].Substring(1, items[1].Length - 2);
                    string[] parts2 = inner2.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                    if (parts.Count() == 2 && fc == "(" && lc == ")" && parts2.Count() == 2 && fc2 == "(" && lc2 == ")") {
                        DateTime a, b, c, d;
                        bool firstPartOk = DateTime.TryParse(parts[0], out a);
                        bool secondPartOk = DateTime.TryParse(parts[1], out b);
                        bool thirdPartOk = DateTime.TryParse(parts2[0], out c);
                        bool fourthPartOk = DateTime.TryParse(parts2[1], out d);

                        if (firstPartOk) {
                            if (secondPartOk) {
                                if (a.Ticks <= b.Ticks) {
                                    if (thirdPartOk) {
                                        if (fourthPartOk) {
                                            // Both the filter and the replacement span must be in
                                            // order, or nothing is set.
                                            if (c.Ticks <= d.Ticks) {
                                                this.when = WhenReplacing.OnlyIfInInterval;
                                                this.content = ReplacingContent.DateSpan;
                                                this.filter = new DateSpan(a, b);
                                                this.span = new DateSpan(c, d);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // when and content are always assigned together, so either one would show whether a
            // pattern matched.
            if(when != WhenReplacing.Unspecified && content != ReplacingContent.Unspecified) {
                this.isCorrect = true;
            }
        }

        /// <summary>
        /// Produces the fixed RFC 1123 shape, e.g. "Tue, 05 Jan 2021 13:04:05 GMT". The tables keep
        /// day and month names in English whatever the current culture is.
        /// </summary>
        private string FormatHttpDate(DateTime time) {
            IDictionary<DayOfWeek, string> daysOfWeek = new Dictionary<DayOfWeek, string>() {
                {DayOfWeek.Monday, "Mon"},
                {DayOfWeek.Tuesday, "Tue"},
                {DayOfWeek.Wednesday, "Wed"},
                {DayOfWeek.Thursday, "Thu"},
                {DayOfWeek.Friday, "Fri"},
                {DayOfWeek.Saturday, "Sat"},
                {DayOfWeek.Sunday, "Sun"}
            };
            IDictionary<int, string> months = new Dictionary<int, string> {
                {1, "Jan"},
                {2, "Feb"},
                {3, "Mar"},
                {4, "Apr"},
                {5, "May"},
                {6, "Jun"},
                {7, "Jul"},
                {8, "Aug"},
                {9, "Sep"},
                {10, "Oct"},
                {11, "Nov"},
                {12, "Dec"}
            };
            // A value whose Kind is Unspecified, which is typical from TryParse without an offset,
            // is treated as local time and shifted to UTC. The hour written can therefore differ
            // from the one parsed.
            DateTime utcTime = time.ToUniversalTime();
            string dw = daysOfWeek[utcTime.DayOfWeek];
            string m = months[utcTime.Month];
            string result = String.Format("{0}, {1:00} {2} {3:0000} {4:00}:{5:00}:{6:00} GMT",
                                          dw, utcTime.Day, m, utcTime.Year, utcTime.Hour, utcTime.Minute, utcTime.Second);
            return result;
        }

        /// <summary>
        /// Returns a replacement only when the rule is correct and non-empty, the input parses as a
        /// date and the mode selects it. In every other case the original string is returned
        /// unchanged.
        /// </summary>
        public string Run(string input) {
            if (this.isEmpty && this.isCorrect) {
                return input;
            } else if (!this.isCorrect) {
                return input;
            }

            // A date outside the filter interval keeps its value.
            string res = input;
            DateTime initial;
            if (!DateTime.TryParse(input, out initial)) {
                res = input;
            } else {
                bool replacing = false;
                switch (when) {
                    case WhenReplacing.Always:
                        replacing = true;
                        break;
                    case WhenReplacing.OnlyIfInInterval:
                        DateTime lb = this.filter.X;
                        // Both ends are inclusive, so a date equal to the filter's X or Y is
                        // replaced.
                        if (lb.Ticks <= initial.Ticks && initial.Ticks<=this.filter.Y.Ticks) {
                            replacing = true;
                        }
                        break;
                    default:
                        break;
                }

                if(replacing) {
                    switch(this.content) {
                        case ReplacingContent.SingleDate:
                            // Every replaced input gets the same fixed date, with any time part
                            // converted as in FormatHttpDate.
                            res = FormatHttpDate(span.X);
                            break;
                        case ReplacingContent.DateSpan:
                            // One generator serves every replaced value, so values drawn close
                            // together differ.
                            Random rnd = random;
                            DateTime max = span.Y;
                            // Counts whole 10-second steps (100,000,000 ticks of 100 ns) in the
                            // span, truncating any remainder. A one-hour span gives 36,000,000,000
                            // / 100,000,000 = 360 steps.
                            long mod = (max.Ticks - span.X.Ticks) / 100000000;
                            // Next(n) returns 0 to n-1, and 0 when n is 0. A span shorter than 10
                            // seconds therefore always yields X.
                            mod = rnd.Next((int)mod);
                            mod *= 100000000;
                            // With 360 steps the result lies between X and X plus 59 min 50 s, on
                            // a 10-second grid. Y itself is reached only when the span is empty.
                            long t = span.X.Ticks + mod;
                            DateTime r = new DateTime(t);
                            res = FormatHttpDate(r);
                            break;
                        default:
                            break;
                    }
                }
            }
            
            return res;
        }

        /// <summary>
        /// Renders the rule as ADT(...) around the Command value.
        /// </summary>
        public override string ToString() {
            return String.Format("ADT({0})", this.Command);
        }

        /// <summary>
        /// A pair of DateTimes whose meaning depends on the field that holds it: a filter interval,
        /// a replacement span, or a single date in X.
        /// </summary>
        private class DateSpan {
            public DateSpan(DateTime left, DateTime right) {
                this.X = left;
                this.Y = right;
            }
            public DateTime X { get; private set; }
            public DateTime Y { get; private set; }
            /// <summary>
            /// The zero-tick pair that filter and span start with until a pattern assigns them.
            /// </summary>
            public static DateSpan Empty = new DateSpan(new DateTime(0), new DateTime(0));
        }

        /// <summary>
        /// Unspecified is the starting value and means no pattern matched, so Run's switch makes no
        /// replacement for it.
        /// </summary>
        private enum WhenReplacing {
            Always,
            OnlyIfInInterval,
            Unspecified
        };

        private enum ReplacingContent {
            SingleDate,
            DateSpan,
            Unspecified
        };
    }
}
