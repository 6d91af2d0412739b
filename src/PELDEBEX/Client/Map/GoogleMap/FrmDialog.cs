/*
 * A fixed-size message window: Message reads and writes the label filling it, and the OK button
 * docked below is the accept button, returning DialogResult.OK.
 */
using System.Windows.Forms;

namespace PELDEBEX.Client.Map.GoogleMap
{
    /// <summary>
    /// The message window of the map control: Text is its title, and OK closes it.
    /// </summary>
    public class FrmDialog : Form
    {
        private Label lblMessage;
        private Button btnOk;

        public FrmDialog()
        {
            InitializeComponent();
        }

        public string Message
        {
            get => lblMessage.Text;
            set => lblMessage.Text = value;
        }

        private void InitializeComponent()
        {
            lblMessage = new Label();
            btnOk = new Button();
            SuspendLayout();
            // 
            // lblMessage
            // 
            lblMessage.Dock = DockStyle.Fill;
            lblMessage.Padding = new Padding(12);
            lblMessage.Name = "lblMessage";
            // 
            // btnOk
            // 
            btnOk.Dock = DockStyle.Bottom;
            btnOk.DialogResult = DialogResult.OK;
            btnOk.Name = "btnOk";
            btnOk.Text = Language.LanguageService.GetString("OK");
            // 
            // FrmDialog
            // 
            AcceptButton = btnOk;
            ClientSize = new System.Drawing.Size(320, 120);
            Controls.Add(lblMessage);
            Controls.Add(btnOk);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmDialog";
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
        }
    }
}
