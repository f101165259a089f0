using System;
using System.ComponentModel;
using System.Linq;

namespace PacMap.Tracer
{
    /// <summary>
    /// Shows the progress bar for the automatic worker thread.
    /// </summary>
    public class ProgressBar
    {
        /// <summary>
        /// Initalizes the progressbar object.
        /// </summary>
        public ProgressBar()
        {
            InitializeObject();
        }

        /// <summary>
        /// Initalizes the progressbar object by title
        /// and starts the operation.
        /// </summary>
        /// <param name="title"></param>
        public ProgressBar(string title)
        {
            this.title = title;
            InitializeObject();
            NewOperation();
        }

        #region Source Code - Properties and Global Variables
        /// <summary>
        /// Colors are applied to the global console state and remain set after the bar finishes.
        /// </summary>
        private ConsoleColor foreColor = ConsoleColor.DarkGray;
        /// <summary>
        /// Forecolor
        /// </summary>
        public ConsoleColor ForegroundColor
        {
            get { return foreColor; }
            set { foreColor = value; }
        }

        private ConsoleColor successColor = ConsoleColor.DarkGreen;
        private ConsoleColor failedColor = ConsoleColor.DarkRed;

        private ConsoleColor backColor;
        /// <summary>
        /// Backcolor
        /// </summary>
        public ConsoleColor BackgroundColor
        {
            get { return backColor; }
            set { backColor = value; }
        }

        private string title = "";
        private bool activated = false;
        private int where, left, right;
        #endregion
        #region Source Code - Methods

        /// <summary>
        /// Initialize the object.
        /// </summary>
        public void InitializeObject()
        {
        }

        /// <summary>
        /// The bar takes the whole current console line, which is cleared first. "title [" is
        /// written, then "]" near the right edge at ConsoleMaxX − 2, and the cursor waits at the
        /// fill start.
        /// </summary>
        private void NewOperation()
        {
            // purge console content
            where = Console.CursorTop;
            Console.BackgroundColor = backColor;
            Console.ForegroundColor = foreColor;
            Console.CursorLeft = 0;
            Console.CursorTop = where;
            for (int i = 0; i < Program.ConsoleMaxX - 1; i++)
            {
                Console.Write(" ");
            }
            Console.CursorLeft = 0;
            Console.CursorTop = where;
            Console.Write("{0} [", title);
            left = Console.CursorLeft;
            right = Program.ConsoleMaxX - 3;
            Console.CursorLeft = right + 1;

            Console.Write("]");
            Console.CursorLeft = left;

            activated = true;
        }


        /// <summary>
        /// Steps are counted in half characters. With a width of 40 at 55%, steps = 44, so 23 '='
        /// are drawn; an odd count adds a trailing '-'.
        /// </summary>
        private void ShowProgressOperation(int percentage)
        {
            // ovladaci bod
            int maximalStep = right - left;
            double fraction = (double)percentage / 100;
            int steps = (int)((double)maximalStep * 2 * fraction);

            Console.CursorLeft = left;
            Console.CursorTop = where;
            // The loop runs steps/2 + 1 times, so at least one '=' is drawn even at 0%.
            for (int i = 0; i <= steps / 2; i++)
                Console.Write("=");

            if (steps % 2 == 1)
                Console.Write("-");
        }


        /// <summary>
        /// Initializes the new operation with given title.
        /// </summary>
        /// <param name="title">title to display.</param>
        public void NewOperation(string title)
        {
            this.title = title;
            NewOperation();
        }

        /// <summary>
        /// Completes current operation with Ok status.
        /// </summary>
        public void CompleteOperation()
        {
            CompleteOperation(true);
        }

        /// <summary>
        /// Completes current operation.
        /// </summary>
        /// <param name="isSucceeded">determines whether the operation was Ok.</param>
        public void CompleteOperation(bool isSucceeded)
        {
            if (activated)
            {
                // purge console content
                Console.CursorLeft = left - 1;
                Console.CursorTop = where;
                for (int i = left - 1; i < right + 2; i++)
                {
                    Console.Write(" ");
                }

                Console.ForegroundColor = foreColor;
                Console.BackgroundColor = backColor;
                // The status box "[    ]" is placed so its text starts at right − 3 and fits four
                // characters: " Ok " or "Fail".
                Console.CursorLeft = right - 4;
                Console.Write("[    ]");
                Console.CursorLeft = right - 3;
                Console.CursorTop = where;

                if (isSucceeded)
                {
                    Console.ForegroundColor = successColor;
                    Console.Write(" Ok ");
                }
                else
                {
                    Console.ForegroundColor = failedColor;
                    Console.Write("Fail");
                }

                Console.CursorLeft = right + 2;

                Console.WriteLine();
                Console.ForegroundColor = foreColor;
            }

            // Progress events arriving after completion are ignored until NewOperation runs again.
            activated = false;
        }
        #endregion


        /// <summary>
        /// Shows the progress bar control by event invocation from thread.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ShowProgressOperation(object sender, ProgressChangedEventArgs e)
        {
            if (activated)
            {
                ShowProgressOperation(e.ProgressPercentage);
            }
        }
    }
}
