/*
 * Builds a tree grid of LIN hardware from a PmLINInterfaceSelection and lets the user check one
 * channel or one offline configuration, or tick automatic assignment instead. BuildTree fills
 * vendor, offline, interface and channel rows, then checks the row that matches the stored
 * selection; when that vendor, interface or channel is no longer reported, it appends a grey
 * italic placeholder row tagged with the stored identity. Checking a row passes through
 * BeforeCheck, which can open the offline settings dialog and cancel the check, and then
 * AfterCheck, which records the node in checkedNode. GetSelectedChannel turns the tree's checked
 * node, classified by its Tag type, back into a LINSelectedChannelIdentity. The automatic
 * assignment checkbox greys and disables the tree, and clearing it restores the view to
 * checkedNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using torneTec.PlatformObjects.Controls;
using Res			= torneTec.PlatformObjects.LIN.Properties.LinResources;
using ControlsRes	= torneTec.PlatformObjects.Controls.Resources.ControlResources;
using TreeView		= torneTec.Common.Types.DataGridTreeView.DataGridTreeView;
using Node			= torneTec.Common.Types.DataGridTreeView.DataGridTreeViewNode;
using Column		= torneTec.Common.Types.DataGridTreeView.DataGridTreeViewColumn;
using NodeArgs		= torneTec.Common.Types.DataGridTreeView.DataGridTreeViewNodeEventArgs;
using CancelArgs	= torneTec.Common.Types.DataGridTreeView.DataGridTreeViewCancelEventArgs;
using TreeCheckMode = torneTec.Common.Types.DataGridTreeView.DataGridTreeViewCheckMode;
using NodeCheckMode = torneTec.Common.Types.DataGridTreeView.DataGridTreeViewNodeCustomCheckMode;

namespace torneTec.PlatformObjects.LIN
{
    /// <summary>
    /// <para>
    /// This dialog allows the user to select LIN controller into the LIN interface
    /// selection control. This user control offers a list of available LIN controllers if not in automatic
    /// assignment modus. The control will be filled out with all available controllers. If a LIN 
    /// controller was selected before, this control marks this controller selected one 
    /// if it is available.
    /// </para>
    /// </summary>
    /// 
    public class DSLINInterfaceSelectionControl : System.Windows.Forms.UserControl
    {
        #region Names
        // string representation of vendor Names

        private const string NAME_VENDOR_VECTOR = "Vector Informatik";
        private const string NAME_VENDOR_KVASER = "Kvaser";

        // string representation of Interface Names

        private const string NAME_INTERFACE_VIRTUAL             = "Virtual";
        /// <summary>
        /// Interface names are matched against these by exact, case-sensitive string equality in
        /// GetInterfaceIconIndex; any other name gets the unknown interface icon.
        /// </summary>
        private const string NAME_INTERFACE_VECTOR_CANCARD_XL   = "CANcardXL";
        private const string NAME_INTERFACE_VECTOR_CANCARD_XLE  = "CANcardXLe";
        private const string NAME_INTERFACE_VECTOR_CANCASE_XL   = "CANcaseXL";
        private const string NAME_INTERFACE_VECTOR_VN1611       = "VN1611";
        private const string NAME_INTERFACE_VECTOR_VN1630       = "VN1630";
        private const string NAME_INTERFACE_VECTOR_VN1640       = "VN1640";
        private const string NAME_INTERFACE_VECTOR_VN8900       = "VN8900";
        private const string NAME_INTERFACE_KVASER_LAPCAN       = "LAPcan";
        private const string NAME_INTERFACE_KVASER_LEAF_LIN     = "Leaf LIN";

        #endregion

        #region Icon indices

        // Image indices for the icons in the interface selection tree.
        // They have to be set identical to the image list assigned
        // to the interfaceIcons control.
        readonly int ICON_VENDOR_UNKNOWN;
        readonly int ICON_VENDOR_VECTOR;
        readonly int ICON_VENDOR_KVASER;

        /// <summary>
        /// These are readonly, so only the constructor can assign them, and each gets the position
        /// its image took when it was added there.
        /// </summary>
        readonly int ICON_INTERFACE_UNKNOWN;
        readonly int ICON_INTERFACE_OFFLINE_CONFIGURATION;
        readonly int ICON_INTERFACE_VIRTUAL;
        readonly int ICON_INTERFACE_VECTOR_CANCARD_XL;
        readonly int ICON_INTERFACE_VECTOR_CANCASE_XL;
        readonly int ICON_INTERFACE_KVASER_LAPCAN;
        readonly int ICON_INTERFACE_KVASER_LEAF;

        readonly int ICON_CHANNEL;
        #endregion

        /// <summary>
        /// Last node reported by AfterCheck. BuildTree resets it to null and reads it after
        /// checking the stored row, and clearing automatic assignment uses it to re-expand and
        /// highlight that row. GetSelectedChannel does not read this field; it asks the tree for
        /// its checked node.
        /// </summary>
        private Node checkedNode;

        #region Controls

        /// <summary>
        /// Owns the image list created in InitializeComponent, so disposing it in Dispose also
        /// releases the icons.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.CheckBox autoAssignCheckBox;
        private System.Windows.Forms.ImageList interfaceIcons;
        private TreeView interfaceSelectionTree;
        private Column interfaceColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn serialNrColumn;

        #endregion

        #region Constructor

        /// <summary>
        /// <para>
        /// Initializes a new instance of the <see cref="DSLINInterfaceSelectionControl"/> class.
        /// </para>
        /// </summary>
        public DSLINInterfaceSelectionControl()
        {
            // Must run first, because every control touched below is created in
            // InitializeComponent.
            InitializeComponent();

            // Window colour marks the enabled state; AutomaticAssignmentCheckbox_CheckedChanged
            // switches between this and the Control colour.
            interfaceSelectionTree.BackgroundColor = SystemColors.Window;
            // Localised texts replace the default captions set in InitializeComponent.
            autoAssignCheckBox.Text = Res.IDS_LINInterfaceSelectionControl_AutomaticAssignmentCheckboxText;
            interfaceColumn.HeaderText = Res.IDS_LINInterfaceSelectionControl_ControllerColumnCaption;
            serialNrColumn.HeaderText = Res.IDS_LINInterfaceSelectionControl_SerialNumberColumnCaption;

            // i mirrors the image list's count. Each Add appends at position i, the matching field
            // takes i, then i moves on. For example, the third vendor icon gets 2, the offline
            // icon 4, and the channel icon, added eleventh, gets 10.
            int i = 0;
            
            // InitializeComponent adds no images, so this first image lands at position 0.
            // Inserting a new image anywhere in this sequence shifts every later index, and the
            // field assignments must follow it.
            interfaceIcons.Images.Add(ControlsRes.NodeIcon_Vendor_Unknown);
            ICON_VENDOR_UNKNOWN = i;
            ++i;
            
            interfaceIcons.Images.Add(ControlsRes.NodeIcon_Vendor_Vector);
            ICON_VENDOR_VECTOR = i;
            ++i;

            interfaceIcons.Images.Add(ControlsRes.NodeIcon_Vendor_Kvaser);
            ICON_VENDOR_KVASER = i;
            ++i;

            interfaceIcons.Images.Add(ControlsRes.NodeIcon_Interface_Unknown);
            ICON_INTERFACE_UNKNOWN = i;
            ++i;

            interfaceIcons.Images.Add(ControlsRes.NodeIcon_Interface_OfflineConfiguration);
            ICON_INTERFACE_OFFLINE_CONFIGURATION = i;
            ++i;

            interfaceIcons.Images.Add(ControlsRes.NodeIcon_Interface_Virtual);
            ICON_INTERFACE_VIRTUAL = i;
            ++i;

            interfaceIcons.Images.Add(ControlsRes.NodeIcon_Interface_Vector_CANcardXL);
            ICON_INTERFACE_VECTOR_CANCARD_XL = i;
            ++i;

            interfaceIcons.Images.Add(ControlsRes.NodeIcon_Interface_Vector_CANcaseXL);
            ICON_INTERFACE_VECTOR_CANCASE_XL = i;
            ++i;

            interfaceIcons.Images.Add(ControlsRes.NodeIcon_Interface_Kvaser_LAPcan_II);
            ICON_INTERFACE_KVASER_LAPCAN = i;
            ++i;

            interfaceIcons.Images.Add(ControlsRes.NodeIcon_Interface_Kvaser_Leaf);
            ICON_INTERFACE_KVASER_LEAF = i;
            ++i;

            interfaceIcons.Images.Add(ControlsRes.NodeIcon_Channel);
            ICON_CHANNEL = i;
            // Leaves i at 11, the number of images added.
            ++i;
        }

        #endregion

        #region Methods

        #region miscelangeous

        /// <summary>
        /// <para>
        /// Builds the tree containning the available vendors and controllers and 
        /// the possibility to make a controller selection.
        /// </para>
        /// </summary>
        public void BuildTree(PmLINInterfaceSelection InterfaceSelection)
        {
            // Clearing the rows and forgetting checkedNode keeps a node from an earlier build from
            // being restored or read after this rebuild.
            interfaceSelectionTree.Nodes.Clear();
            checkedNode     = null;

            // Retrieve vendor, interface etc informations

            LINSelectedChannelIdentity currentSelection = InterfaceSelection.UpdateAvailableChannelsAndCurrentSelection();

            // Reused for every row added below; each row takes the index computed just before it.
            int iconIndex = 0;

            // For each vendor the tree gets one vendor row with no checkbox and one checkable
            // offline row. Each interface then gets a row with no checkbox, holding its name and
            // serial number, and each of its channels a checkable row under it. Only offline and
            // channel rows can therefore become the checked node.
            foreach (PmLINInterfaceVendor actVendor in InterfaceSelection.GetAllVendors())
            {
                // Add the vendor and offline configuration nodes
                // under the root node in the  tree

                iconIndex = GetVendorIconIndex(actVendor.Name);
                
                // The vendor node
                Node vendorNode = interfaceSelectionTree.Nodes.Add(new object[] { actVendor.ToString() });
                // Rows without a matching image list entry would show no icon, so the index comes
                // from the lookup helpers, which fall back to the unknown icons.
                vendorNode.ImageIndex = iconIndex;
                vendorNode.ShowCheckBox = false;
                // The Tag holds the model object. The matching loops below and GetSelectedChannel
                // identify rows only by the type of their Tag.
                vendorNode.Tag = actVendor;

                // The offline configuration node
                iconIndex = GetOfflineConfigurationIconIndex();
                // The row text is the configuration's ToString. BeforeCheck and the double-click
                // handler rewrite this cell after the user enters new identifiers.
                Node offlineNode = vendorNode.Nodes.Add(new object[] { actVendor.GetOfflineConfiguration().ToString() });
                offlineNode.ImageIndex = iconIndex;
                offlineNode.ShowCheckBox = true;
                offlineNode.Tag = actVendor.GetOfflineConfiguration();

                // Add all interfaces and channels
                // under the vendor node

                foreach (PmLINInterface actInterface in actVendor.GetAllInterfaces())
                {
                    // The interface node
                    iconIndex = GetInterfaceIconIndex(actInterface.Name);
                    // Two cells fill the two columns: the interface text goes under the controller
                    // caption and the serial number under the serial number caption.
                    Node interfaceNode = vendorNode.Nodes.Add(new object[] { actInterface.ToString(), actInterface.SerialNumber });
                    interfaceNode.ImageIndex = iconIndex;
                    interfaceNode.ShowCheckBox = false;
                    interfaceNode.Tag = actInterface;

                    foreach (PmLINChannel actChannel in actInterface.GetAllChannels())
                    {
                        // The channel node
                        iconIndex = GetChannelIconIndex();
                        // Channel rows show only the channel text; their serial number cell stays
                        // empty.
                        Node channelNode = interfaceNode.Nodes.Add(new object[] { actChannel.ToString() });
                        channelNode.ImageIndex = iconIndex;
                        channelNode.ShowCheckBox = true;
                        channelNode.Tag = actChannel;
                    }
                }
            }

            // Now set the checkbox and 
            // assign the focus and custom order

            autoAssignCheckBox.Checked = currentSelection.AutomaticAssignment;

            // Assigning Checked raises CheckedChanged only when the value changes, and that
            // handler greys or enables the tree. In automatic mode nothing is checked, expanded or
            // selected here.
            if (!(autoAssignCheckBox.Checked))
            {
                // Focus is given before selecting so that the highlighted row shows as the active
                // selection.
                interfaceSelectionTree.Focus();
            
                // The vendor node
                
                Node vendorNode = null;

                // Only top-level rows are vendors, so the search stays at the root level and
                // compares names by exact string equality.
                foreach (Node actNode in interfaceSelectionTree.Nodes)
                {
                    PmLINInterfaceVendor actVendor = actNode.Tag as PmLINInterfaceVendor;

                    if ((actVendor != null) && (actVendor.Name == currentSelection.Channel.VendorName))
                    {
                        vendorNode = actNode;
                        break;  // further checks are not neccessary
                    }
                }

                // The stored vendor is not among those reported, so a placeholder row is appended
                // at the end of the root level. Its null Tag and lack of a checkbox keep it out of
                // GetSelectedChannel; it only acts as a parent for the placeholder rows below.
                if (vendorNode == null)
                {
                    iconIndex = GetVendorIconIndex(currentSelection.Channel.VendorName);
                    vendorNode = interfaceSelectionTree.Nodes.Add(new object[] { PmLINInterfaceVendor.GetStringRepresentation(currentSelection.Channel.VendorName) });
                    vendorNode.ImageIndex = iconIndex;
                    vendorNode.ShowCheckBox = false;
                    vendorNode.Tag = null;

                    // The placeholder row keeps its style through later rebuilds only until the
                    // next BuildTree, which clears all rows.
                    MarkAsNotConnected(vendorNode);
                }

                // The stored selection is either an offline configuration or a hardware channel;
                // each branch finds or creates the row to check.
                if (currentSelection.OfflineConfiguration)
                {
                    // The offline configuration node

                    Node offlineNode = null;

                    foreach (Node actNode in vendorNode.Nodes)
                    {
                        PmLINOfflineConfiguration actOffline = actNode.Tag as PmLINOfflineConfiguration;

                        // Any node under the vendor that carries an offline-configuration tag
                        // counts as the match. The stored user and channel identifiers are not compared,
                        // since each vendor builds only one offline node.
                        if (actOffline != null)
                        {
                            offlineNode = actNode;
                            break; // further checks are not neccessary
                        }
                    }

                    // Placeholder offline rows are tagged with the stored identity itself, so
                    // GetSelectedChannel's last branch returns it unchanged. Because the Tag is
                    // not a PmLINOfflineConfiguration, checking it never opens the settings
                    // dialog.
                    if (offlineNode == null)
                    {
                        iconIndex = GetOfflineConfigurationIconIndex();
                        // For offline selections the serial number field carries the user
                        // identifier, as GetSelectedChannel stores it, so the text is rebuilt from
                        // the same two stored fields.
                        offlineNode = vendorNode.Nodes.Add(new object[] { PmLINOfflineConfiguration.GetStringRepresentation(currentSelection.Channel.InterfaceSerialNumber, currentSelection.Channel.ChannelIdentifier) });
                        offlineNode.ImageIndex = iconIndex;
                        offlineNode.ShowCheckBox = true;
                        offlineNode.Tag = currentSelection;

                        MarkAsNotConnected(offlineNode);
                    }

                    // Expanding the parent makes the row visible before it is selected and becomes
                    // the current cell.
                    offlineNode.Parent.Expand();
                    offlineNode.Selected = true;
                    // Checking runs BeforeCheck, so a live offline configuration whose user
                    // identifier is empty opens the settings dialog while the tree is being built.
                    offlineNode.Checked = true;

                    // checkedNode is not assigned in this method; it is set by the AfterCheck
                    // handler when setting Checked on the line above takes effect. A cancelled
                    // offline prompt leaves the node unchecked and checkedNode null, and the tree
                    // is shown with no current cell.
                    interfaceSelectionTree.CurrentCell = checkedNode?.Cells[0];
                }
                else
                {
                    // The interface node

                    Node interfaceNode = null;

                    // An interface matches only when both name and serial number are equal; the
                    // same model with another serial number counts as absent and gets a
                    // placeholder.
                    foreach (Node actNode in vendorNode.Nodes)
                    {
                        PmLINInterface actInterface = actNode.Tag as PmLINInterface;

                        if ((actInterface != null) &&
                            (actInterface.Name == currentSelection.Channel.InterfaceName) &&
                            (actInterface.SerialNumber == currentSelection.Channel.InterfaceSerialNumber))
                        {
                            interfaceNode = actNode;
                            break;  // further checks are not neccessary
                        }
                    }

                    // Placeholder interface row shows the stored name and serial number. It has no
                    // children, so the channel search below finds nothing and a channel
                    // placeholder is always added under it.
                    if (interfaceNode == null)
                    {
                        iconIndex = GetInterfaceIconIndex(currentSelection.Channel.InterfaceName);
                        interfaceNode = vendorNode.Nodes.Add(new object[] { currentSelection.Channel.InterfaceName, currentSelection.Channel.InterfaceSerialNumber });
                        interfaceNode.ImageIndex = iconIndex;
                        interfaceNode.ShowCheckBox = false;
                        interfaceNode.Tag = null;

                        MarkAsNotConnected(interfaceNode);
                    }

                    // The channel node

                    Node channelNode = null;

                    // Only rows under the matched interface are searched, so equal channel
                    // identifiers on other interfaces are never picked.
                    foreach (Node actNode in interfaceNode.Nodes)
                    {
                        PmLINChannel actChannel = actNode.Tag as PmLINChannel;

                        // The stored channel identifier is compared with the ControllerIdentifier of each
                        // channel under the matched interface.
                        if ((actChannel != null) && (actChannel.ControllerIdentifier == currentSelection.Channel.ChannelIdentifier))
                        {
                            channelNode = actNode;
                            break;  // further checks are not neccessary
                        }
                    }

                    // Like the offline placeholder, this row is tagged with the stored identity,
                    // so accepting the dialog unchanged returns the same selection.
                    if (channelNode == null)
                    {
                        iconIndex = GetChannelIconIndex();
                        channelNode = interfaceNode.Nodes.Add(new object[] { PmLINChannel.GetStringRepresentation(currentSelection.Channel.ChannelIdentifier) });
                        channelNode.ImageIndex = iconIndex;
                        channelNode.ShowCheckBox = true;
                        channelNode.Tag = currentSelection;

                        MarkAsNotConnected(channelNode);
                    }

                    channelNode.Parent.Expand();
                    channelNode.Selected = true;
                    // BeforeCheck acts only on offline configuration tags, so it leaves channel
                    // checks alone, and AfterCheck then stores this row in checkedNode.
                    channelNode.Checked = true;

                    // Reads the node recorded by AfterCheck during the Checked assignment above,
                    // not channelNode directly.
                    interfaceSelectionTree.CurrentCell = checkedNode.Cells[0];
                }
            }
        }

        /// <summary>
        /// Marks the <paramref name="node"/> as not connected
        /// </summary>
        /// <param name="node">Tree node to mark as not connected</param>
        private void MarkAsNotConnected(Node node)
        {
            // Rows without their own font fall back to the tree's font, so the italic version is
            // derived from whatever font the row actually shows.
            Font actFont = node.DefaultCellStyle.Font;
            
            if (actFont == null)
            {
                actFont = interfaceSelectionTree.Font;
            }
            
            // The existing style bits are kept and italic is added: a bold font becomes bold
            // italic.
            node.DefaultCellStyle.Font = new Font(actFont, FontStyle.Italic | actFont.Style);
            node.DefaultCellStyle.ForeColor = SystemColors.GrayText;
        }

        /// <summary>
        /// <para>
        /// Gets the name of the associated hardware channel of the 
        /// tree node which represents a hardware channel or an 
        /// offline configuration and indicates if automatic assignment is selected.
        /// </para>
        /// </summary>
        /// <param name="CurrentSelection">The name of the controller to fill out.</param>
        /// <returns>
        /// true if a valid hardware was selected.
        /// </returns>
        public bool GetSelectedChannel(out LINSelectedChannelIdentity CurrentSelection)
        {
            // Stays false unless automatic assignment is ticked or the checked row's Tag is one of
            // the three handled types.
            bool bResult = false;
            
            // The out parameter is initialised through InitData before any branch, so it is
            // assigned on every path, including a false return.
            LINSelectedChannelIdentity.InitData(out CurrentSelection);

            if (autoAssignCheckBox.Checked)
            {
                CurrentSelection.AutomaticAssignment = true;
                bResult = true;
            }
            else
            {
                // This local hides the checkedNode field and reads the tree's own checked node.
                // With the single check mode set in InitializeComponent, there is at most one.
                Node checkedNode = interfaceSelectionTree.CheckedNode;

                if (null != checkedNode)
                {
                    // Rows are classified only by Tag type. A checked row whose Tag is none of the
                    // three types leaves the result false.
                    if (checkedNode.Tag is PmLINChannel)
                    {
                        PmLINChannel channel = checkedNode.Tag as PmLINChannel;
                        
                        CurrentSelection.AutomaticAssignment = false;
                        CurrentSelection.OfflineConfiguration = false;

                        //creation of LINSelectedChannelIdentity

                        CurrentSelection.Channel.VendorName = channel.GetInterface().GetVendor().Name;
                        // The vendor, interface name and serial number come from the channel's
                        // owning interface, and the channel identifier is its
                        // ControllerIdentifier, the same field BuildTree compares.
                        CurrentSelection.Channel.InterfaceName = channel.GetInterface().Name;
                        CurrentSelection.Channel.ChannelIdentifier = channel.ControllerIdentifier;
                        CurrentSelection.Channel.InterfaceSerialNumber = channel.GetInterface().SerialNumber;

                        bResult = true;
                    }
                    else if (checkedNode.Tag is PmLINOfflineConfiguration)
                    {
                        PmLINOfflineConfiguration offline = checkedNode.Tag as PmLINOfflineConfiguration;
                        
                        CurrentSelection.AutomaticAssignment = false;
                        CurrentSelection.OfflineConfiguration = true;

                        //creation of LINSelectedChannelIdentity

                        CurrentSelection.Channel.VendorName = offline.GetVendor().Name;
                        // The interface name keeps the value set by InitData. The serial number
                        // field carries the user identifier, which BuildTree reads back when it
                        // rebuilds a missing offline row.
                        CurrentSelection.Channel.ChannelIdentifier = offline.ControllerIdentifier;
                        CurrentSelection.Channel.InterfaceSerialNumber = offline.UserIdentifier;

                        bResult = true;
                    }
                    else if (checkedNode.Tag is LINSelectedChannelIdentity)
                    {
                        // Placeholder rows hand back the stored identity field by field, so a
                        // selection whose hardware is missing survives a save unchanged.
                        LINSelectedChannelIdentity selected = (LINSelectedChannelIdentity)checkedNode.Tag;

                        CurrentSelection.AutomaticAssignment = selected.AutomaticAssignment;
                        CurrentSelection.OfflineConfiguration = selected.OfflineConfiguration;

                        //creation of LINSelectedChannelIdentity

                        CurrentSelection.Channel.VendorName = selected.Channel.VendorName;
                        CurrentSelection.Channel.InterfaceName = selected.Channel.InterfaceName;
                        CurrentSelection.Channel.ChannelIdentifier = selected.Channel.ChannelIdentifier;
                        CurrentSelection.Channel.InterfaceSerialNumber = selected.Channel.InterfaceSerialNumber;

                        bResult = true;
                    }
                }
            }

            // A false result with automatic assignment off means nothing usable is checked;
            // GetSelectedChannel itself shows no message.
            return bResult;
        }

        /// <summary>
        /// Shows the error message for false selections.
        /// </summary>
        public void ShowNoSelectionPerformedError()
        {
            // Shows a modal error box only; it changes neither the tree nor the checkbox.
            MessageBox.Show(
                Res.IDS_LINInterfaceSelectionErrorDialog_ErrorText,
                Res.IDS_LINInterfaceSelectionErrorDialog_Caption,
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }

        #endregion

        #region Icons

        /// <summary>
        /// Gets the index to use in the icon image list
        /// for vendor nodes of the specified type.
        /// </summary>
        /// <param name="VendorName">Name of the vendor which represents the type base for the lookup</param>
        /// <returns>Index for the specified vendor</returns>
        private int GetVendorIconIndex(string VendorName)
        {
            // The unknown vendor icon is the default, so any name that is not exactly one of the
            // two vendor constants, including null, falls through to it.
            int result = ICON_VENDOR_UNKNOWN;
            
            if (NAME_VENDOR_VECTOR == VendorName)
            {
                result = ICON_VENDOR_VECTOR;
            }
            else if (NAME_VENDOR_KVASER == VendorName)
            {
                result = ICON_VENDOR_KVASER;
            }

            return result;
        }


        /// <summary>
        /// Gets the index to use in the icon image list
        /// for interface nodes of the specified type.
        /// </summary>
        /// <param name="InterfaceName">Name of the interface which represents the type base for the lookup</param>
        /// <returns>Index for the specified interface</returns>
        private int GetInterfaceIconIndex(string InterfaceName)
        {
            // Several names share one icon: the two card names use the card icon, three later
            // models reuse the case icon, and one model maps explicitly to the unknown icon, just
            // like unlisted names.
            int result = ICON_INTERFACE_UNKNOWN;

            if (NAME_INTERFACE_VIRTUAL == InterfaceName) 
            {
                result = ICON_INTERFACE_VIRTUAL;
            }
            else if (NAME_INTERFACE_VECTOR_CANCARD_XL == InterfaceName) 
            {
                result = ICON_INTERFACE_VECTOR_CANCARD_XL;
            }
            else if (NAME_INTERFACE_VECTOR_CANCARD_XLE == InterfaceName) 
            {
                result = ICON_INTERFACE_VECTOR_CANCARD_XL;
            }
            else if (NAME_INTERFACE_VECTOR_CANCASE_XL == InterfaceName) 
            {
                result = ICON_INTERFACE_VECTOR_CANCASE_XL;
            }
            else if (NAME_INTERFACE_VECTOR_VN1611 == InterfaceName) 
            {
                // Gives the same result as falling through, but names the model explicitly in the
                // chain.
                result = ICON_INTERFACE_UNKNOWN;
            }
            else if (NAME_INTERFACE_VECTOR_VN1630 == InterfaceName) 
            {
                result = ICON_INTERFACE_VECTOR_CANCASE_XL;
            }
            else if (NAME_INTERFACE_VECTOR_VN1640 == InterfaceName) 
            {
                result = ICON_INTERFACE_VECTOR_CANCASE_XL;
            }
            else if (NAME_INTERFACE_VECTOR_VN8900 == InterfaceName) 
            {
                result = ICON_INTERFACE_VECTOR_CANCASE_XL;
            }
            else if (NAME_INTERFACE_KVASER_LAPCAN == InterfaceName)
            {
                result = ICON_INTERFACE_KVASER_LAPCAN;
            }
            else if (NAME_INTERFACE_KVASER_LEAF_LIN == InterfaceName)
            {
                result = ICON_INTERFACE_KVASER_LEAF;
            }

            return result;
        }

        /// <summary>
        /// Gets the index to use in the icon image list for
        /// offline configuratation nodes.
        /// </summary>
        /// <returns>Index of the icon for the offline configuration node</returns>
        private int GetOfflineConfigurationIconIndex()
        {
            // Every offline row, live or placeholder, gets this single icon.
            return ICON_INTERFACE_OFFLINE_CONFIGURATION;
        }

        /// <summary>
        /// Gets the index to use in the icon image list for
        /// controller nodes.
        /// </summary>
        /// <returns>Index of the icon for the controller node</returns>
        private int GetChannelIconIndex() 
        {
            // Every channel row, live or placeholder, gets this single icon.
            return ICON_CHANNEL;
        }

        #endregion

        #region CheckBox Events

        private void InterfaceSelectionTree_AfterCheck(object sender, NodeArgs e)
        {
            // Stores whichever node the event reports. BuildTree and the CheckedChanged handler
            // read it right after a check to set the current cell.
            this.checkedNode = e.Node;
        }

        private void InterfaceSelectionTree_BeforeCheck(object sender, CancelArgs e)
        {
            // Only offline configuration tags need extra input before checking. Channel rows and
            // placeholder rows pass through unchanged.
            PmLINOfflineConfiguration offline = e.Node.Tag as PmLINOfflineConfiguration;
            
            if (offline != null)
            {
                // The dialog opens only while the user identifier is empty. Once identifiers are
                // set, checking the row again does not prompt, and editing goes through a
                // double-click instead.
                if ("" == offline.UserIdentifier)
                {
                    OfflineConfigurationSettingsDialog dlg = new OfflineConfigurationSettingsDialog(
                                Res.IDS_LINInterfaceSelectionDialog_Caption,
                                Res.IDS_LINOfflineConfigurationSettingsDialog_UserIDStaticText,
                                Res.IDS_LINOfflineConfigurationSettingsDialog_ChannelIndexStaticText,
                                Res.IDS_LINInterfaceSelectionDialog_OKButtonText,
                                Res.IDS_LINInterfaceSelectionDialog_CancelButtonText,
                                offline.UserIdentifier, offline.ControllerIndex);

                    DialogResult result = dlg.ShowDialog();

                    if (DialogResult.OK == result)
                    {
                        // The user ID is trimmed before it is stored, and the numeric channel
                        // index is stored as text.
                        offline.SetUserIdentifier(dlg.UserID.Trim());
                        offline.SetChannelIdentifier(dlg.ChannelIndex.ToString());
                        // The first cell is refreshed from ToString so that the row shows the
                        // newly entered identifiers.
                        e.Node.Cells[0].Value = offline.ToString();
                    }
                    else
                    {
                        // Abort the current operation, do not set the checkbox for the node/tag
                        // because of a mismatch between UserIdentifier and ControllerIndex
                        // while entering the values in the dialog.
                        e.Cancel = true;
                    }
                    // A form shown with ShowDialog is not disposed when it closes, so it is
                    // released here after its values have been read.
                    dlg.Dispose();
                }
            }
        }

        private void InterfaceSelectionTree_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // The header row reports index -1 and is skipped.
            if (-1 < e.RowIndex)
            {
                Node node = interfaceSelectionTree.GetNodeForRow(e.RowIndex);

                // Only the checked row can be edited this way, and only when its Tag is an offline
                // configuration.
                if (node.Checked)
                {
                    PmLINOfflineConfiguration offline = node.Tag as PmLINOfflineConfiguration;

                    if (offline != null)
                    {
                        // The dialog is pre-filled with the current identifiers. Cancelling keeps
                        // them, and, unlike BeforeCheck, never changes the check state.
                        OfflineConfigurationSettingsDialog dlg = new OfflineConfigurationSettingsDialog(
                                        Res.IDS_LINInterfaceSelectionControl_OfflineConfigurationNodeText,
                                        Res.IDS_LINOfflineConfigurationSettingsDialog_UserIDStaticText,
                                        Res.IDS_LINOfflineConfigurationSettingsDialog_ChannelIndexStaticText,
                                        Res.IDS_LINOfflineConfigurationSettingsDialog_OKButtonText,
                                        Res.IDS_LINInterfaceSelectionDialog_CancelButtonText,
                                        offline.UserIdentifier, offline.ControllerIndex);

                        DialogResult result = dlg.ShowDialog();

                        if (DialogResult.OK == result)
                        {
                            offline.SetUserIdentifier(dlg.UserID.Trim());
                            offline.SetChannelIdentifier(dlg.ChannelIndex.ToString());
                            // The refresh mirrors BeforeCheck, so the row text always matches the
                            // stored identifiers.
                            node.Cells[0].Value = offline.ToString();
                        }
                        dlg.Dispose();
                    }
                }
            }
        }

        private void AutomaticAssignmentCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            if (autoAssignCheckBox.Checked)
            {
                // Collapsing first hides the channel rows before the tree is greyed and disabled.
                interfaceSelectionTree.CollapseAll();
                
                interfaceSelectionTree.BackgroundColor = SystemColors.Control;
                interfaceSelectionTree.Enabled = false;
                
                // Clearing the selection drops the highlight, but the checked row stays checked,
                // so unticking automatic assignment can restore it.
                interfaceSelectionTree.ClearSelection();

                // Each row's own back colour is set as well, because row styles override the
                // grid's background colour.
                for (int i = 0; i < interfaceSelectionTree.RowCount; ++i)
                {
                    Node node = interfaceSelectionTree.GetNodeForRow(i);
                    node.DefaultCellStyle.BackColor = SystemColors.Control;
                }
            }
            else
            {
                // Focus comes before re-enabling, and the restore below selects the remembered row
                // again.
                interfaceSelectionTree.Focus();
                interfaceSelectionTree.Enabled = true;
                
                interfaceSelectionTree.BackgroundColor = SystemColors.Window;

                for (int i = 0; i < interfaceSelectionTree.RowCount; ++i )
                {
                    Node node = interfaceSelectionTree.GetNodeForRow(i);
                    node.DefaultCellStyle.BackColor = SystemColors.Window;
                }

                // checkedNode is null when nothing was checked since the last BuildTree; then the
                // tree stays collapsed with no current cell. Checked rows always sit under a
                // vendor row, so Parent is set.
                if (checkedNode != null)
                {
                    checkedNode.Parent.Expand();
                    checkedNode.Selected                     = true;
                    interfaceSelectionTree.CurrentCell  = checkedNode.Cells[0];
                }
            }
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components owns the image list, so it is released here, and only when disposing is
            // true.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets single check mode, so checking one row unchecks the other, and a read-only grid
        /// with full-row selection. It also wires CheckedChanged, BeforeCheck, AfterCheck and
        /// CellContentDoubleClick to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.autoAssignCheckBox = new System.Windows.Forms.CheckBox();
            this.interfaceIcons = new System.Windows.Forms.ImageList(this.components);
            this.interfaceSelectionTree = new TreeView();
            this.interfaceColumn = new Column();
            this.serialNrColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.interfaceSelectionTree)).BeginInit();
            this.SuspendLayout();
            // 
            // autoAssignCheckBox
            // 
            this.autoAssignCheckBox.AutoSize = true;
            this.autoAssignCheckBox.Location = new System.Drawing.Point(0, 0);
            this.autoAssignCheckBox.Name = "autoAssignCheckBox";
            this.autoAssignCheckBox.Size = new System.Drawing.Size(129, 17);
            this.autoAssignCheckBox.TabIndex = 0;
            this.autoAssignCheckBox.Text = "Automatic assignment";
            this.autoAssignCheckBox.UseVisualStyleBackColor = true;
            this.autoAssignCheckBox.CheckedChanged += new System.EventHandler(this.AutomaticAssignmentCheckbox_CheckedChanged);
            // 
            // interfaceIcons
            // 
            this.interfaceIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.interfaceIcons.ImageSize = new System.Drawing.Size(16, 16);
            this.interfaceIcons.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // interfaceSelectionTree
            // 
            this.interfaceSelectionTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.interfaceSelectionTree.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.interfaceSelectionTree.CheckBoxes = true;
            this.interfaceSelectionTree.CheckMode = TreeCheckMode.Single;
            this.interfaceSelectionTree.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.interfaceSelectionTree.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.interfaceColumn,
            this.serialNrColumn});
            this.interfaceSelectionTree.ImageList = this.interfaceIcons;
            this.interfaceSelectionTree.LineColor = System.Drawing.SystemColors.ControlDark;
            this.interfaceSelectionTree.Location = new System.Drawing.Point(0, 23);
            this.interfaceSelectionTree.MultiSelect = false;
            this.interfaceSelectionTree.Name = "interfaceSelectionTree";
            this.interfaceSelectionTree.ReadOnly = true;
            this.interfaceSelectionTree.RootCustomCheckMode = NodeCheckMode.None;
            this.interfaceSelectionTree.RowHeadersVisible = false;
            this.interfaceSelectionTree.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.interfaceSelectionTree.Size = new System.Drawing.Size(400, 277);
            this.interfaceSelectionTree.StandardTab = true;
            this.interfaceSelectionTree.TabIndex = 1;
            this.interfaceSelectionTree.CellContentDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.InterfaceSelectionTree_CellContentDoubleClick);
            this.interfaceSelectionTree.BeforeCheck += new System.EventHandler<CancelArgs>(this.InterfaceSelectionTree_BeforeCheck);
            this.interfaceSelectionTree.AfterCheck += new System.EventHandler<NodeArgs>(this.InterfaceSelectionTree_AfterCheck);
            // 
            // interfaceColumn
            // 
            this.interfaceColumn.HeaderText = "Interface";
            this.interfaceColumn.Name = "interfaceColumn";
            this.interfaceColumn.ReadOnly = true;
            this.interfaceColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // serialNrColumn
            // 
            this.serialNrColumn.HeaderText = "Serial Number";
            this.serialNrColumn.Name = "serialNrColumn";
            this.serialNrColumn.ReadOnly = true;
            this.serialNrColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // DSLINInterfaceSelectionControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.interfaceSelectionTree);
            this.Controls.Add(this.autoAssignCheckBox);
            this.Name = "DSLINInterfaceSelectionControl";
            this.Size = new System.Drawing.Size(400, 300);
            ((System.ComponentModel.ISupportInitialize)(this.interfaceSelectionTree)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #endregion
    }
}
