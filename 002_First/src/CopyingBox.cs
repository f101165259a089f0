/*
 * Plays a looping strip animation in a 128 by 32 PictureBox that a host control receives through
 * Add. At construction the source bitmap is cut into side-by-side 128-pixel-wide frames.
 * StartAnimation then runs a worker thread that shows the next frame every four TIME units and
 * wraps from the last frame back to the first. The worker and the UI thread share the current
 * frame and the loop flag, and the image is set through Invoke when called off the UI thread.
 * EndAnimation also runs when the PictureBox is disposed: it hides the box, clears the flag and
 * stops the worker.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Threading;

namespace First
{
    [ToolboxBitmap("copying_off.png")]
    public class CopyingBox : Component
    {
        #region Constants
        /// <summary>
        /// Frame width in pixels. The strip's width divided by it gives the frame count, so a
        /// 640-pixel strip gives 5 frames, and leftover columns narrower than 128 are ignored.
        /// </summary>
        private const int MAX_X = 128;
        private const int MAX_Y = 32;
        #endregion
        #region Variables
        /// <summary>
        /// 1-based number of the frame the next Update shows; it runs from 1 to frames and then
        /// wraps back to 1.
        /// </summary>
        private int actual = 1;
        private int frames;
        private int time = BeginForm.TIME;
        private Bitmap source = Properties.Resources.copying;
        private IList<Bitmap> collection = new List<Bitmap>();
        /// <summary>
        /// Starts as a blank bitmap that is in no list; after the first Update it refers to the
        /// stored bitmap in collection itself.
        /// </summary>
        private Bitmap frame;
        private PictureBox box;
        private Thread backgroundThread;
        private bool loop;
        /// <summary>
        /// Runs EndAnimation once the PictureBox is disposed, so the worker stops setting images on
        /// it.
        /// </summary>
        private void box_Disposed(object sender, EventArgs e)
        {
            this.EndAnimation();
        }
        #endregion
        #region Methods
        public CopyingBox()
        {
            InitializeComponent();
            this.InitializeBox();
        }
        public CopyingBox(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
            InitializeBox();
        }
        public void Add(Control control)
        {
            control.Controls.Add(box);
        }
        private void InitializeBox()
        {
            frames = source.Width / MAX_X;
            this.frame = new Bitmap(MAX_X, MAX_Y);
            this.box = new PictureBox();
            this.box.Name = "box";
            this.box.ErrorImage=new Bitmap(Properties.Resources.copying, new Size(1, 1));
            this.box.Size = new Size(MAX_X, MAX_Y);
            this.box.Tag = this;
            this.box.Disposed += new EventHandler(box_Disposed);
            this.Prepare();
        }
        /// <summary>
        /// Clears only the blank starting frame; after the first tick the current frame is a stored
        /// frame from the collection, which must keep its picture.
        /// </summary>
        private void Clear()
        {
            lock (this)
            {
                if (!collection.Contains(frame))
                for (int i = 1; i <= MAX_Y; i++)
                    for (int j = 1; j <= MAX_X; j++)
                        frame.SetPixel(j - 1, i - 1, Color.Transparent);
            }
        }
        private void Image(int index)
        {
            // Converts the 1-based number to a list position, so index 1 selects collection[0].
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
                        // Left edge of this frame in the strip: frame 3 starts at (3 - 1) * 128 =
                        // 256 and copies columns 256 to 383.
                        int start = (frame_index - 1) * MAX_X;
                        Color c = this.source.GetPixel(start + x - 1, y - 1);
                        current.SetPixel(x - 1, y - 1, c);
                    }
                }
                this.collection.Add(current);
            }
        }
        private void Update()
        {
            try
            {
                lock (this)
                {
                    // The lambda reads frame when it runs; Invoke waits for it while the lock is
                    // held, so it sees the frame chosen just below.
                    Action invoke = new Action(() =>
                    {
                        try
                        {
                            this.box.Image = this.frame;
                        }
                        catch { }
                    });
                    this.Clear();
                    this.Image(this.actual);
                    this.actual++;
                    // With 5 frames, actual goes 1, 2, 3, 4, 5, reaches 6 and is reset to 1, so
                    // the strip repeats.
                    if (this.actual > this.frames)
                        this.actual = 1;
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
        private void MakeLoop()
        {
            try
            {
                while (loop)
                {
                    Update();
                    Thread.Sleep(time * 4);
                }
            }
            catch { }
        }
        #endregion
        #region Control
        public void StartAnimation()
        {
            // Each call creates and starts a new thread, and only the newest one is kept for
            // EndAnimation.
            this.loop = true;
            this.backgroundThread = new Thread(new ThreadStart(MakeLoop));
            this.backgroundThread.Start();
        }
        public void EndAnimation()
        {
            Action invoke = new Action(() =>
            {
                this.box.Visible = false;
            });
            if (this.box.InvokeRequired)
                this.box.Invoke(invoke);
            else
                invoke();
            try
            {
                this.loop = false;
                // The pause lets a loop with an interval under half a second see the cleared flag
                // and exit. If StartAnimation was never called, backgroundThread is null and the
                // exception is caught below.
                Thread.Sleep(500);
                this.backgroundThread.Abort();
            }
            catch { }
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
