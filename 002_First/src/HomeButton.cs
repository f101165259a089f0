using System.Drawing;

namespace First
{
    /// <summary>
    /// The ToolboxBitmap attribute affects only the designer toolbox icon, not the runtime image.
    /// </summary>
    [ToolboxBitmap("home_off.png")]   
    public class HomeButton : MainButton
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion

        #region Constructors
        public HomeButton()
        {}

        public HomeButton(System.ComponentModel.IContainer container)
            : base(container)
        {}
        #endregion

        #region Methods
        /// <summary>
        /// Base setup runs first, then this selects the Homepage image set and starts in the
        /// inactive state, so the off image is shown until the pointer hovers over it.
        /// </summary>
        protected override void InitializeButton()
        {
            base.InitializeButton();
            this.SetButton(ButtonType.Homepage);
            Activated = false;
        }
        #endregion
    }
}
