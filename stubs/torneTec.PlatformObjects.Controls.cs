// Stand-in for the host's offline configuration dialog (torneTec.PlatformObjects.Controls).
using System.Windows.Forms;

namespace torneTec.PlatformObjects.Controls
{
    /// <summary>Asks for the user ID and the channel index of an offline configuration.</summary>
    public class OfflineConfigurationSettingsDialog : Form
    {
        private readonly TextBox userId = new TextBox();
        private readonly NumericUpDown channelIndex = new NumericUpDown();

        public OfflineConfigurationSettingsDialog(string caption, string userIdLabelText, string channelIndexLabelText, string okButtonText, string cancelButtonText, string userIdentifier, int channelIndex)
        {
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new System.Drawing.Size(320, 110);
            userId.Text = userIdentifier;
            this.channelIndex.Minimum = 0;
            this.channelIndex.Maximum = int.MaxValue;
            this.channelIndex.Value = channelIndex < 0 ? 0 : channelIndex;
            Button ok = new Button { Text = okButtonText, DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = cancelButtonText, DialogResult = DialogResult.Cancel };
            TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };
            layout.Controls.Add(new Label { Text = userIdLabelText, AutoSize = true });
            layout.Controls.Add(userId);
            layout.Controls.Add(new Label { Text = channelIndexLabelText, AutoSize = true });
            layout.Controls.Add(this.channelIndex);
            layout.Controls.Add(ok);
            layout.Controls.Add(cancel);
            Controls.Add(layout);
            // The dialog gives no offline configuration back without a user ID.
            ok.Enabled = userId.Text.Trim().Length != 0;
            userId.TextChanged += (sender, e) => ok.Enabled = userId.Text.Trim().Length != 0;
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string UserID { get { return userId.Text; } }

        /// <summary>The number shown in the box: Mono takes typed text into Value only when it validates it.</summary>
        public int ChannelIndex
        {
            get
            {
                decimal shown;
                return decimal.TryParse(channelIndex.Text, out shown) && shown >= channelIndex.Minimum && shown <= channelIndex.Maximum ? (int)shown : (int)channelIndex.Value;
            }
        }
    }
}
