using System;

using UnixSetuper.Tracer;

namespace UnixSetuper
{
    /// <summary>
    /// Holds the console size and the progress tracer used by the setup.
    /// </summary>
    public class OldProgram
    {
        private ProgressBar progress = null;
        private int consoleMaxX = 0;
        private int consoleMaxY = 0;

        /// <summary>
        /// Easy access to the size - width - of system console.
        /// See source.
        /// </summary>
        public int ConsoleMaxX
        {
            get { return this.consoleMaxX; }
        }

        /// <summary>
        /// Easy access to the size - height - of system console.
        /// See source.
        /// </summary>
        public int ConsoleMaxY
        {
            get { return this.consoleMaxY; }
        }

        /// <summary>
        /// A convinient way to access the tracer of the output of this
        /// object.
        /// </summary>
        public ProgressBar ProgressBar
        {
            get { return this.progress; }
        }

        /// <summary>
        /// As its name says.
        /// </summary>
        public OldProgram()
        {
            this.Initialize();
        }

        /// <summary>
        /// Initialize the object.
        /// </summary>
        private void Initialize()
        {
            try
            {
                // Reading the window size throws when no console is attached, such as with
                // redirected output; the catch then falls back to a fixed 80 by 25.
                this.consoleMaxX = Console.WindowWidth;
                this.consoleMaxY = Console.WindowHeight;
            }
            catch
            {
                this.consoleMaxX = 80;
                this.consoleMaxY = 25;
            }

            // The bar is always created active, so every section title and mark is drawn on the
            // console.
            this.progress = new ProgressBar(consoleMaxX, consoleMaxY, true);
        }
    }
}
