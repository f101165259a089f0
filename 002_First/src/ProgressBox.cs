/*
 * Draws a bar in a 480 by 31 panel that Add places into a host control. The bar is filled from the
 * left in the foreground color, in proportion to a stored percentage out of 100. Update stores the
 * value and repaints on the UI thread, and the Paint handler turns the value into a width.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace First
{
    public class ProgressBox : Component
    {
        private const int MAX_X = 480;
        private const int MAX_Y = 31;
        private IContainer components;
        private Panel panel;
        private int percentage = 0;
        private Color backcolor = BeginForm.BACKGROUND_COLOR;
        private Color forecolor = BeginForm.FOREGROUND_COLOR;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.components = new Container();
        }
        public ProgressBox()
        {
            InitializeComponent();
            InitializePanel();
        }
        public ProgressBox(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
            InitializePanel();
        }
        private void InitializePanel()
        {
            this.panel = new Panel();
            this.panel.Name = "progressPanel";
            this.panel.Size = new Size(MAX_X, MAX_Y);
            this.panel.BackColor = backcolor;
            this.panel.Paint += new PaintEventHandler(panel_Paint);
        }
        public void Add(Control control)
        {
            control.Controls.Add(this.panel);
        }
        private void panel_Paint(object sender, PaintEventArgs e)
        {
            // Example: percentage 45 gives 0.45, so the filled rectangle is (int)(480 * 0.45) =
            // 216 pixels wide. Values over 100 give a rectangle wider than the panel, which is
            // clipped to a full bar.
            double percent = ((double)this.percentage) / 100;
            using (Brush brush = new SolidBrush(forecolor))
            {
                Rectangle rect = new Rectangle(0, 0, (int)(MAX_X * percent), MAX_Y);
                e.Graphics.FillRectangle(brush, rect);
            }
        }
        /// <summary>
        /// Invalidate followed by Update makes the panel repaint at once rather than at the next
        /// paint message. The value is stored on the caller's thread before the repaint is
        /// marshalled to the UI thread.
        /// </summary>
        public void Update(int percentage)
        {
            this.percentage = percentage;
            var invoke = new Action(() => {
                this.panel.Invalidate();
                this.panel.Update();
            });
            if (this.panel.InvokeRequired)
                this.panel.Invoke(invoke);
            else
                invoke();
        }
    }
}
