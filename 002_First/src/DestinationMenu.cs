/*
 * Provides a page for choosing the install folder. A read-only text box shows Path, and clicking
 * it opens a folder browser. The Confirm and Cancel labels raise Click_Ok and Click_Cancel for the
 * host form to act on. Colours come from BeginForm's shared constants and replace the designer's
 * black and white. The labels behave as buttons: on hover they turn bold and white with a hand
 * cursor, and they revert when the mouse leaves.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace First
{
    /* ************************************** */
    public partial class DestinationMenu : UserControl
    {
        /* -------------------event handlers of the custom instances-----------------------------*/
        public event EventHandler Click_Ok;
        public event EventHandler Click_Cancel;
        /* ---------------------------------------------------------------------------------------*/

        /* -------------------------- private instances ---------------------------- */
        private Color backcolor = BeginForm.BACKGROUND_COLOR;
        private Color forecolor = BeginForm.FOREGROUND_COLOR;
        /// <summary>
        /// The constructor replaces this empty value with the default folder right away.
        /// </summary>
        private string path = "";
        /* ------------------------------------------------------------------------- */

        /* ------------ private methods ------------------------* */
        private void OnClickOk()
        {
            if (Click_Ok != null)
            {
                // The event is null without subscribers, so it is checked before raising. The page
                // itself is the sender, which lets the host read its Path.
                Click_Ok(this, new EventArgs());
            }

        }

        /* ----------------------------------------------------- */
        private void OnClickCancel()
        {
            if (Click_Cancel != null)
            {
                Click_Cancel(this, new EventArgs());
            }
        }

        /* ------------ constructor ---------------------------- */
        public DestinationMenu()
        {
            // inits
            InitializeComponent();

            // set colors
            ForeColor = forecolor;
            // Overrides the white and black set in the designer with the theme colours.
            destinationLabel.ForeColor = forecolor;
            confirmButton.ForeColor = forecolor;
            cancelButton.ForeColor = forecolor;
            destinationText.ForeColor = forecolor;
            contentPanel.BackColor = backcolor;
            statusPanel.BackColor = backcolor;
            destinationText.BackColor = backcolor;

            // initialize value
            // Goes through the setter so the text box shows the default folder from the start.
            Path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\Pacmap";
        }

        /* ----------------------------------------------------- */
        public string Path
        {
            get
            {
                return path;
            }
            set
            {
                // Keeps the field and the read-only text box in step. This setter is the only
                // shown way the box's text changes.
                path = value;
                destinationText.Text = path;
            }
        }

        /* ----------- event functions ------------------------- */
        private void destinationText_Click(object sender, EventArgs e)
        {
            // The using block disposes the dialog. If the user cancels, SelectedPath keeps the
            // value preset from Path, so Path is simply reassigned to itself.
            using (FolderBrowserDialog fbd = new FolderBrowserDialog())
            {
                fbd.SelectedPath = Path;

                fbd.ShowDialog();
                Path = fbd.SelectedPath;
            }
        }

        /* ----------------------------------------------------- */
        private void confirmButton_Click(object sender, EventArgs e)
        {
            OnClickOk();
        }

        /* ----------------------------------------------------- */
        private void cancelButton_Click(object sender, EventArgs e)
        {
            OnClickCancel();
        }

        /* ----------------------------------------------------- */
        private void text_MouseEnter(object sender, EventArgs e)
        {
            // Both labels share this handler. Anything other than a Label is ignored.
            Label label = sender as Label;
            if (label != null)
            {
                Font f = label.Font;
                label.Font = new Font(f, FontStyle.Bold);
                // A label with no font of its own returns its parent's font, and that font must
                // not be disposed. For example, on the first hover the parent font is kept. Later,
                // the label's own bold font is disposed when the regular one replaces it.
                if (f != label.Font && f != label.Parent.Font) f.Dispose();
                label.ForeColor = Color.White;
                this.Cursor = Cursors.Hand;
            }
        }

        /* ----------------------------------------------------- */
        private void text_MouseLeave(object sender, EventArgs e)
        {
            Label label = sender as Label;
            if (label != null)
            {
                Font f = label.Font;
                label.Font = new Font(f, FontStyle.Regular);
                if (f != label.Font && f != label.Parent.Font) f.Dispose();
                // Restores the theme foreground rather than the white set on enter.
                label.ForeColor = forecolor;
                this.Cursor = Cursors.Default;
            }
        }
        /* ----------------------------------------------------- */
    }
    /* ************************************** */
}
