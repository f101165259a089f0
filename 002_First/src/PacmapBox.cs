/*
 * Shows a 32 by 32 frame animation that follows a percentage. Each value passed to Progress names
 * a frame by its 1-based number, and the box walks one frame at a time from the frame currently
 * shown to that one. The frames are cut at construction from side-by-side 32-pixel columns of a
 * source bitmap, and Add places the PictureBox into a host control. IsStandard picks the
 * direction: in standard mode only a higher value starts a walk, and otherwise only a lower one.
 * Each new walk ends the running worker thread and starts another, and the workers and callers
 * share actual, span, loop and the current frame.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;

namespace First
{
    public class PacmapBox : Component
    {
        #region Constants
        private const int MAX_X = 32;
        private const int MAX_Y = 32;
        #endregion
        #region Variables
        /// <summary>
        /// Number of the frame last drawn. The worker writes it in Update(int), and Progress reads
        /// it to choose where the next walk starts.
        /// </summary>
        private int actual = 1;
        private bool isStandard = true;
        /// <summary>
        /// Setting this also resets actual, so the next walk starts from frame 1 in standard mode
        /// or from frame 101 otherwise. Frame 101 needs at least 101 frames in collection.
        /// </summary>
        public bool IsStandard 
        {
            get
            {
                return isStandard; 
            }
            set
            {
                this.isStandard = value;
                if (!this.isStandard)
                    this.actual = 101;
                else
                    this.actual = 1;
            }
        }
        private int frames;
        /// <summary>
        /// X is the frame a walk starts on and Y the frame it stops on; MakeLoop reads X once and Y
        /// on every step.
        /// </summary>
        private Point span = new Point(0, 100);
        private int time = BeginForm.TIME;
        private Bitmap source = Properties.Resources.loading;
        private IList<Bitmap> collection = new List<Bitmap>();
        private Bitmap frame;
        private PictureBox box;
        private bool loop;
        private Thread backgroundThread;
        #endregion
        #region Methods
        public PacmapBox()
        {
            InitializeComponent();
            this.InitializeBox();
        }
        public PacmapBox(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
            InitializeBox();
        }
        private void InitializeBox()
        {
            try
            {
                this.frames = this.source.Width / MAX_X;
                this.frame = new Bitmap(MAX_X, MAX_Y);
                this.box = new PictureBox();
                this.box.Tag = this;
                this.box.Size = new Size(MAX_X, MAX_Y);
                this.box.ErrorImage = new Bitmap(Properties.Resources.copying, new Size(1, 1));
                this.Prepare();
            }
            catch { }
        }
        public void Add(Control control)
        {
            control.Controls.Add(this.box);
        }
        /// <summary>
        /// Clears only the blank starting frame, never a stored frame from the collection.
        /// </summary>
        private void Clear()
        {
            if (!collection.Contains(frame))
            for (int i = 1; i <= MAX_Y; i++)
                for (int j = 1; j <= MAX_X; j++)
                    frame.SetPixel(j - 1, i - 1, Color.Transparent);
        }
        private void Image(int index)
        {
            frame = collection[index - 1];
        }
        private void Prepare()
        {
            for (int frame_index = 1; frame_index <= this.frames; frame_index++)
            {
                Bitmap current = new Bitmap(MAX_X, MAX_Y);
                for (int y = 1; y <= MAX_Y; y++)
                {
                    for (int x = 1; x <= MAX_X; x++)
                    {
                        // Left edge of this frame in the strip: frame 4 starts at (4 - 1) * 32 =
                        // 96 and copies columns 96 to 127.
                        int start = (frame_index - 1) * MAX_X;
                        Color c = this.source.GetPixel(start + x - 1, y - 1);
                        current.SetPixel(x - 1, y - 1, c);
                    }
                }
                this.collection.Add(current);
            }
        }
        /// <summary>
        /// Draws one frame and records it in actual, so a Progress call made during a walk compares
        /// against the frame on screen.
        /// </summary>
        private void Update(int index)
        {
            try
            {
                lock (this)
                {
                    Action invoke = new Action(() =>
                    {
                        try
                        {
                            this.box.Image = this.frame;
                        }
                        catch { }
                    });
                    this.Clear();
                    this.Image(index);
                    this.actual = index;
                    if (this.box.InvokeRequired)
                        this.box.Invoke(invoke);
                    else
                        invoke();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Steps one frame every six TIME units toward span.Y and stops after drawing it, whatever
        /// IsStandard is set to meanwhile.
        /// </summary>
        private void MakeLoop()
        {
            try
            {
                // When X came from actual, the first step redraws the frame already shown.
                int index = this.span.X;
                while (loop)
                {
                    Update(index);
                    Thread.Sleep(time * 6);
                    // The check comes after the sleep, so the final frame stays for a full
                    // interval before the thread ends; when X equals Y, one frame is drawn.
                    if (index == this.span.Y)
                        this.loop = false;
                    // Trace for span (101, 98): draws 101, 100, 99 and 98, and the loop ends after
                    // 98.
                    if (index < this.span.Y)
                        index++;
                    else
                        index--;
                }
            }
            catch { }
        }
        /// <summary>
        /// Starts a new walk. It clears loop so the old worker leaves its loop, blocks the calling
        /// thread for half a second, aborts the old worker if there is one, and starts a fresh
        /// worker for the new span.
        /// </summary>
        private void Update(Point span)
        {
            try
            {
                this.loop = false;
                Thread.Sleep(500);
                if (this.backgroundThread != null)
                    this.backgroundThread.Abort();
            }
            catch
            {
            }
            try
            {
                // The span is stored before the thread starts, so the new worker reads the new
                // start and end.
                this.span = span;
                this.loop = true;
                this.backgroundThread = new Thread(MakeLoop);
                this.backgroundThread.Start();
            }
            catch { }
        }
        #endregion
        #region Progress
        /// <summary>
        /// In non-standard mode with actual 101, Progress(100) walks 101 to 100, and a repeated
        /// Progress(100) is ignored because 100 is not below 100. In standard mode with actual 1,
        /// Progress(30) walks 1 to 30.
        /// </summary>
        public void Progress(int percentage)
        {
            if (this.IsStandard)
            {
                if (percentage > this.actual)
                {
                    Point points = new Point(this.actual, percentage);
                    this.Update(points);
                }
            }
            else
            {
                if (percentage < this.actual)
                {
                    Point points = new Point(this.actual, percentage);
                    this.Update(points);
                }
            }
        }
        #endregion

        private IContainer components;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
