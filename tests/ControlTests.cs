/*
 * Builds the interface-selection control on a platform loaded from the test data file, then checks
 * what its tree shows and what GetSelectedChannel returns. Build fills the control from the
 * platform's InterfaceSelection and returns the control's only DataGridTreeView. Texts reads the
 * first column of one node level, so each test compares node texts in tree order. The four cases
 * cover a stored hardware channel, a stored channel with no matching hardware, a stored offline
 * configuration and automatic assignment.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using torneTec.Common.Types.DataGridTreeView;
using torneTec.PlatformObjects;
using torneTec.PlatformObjects.LIN;
using Xunit;

namespace LINMonitoring.Tests
{
    public class ControlTests
    {
        private static DSLINInterfaceSelectionControl Build(LINMonitoringPlatform platform, out DataGridTreeView tree)
        {
            DSLINInterfaceSelectionControl control = new DSLINInterfaceSelectionControl();
            control.BuildTree(platform.InterfaceSelection);
            // Single throws unless the control holds exactly one tree, so a layout change fails
            // here rather than in a later assertion.
            tree = control.Controls.OfType<DataGridTreeView>().Single();
            return control;
        }

        private static object[] Texts(DataGridTreeViewNodeCollection nodes)
        {
            // Column 0 holds the node text; the VN1630 row below shows that column 1 holds its
            // serial number.
            return nodes.Select(n => n.Cells[0].Value).ToArray();
        }

        [Fact]
        public void BuildTreeShowsTheDeviceChannelsAndChecksTheStoredOne()
        {
            DataGridTreeView tree;
            DSLINInterfaceSelectionControl control = Build(Host.Create(), out tree);

            Assert.Equal(new object[] { "Vector Informatik", "Kvaser", "torneTec" }, Texts(tree.Nodes));
            DataGridTreeViewNode vector = tree.Nodes.First();
            Assert.Equal(new object[] { "Offline configuration", "VN1630" }, Texts(vector.Nodes));
            DataGridTreeViewNode vn1630 = vector.Nodes.Last();
            Assert.Equal("1001", vn1630.Cells[1].Value);
            Assert.Equal(new object[] { "LIN 1", "LIN 2" }, Texts(vn1630.Nodes));
            // The data file stores the VN1630's first channel, so building the tree is expected to
            // check that node.
            Assert.Same(vn1630.Nodes.First(), tree.CheckedNode);

            // Checking LIN 2 moves the selection, and GetSelectedChannel reports identifier "2"
            // together with the vendor, interface and serial of its parent nodes.
            vn1630.Nodes.Last().Checked = true;
            LINSelectedChannelIdentity selected;
            Assert.True(control.GetSelectedChannel(out selected));
            Assert.False(selected.OfflineConfiguration);
            Assert.Equal(new[] { "Vector Informatik", "VN1630", "1001", "2" },
                new[] { selected.Channel.VendorName, selected.Channel.InterfaceName, selected.Channel.InterfaceSerialNumber, selected.Channel.ChannelIdentifier });
        }

        [Fact]
        public void StoredChannelWhoseHardwareIsGoneShowsAsGreyedPlaceholder()
        {
            DataGridTreeView tree;
            // Set rewrites both the stored channel identifier and its __ForConnect twin to "5", a
            // channel the VN1630 does not list.
            DSLINInterfaceSelectionControl control = Build(Host.Create(t => t.Set("LINInterface_ChannelIdentifier", "\"5\"")), out tree);

            DataGridTreeViewNode placeholder = tree.CheckedNode;
            Assert.Equal("LIN 5", placeholder.Cells[0].Value);
            Assert.Equal(SystemColors.GrayText, placeholder.DefaultCellStyle.ForeColor);
            // The placeholder is added as a third child beside LIN 1 and LIN 2. The selection
            // still returns the stored identifier along with the parent's serial.
            Assert.Equal(3, placeholder.Parent.Nodes.Count());

            LINSelectedChannelIdentity selected;
            Assert.True(control.GetSelectedChannel(out selected));
            Assert.Equal("5", selected.Channel.ChannelIdentifier);
            Assert.Equal("1001", selected.Channel.InterfaceSerialNumber);
        }

        [Fact]
        public void StoredOfflineConfigurationIsCheckedAndReturned()
        {
            DataGridTreeView tree;
            DSLINInterfaceSelectionControl control = Build(Host.Create(t => t
                .Set("LINInterface_OfflineConfiguration", "1").Set("LINInterface_VendorName", "\"Kvaser\"")
                .Set("LINInterface_InterfaceSerialNumber", "\"bench\"").Set("LINInterface_ChannelIdentifier", "\"2\"")), out tree);

            // The offline node's text carries the stored serial and channel, and the node sits
            // under the stored vendor rather than under Vector.
            Assert.Equal("Offline configuration (bench, LIN 2)", tree.CheckedNode.Cells[0].Value);
            Assert.Equal("Kvaser", tree.CheckedNode.Parent.Cells[0].Value);

            LINSelectedChannelIdentity selected;
            Assert.True(control.GetSelectedChannel(out selected));
            Assert.True(selected.OfflineConfiguration);
            Assert.Equal(new[] { "Kvaser", "bench", "2" },
                new[] { selected.Channel.VendorName, selected.Channel.InterfaceSerialNumber, selected.Channel.ChannelIdentifier });
        }

        [Fact]
        public void AutomaticAssignmentGreysTheTreeAndNoChoiceGivesFalse()
        {
            DataGridTreeView tree;
            DSLINInterfaceSelectionControl control = Build(Host.Create(t => t.Set("LINInterface_AutomaticAssignment", "1")), out tree);
            // The automatic-assignment switch is the control's only CheckBox.
            CheckBox automatic = control.Controls.OfType<CheckBox>().Single();

            Assert.True(automatic.Checked);
            Assert.False(tree.Enabled);
            LINSelectedChannelIdentity selected;
            Assert.True(control.GetSelectedChannel(out selected));
            Assert.True(selected.AutomaticAssignment);

            // Unchecking re-enables the tree but checks no node, so with nothing chosen
            // GetSelectedChannel returns false.
            automatic.Checked = false;
            Assert.True(tree.Enabled);
            Assert.Null(tree.CheckedNode);
            Assert.False(control.GetSelectedChannel(out selected));
        }
    }
}
