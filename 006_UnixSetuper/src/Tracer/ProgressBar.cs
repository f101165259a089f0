using System;

namespace UnixSetuper.Tracer
{
    /// <summary>
    /// Displays on the console a progress bar.
    /// </summary>
    public class ProgressBar
    {
        private int consoleMaxX = 0;
        private int consoleMaxY = 0;

        private bool actuallyWritingonSTDOUT = true;

        private ConsoleColor foreColor = ConsoleColor.DarkGray;
        private ConsoleColor backColor = ConsoleColor.Black;
        private ConsoleColor successColor = ConsoleColor.DarkGreen;
        private ConsoleColor failedColor = ConsoleColor.DarkRed;

        private string title = "";
        private bool activated = false;
        private int where = 0;

        private int left = 0;
        private int right = 0;

        /// <summary>
        /// Just accept the settings of this class object.
        /// </summary>
        /// <param name="consoleMaxX"></param>
        /// <param name="consoleMaxY"></param>
        public ProgressBar(int consoleMaxX, int consoleMaxY, bool activated)
        {
            this.consoleMaxX = consoleMaxX;
            this.consoleMaxY = consoleMaxY;
            this.actuallyWritingonSTDOUT = activated;

            this.InitializeObject();
        }

        /// <summary>
        /// Just accept the settings of this class object, and outputs the given title as the operation.
        /// </summary>
        /// <param name="title"></param>
        /// <param name="consoleMaxX"></param>
        /// <param name="consoleMaxY"></param>
        public ProgressBar(string title, int consoleMaxX, int consoleMaxY, bool activated)
        {
            this.title = title;
            this.consoleMaxX = consoleMaxX;
            this.consoleMaxY = consoleMaxY;
            this.actuallyWritingonSTDOUT = activated;

            this.InitializeObject();
            this.NewOperation(title);
        }

        /// <summary>
        /// Foreground color of text.
        /// </summary>
        public ConsoleColor ForegroundColor
        {
            get { return this.foreColor; }
            set { this.foreColor = value; }
        }

        /// <summary>
        /// Colour for the background of the rectangle, the progress bar.
        /// </summary>
        public ConsoleColor BackgroundColor
        {
            get { return this.backColor; }
            set { this.backColor = value; }
        }

        /// <summary>
        /// An empty function.
        /// </summary>
        public void InitializeObject()
        {
        }

        /// <summary>
        /// New operation is : Write the operation name and notify it as busy.
        /// </summary>
        private void NewOperation()
        {
            // The bar is drawn on the row the cursor is on when the operation starts; every later
            // redraw goes back to that row.
            this.where = Console.CursorTop;

            Console.BackgroundColor = this.backColor;
            Console.ForegroundColor = this.foreColor;

            Console.CursorLeft = 0;
            Console.CursorTop = this.where;

            // Clears the whole row with the current colors before writing the title.
            for(int i = 0; i < this.consoleMaxX; i++)
                Console.Write(" ");

            Console.CursorLeft = 0;
            Console.CursorTop = this.where;

            Console.Write("{0} [", title);
            this.left = Console.CursorLeft;
            // The bar runs from just after "title [" up to three columns before the edge, leaving
            // room for the closing "]".
            this.right = consoleMaxX - 3;

            Console.CursorLeft = this.right + 1;
            Console.Write("]");

            Console.CursorLeft = this.left;

            this.activated = true;
        }

        private void ShowProgressOperation(int percentage)
        {
            int range = this.right - this.left;

            double val = (double)percentage / 100.0;

            // The count is in half cells: an even count draws only '=' characters, and an odd
            // count adds a trailing '-'. With a range of 50 and 25 percent, the count is 25,
            // giving 13 '=' and one '-'.
            int count = (int)(2.0 * range * val);

            Console.CursorLeft = this.left;
            Console.CursorTop = this.where;

            // The '<=' always draws at least one '=' even at 0 percent.
            for(int i = 0; i <= count / 2; i++)
                Console.Write("=");

            if(count % 2 == 1)
                Console.Write("-");
        }

        /// <summary>
        /// Prepares the console to accept a new operation.
        /// </summary>
        /// <param name="title">Title of the operation.</param>
        public void NewOperation(string title)
        {
            if(actuallyWritingonSTDOUT)
            {
                this.title = title;
                this.NewOperation();
            }
        }

        /// <summary>
        /// Completes an operation.
        /// </summary>
        public void CompleteOperation()
        {
            if(actuallyWritingonSTDOUT)
            {
                this.CompleteOperation(true);
            }
        }

        /// <summary>
        /// Should be called once the operation is done, by the supervising object.
        /// 
        /// If isSucceeded == true, then :
        ///
        ///     "Ok" is printed at the end of the trace. And the color is yet green.
        ///     
        /// Else, if isSucceded == false, then :
        /// 
        ///     "Fail" is... and the color is a dark red, sort of "angry" color.
        /// </summary>
        /// <param name="isSucceeded"></param>
        public void CompleteOperation(bool isSucceeded)
        {
            if(actuallyWritingonSTDOUT)
            {
                // Starts one column left of the bar to also clear the opening '['.
                Console.CursorLeft = this.left - 1;
                Console.CursorTop = this.where;

                for(int i = this.left - 1; i < this.right + 2; i++)
                    Console.Write(" ");

                Console.ForegroundColor = this.foreColor;
                Console.BackgroundColor = this.backColor;

                // The "[    ]" box is placed at the end of the row over the cleared bar, and the
                // mark is written inside it at four columns.
                Console.CursorLeft = this.right - 4;
                Console.CursorTop = this.where;
                Console.WriteLine("[    ]");

                Console.CursorLeft = this.right - 3;
                Console.CursorTop = this.where;

                if(isSucceeded == true)
                {
                    Console.ForegroundColor = this.successColor;
                    Console.Write(" Ok ");
                }
                else
                {
                    Console.ForegroundColor = this.failedColor;
                    Console.Write("Fail");
                }

                Console.ForegroundColor = this.foreColor;

                Console.CursorLeft = this.left;
                Console.WriteLine();

                // Progress updates are ignored until the next NewOperation.
                this.activated = false;
            }
        }

        /// <summary>
        /// Is an EventHandler, see ".net framework", which is teorically bound to a "System.ComponentModel.BackgroundWorker" object.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ShowProgressOperation(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            if(actuallyWritingonSTDOUT)
            {
                // Updates that arrive with no open operation are dropped, so the bar is never
                // drawn on a finished row.
                if(this.activated)
                    this.ShowProgressOperation(e.ProgressPercentage);
            }
        }
    }
}
