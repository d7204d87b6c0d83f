/*
 * A window with a 360 by 90 client area, filled by a read-only multiline text box; callers put the
 * message in the public TbMessage field.
 */
using System.Windows.Forms;
namespace TM_OPC.Configuration
{
    /// <summary>
    /// Small window that shows the licence message in TbMessage.
    /// </summary>
    public class DemoLicenseForm : Form
    {
        public TextBox TbMessage;

        public DemoLicenseForm()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.TbMessage = new TextBox();
            this.SuspendLayout();
            // 
            // TbMessage
            // 
            this.TbMessage.Dock = DockStyle.Fill;
            this.TbMessage.Multiline = true;
            this.TbMessage.Name = "TbMessage";
            this.TbMessage.ReadOnly = true;
            // 
            // DemoLicenseForm
            // 
            this.ClientSize = new System.Drawing.Size(360, 90);
            this.Controls.Add(this.TbMessage);
            this.Name = "DemoLicenseForm";
            this.Text = "TM OPC License";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
