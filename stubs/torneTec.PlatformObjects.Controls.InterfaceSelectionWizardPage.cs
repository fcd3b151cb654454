// Stand-in for the host's generic interface selection page (torneTec.PlatformObjects.Controls.InterfaceSelectionWizardPage).
using System.Windows.Forms;
using torneTec.PlatformObjects.Controls.InterfaceSelectionControl.BaseImplementation;

namespace torneTec.PlatformObjects.Controls.InterfaceSelectionWizardPage
{
    /// <summary>Shows the vendors, interfaces and channels of a selection root; Apply takes the choice.</summary>
    public class InterfaceSelectionWizardPage : UserControl
    {
        private readonly CheckBox automaticAssignment = new CheckBox();
        private readonly TreeView tree = new TreeView();
        private InterfaceSelectionChannel chosenChannel;

        public InterfaceSelectionWizardPage(InterfaceSelectionRoot interfaceSelection)
        {
            InterfaceSelection = interfaceSelection;
            automaticAssignment.Text = "Automatic assignment";
            automaticAssignment.Dock = DockStyle.Top;
            automaticAssignment.CheckedChanged += (sender, e) => tree.Enabled = !automaticAssignment.Checked;
            tree.Dock = DockStyle.Fill;
            tree.HideSelection = false;
            tree.AfterSelect += (sender, e) => chosenChannel = e.Node.Tag as InterfaceSelectionChannel;
            Controls.Add(tree);
            Controls.Add(automaticAssignment);
            Size = new System.Drawing.Size(400, 300);
        }

        public InterfaceSelectionRoot InterfaceSelection { get; private set; }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            InterfaceSelection.Refresh();
            InterfaceSelectionChannel selected = InterfaceSelection.SelectedChannel;
            tree.Nodes.Clear();
            foreach (InterfaceSelectionVendor vendor in InterfaceSelection.Vendors)
            {
                TreeNode vendorNode = tree.Nodes.Add(vendor.Name);
                foreach (InterfaceSelectionInterface linInterface in vendor.Interfaces)
                {
                    TreeNode interfaceNode = vendorNode.Nodes.Add(linInterface.Name + " (" + linInterface.SerialNumber + ")");
                    foreach (InterfaceSelectionChannel channel in linInterface.Channels)
                    {
                        TreeNode channelNode = interfaceNode.Nodes.Add(channel.DisplayName);
                        channelNode.Tag = channel;
                        if (channel == selected)
                        {
                            tree.SelectedNode = channelNode;
                        }
                    }
                }
            }
            tree.ExpandAll();
            automaticAssignment.Checked = InterfaceSelection.AutomaticAssignment;
        }

        /// <summary>Switches automatic assignment on, or selects the chosen channel.</summary>
        public void Apply()
        {
            if (automaticAssignment.Checked)
            {
                InterfaceSelection.AutomaticAssignment = true;
                return;
            }
            if (chosenChannel != null)
            {
                chosenChannel.Select();
            }
        }
    }
}
