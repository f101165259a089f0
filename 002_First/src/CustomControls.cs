/*
 * MainButton wraps a PictureBox that shows an off image normally and an on image while the mouse
 * is over it. It re-raises the box's enter, leave and click as its own MouseOn, MouseOff and
 * MouseClick events. It is a Component, not a Control, so it draws nothing by itself. Add must be
 * called to place the inner box into a parent control, and its size, position and anchor
 * properties forward to that box. Subclasses choose their images by overriding InitializeButton.
 * They call the base first so the box exists, then SetButton with their ButtonType, then set
 * Activated to false to show the off image.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace First
{
    /* ***************************** */
    public class MainButton : System.ComponentModel.Component
    {
        /// <summary>
        /// Unspecified has no image pair in buttonLobby, so passing it to SetButton throws
        /// KeyNotFoundException.
        /// </summary>
        public enum ButtonType { Unspecified, Exit, Install, Homepage};

        /// <summary>
        /// For each entry the Key is the off image and the Value is the on image; SetButton reads
        /// them in that order.
        /// </summary>
        private readonly IDictionary<ButtonType,KeyValuePair<Image,Image>> buttonLobby= new Dictionary<ButtonType,KeyValuePair<Image,Image>>()
        {
            {ButtonType.Exit, new KeyValuePair<Image,Image>(Properties.Resources.exit_off, Properties.Resources.exit_on)},
            {ButtonType.Install, new KeyValuePair<Image,Image>(Properties.Resources.install_off,Properties.Resources.install_on)},
            {ButtonType.Homepage, new KeyValuePair<Image,Image>(Properties.Resources.home_off,Properties.Resources.home_on)}
        };

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Set by Add. The hover handlers switch this control's cursor, and leave the cursor alone
        /// while it is still null.
        /// </summary>
        private Control owner;
        /// <summary>
        /// These fields mirror the box's geometry. Width and Height start at 64 from
        /// InitializeButton, while Left and Top start at 0.
        /// </summary>
        private Int32 buttonWidth;
        private Int32 buttonHeight;
        private Int32 buttonLeft;
        private Int32 buttonTop;
        private AnchorStyles buttonAnchor;
        private PictureBox box;
        private Boolean activated;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        /* ----------------------- event handlers -------------------------- */
        public event EventHandler MouseOn;
        public event EventHandler MouseOff;
        public event EventHandler MouseClick;
        /* ----------------------------------------------------------------- */


        /* --------------------- properties ---------------------------------*/
        public int Width
        {
            // Each setter stores the value and copies it to box. The getter returns the last value
            // set through this property, even if box was changed directly.
            get
            {
                return buttonWidth;
            }
            set
            {
                buttonWidth = value;
                box.Width = buttonWidth;
            }
        }
        public int Height
        {
            get
            {
                return buttonHeight;
            }
            set
            {
                buttonHeight = value;
                box.Height = buttonHeight;
            }
        }
        public int Left
        {
            get
            {
                return buttonLeft;
            }
            set
            {
                buttonLeft = value;
                box.Left = buttonLeft;
            }
        }
        public int Top
        {
            get
            {
                return buttonTop;
            }
            set
            {
                buttonTop = value;
                box.Top = buttonTop;
            }
        }
        public AnchorStyles Anchor
        {
            get
            {
                return buttonAnchor;
            }
            set
            {
                buttonAnchor = value;
                box.Anchor = buttonAnchor;
            }
        }
        /// <summary>
        /// Chooses between the on and off images loaded by SetButton. Before SetButton runs, both
        /// are null and the box shows no image.
        /// </summary>
        public bool Activated
        {
            get
            {
                return activated;
            }
            set
            {
                activated = value;
                if (activated)
                {
                    box.Image = on;
                }
                else
                {
                    box.Image = off;
                }
            }
        }
        /* --------------------- public section ------------------------------ */
        public MainButton()
        {
            InitializeComponent();
            InitializeButton();
        }
        /* ------------------------------------------------------------------- */
        public MainButton(IContainer container)
        {
            // Adding to the container first lets the container dispose this button along with its
            // other components.
            container.Add(this);
            InitializeComponent();
            InitializeButton();
        }

        /* ------------------------------------------------------------------- */
        protected void SetButton(ButtonType type)
        {
            // The dictionary indexer throws for any type without an entry.
            KeyValuePair<Image, Image> images = buttonLobby[type];
            off = images.Key;
            on = images.Value;
        }
    
        /* ------------------------------------------------------------------- */
        protected virtual void InitializeButton()
        {
            // This is the default 64x64 size, applied to both the fields and the new box.
            buttonWidth = 64;
            buttonHeight = 64;

            box = new PictureBox();
            box.Name = "button";
            box.Width = buttonWidth;
            box.Height = buttonHeight;
            // register event handlers
            box.MouseEnter += new EventHandler(box_MouseEnter);
            box.MouseLeave += new EventHandler(box_MouseLeave);
            box.Click += new EventHandler(box_Click);

            // set tags
            box.Tag = this;
        }
        /* ------------------------------------------------------------------- */
        public void Add(Control control)
        {
            // The box becomes a child of the given control, and that control is recorded as owner
            // for the cursor changes. Calling Add again reparents the box, since a control has one
            // parent, and switches owner.
            control.Controls.Add(box);
            owner = control;
        }

        /* ------------------- members ------------------------------- */
        protected ButtonType buttonType;
        protected Image off;
        protected Image on;

        /* ------------------- member functions ---------------------- */
        private void box_MouseEnter(object sender, EventArgs e)
        {
            // The on image is set before MouseOn is raised, so listeners already see the button as
            // activated.
            Activated = true;
            if (owner != null)
            {
                owner.Cursor = Cursors.Hand;
            }
            OnMouseOn();
        }
        /* ------------------------------------------------------------- */
        private void box_MouseLeave(object sender, EventArgs e)
        {
            Activated = false;
            if (owner != null)
            {
                owner.Cursor = Cursors.Default;
            }
            OnMouseOff();
        }
        /* ------------------------------------------------------------- */
        private void box_Click(object sender, EventArgs e)
        {
            OnMouseClick();
        }

        /// <summary>
        /// The event field is null when nothing subscribed, hence the check. Each raise passes this
        /// button as sender.
        /// </summary>
        private void OnMouseOn()
        {
            if (MouseOn != null)
            {
                MouseOn(this, new EventArgs());
            }

        }
        private void OnMouseOff()
        {
            if (MouseOff != null)
            {
                MouseOff(this, new EventArgs());
            }

        }
        private void OnMouseClick()
        {
            if (MouseClick != null)
            {
                MouseClick(this, new EventArgs());
            }

        }


        /* --------------- virtual method ------------------------------ */
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
    /* ***************************** */
    [ToolboxBitmap("install_off.png")]
    public class InstallButton : MainButton
    {
        private System.ComponentModel.IContainer components = null;
        /* ----------------------------------- */
        public InstallButton() : base() { }
        /* ----------------------------------- */
        public InstallButton(IContainer container) : base(container) { }
        /* ----------------------------------- */
        protected override void InitializeButton()
        {
            // The base call must come first because SetButton and Activated both need the box it
            // creates. Setting Activated to false then shows the install off image.
            base.InitializeButton();
            SetButton(ButtonType.Install);
            Activated = false;
        }

        /* ----------------------------------- */
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /* ----------------------------------- */
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
    /* ***************************** */
    [ToolboxBitmap("exit_off.png")]
    public class ExitButton : MainButton
    {
        private System.ComponentModel.IContainer components = null;
        /* ----------------------------------- */
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /* ----------------------------------- */
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        /* ----------------------------------- */
        public ExitButton() : base() { }
        /* ----------------------------------- */
        public ExitButton(IContainer container) : base(container) { }
        /* ----------------------------------- */
        protected override void InitializeButton()
        {
            // Same order as InstallButton: create the box, load the exit images, then show the off
            // image.
            base.InitializeButton();
            SetButton(ButtonType.Exit);
            Activated = false;
        }
    }
    /* ***************************** */
}
