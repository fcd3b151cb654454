using torneTec.Common.Automation;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformObjects.Common.Resources;
using System;
using System.Runtime.InteropServices;
using Automation = torneTec.PlatformManagement.Automation;

namespace torneTec.PlatformObjects.LIN
{
    /// <summary>
    /// Implements the class PmLINChannel
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(PlatformManagement.Automation.IPmLINChannel))]
    [Guid("4C18EB4D-1453-4307-ACF6-8DB71E587784")]
    public class PmLINChannel :
        Controls.InterfaceSelectionControl.BaseImplementation.InterfaceSelectionChannel,
        PlatformManagement.Automation.IPmLINChannel
    {
        private PmLINInterfaceSelection linInterfaceSelection;
        private PmLINInterface @interface;
        private String channelIdentifier;
        private uint channelCapabilities;
        /// <summary>
        /// Automation STA invoker
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();
        /// <summary>
        /// Creates a new PmLINChannel instance.
        /// </summary>
        /// <param name="linInterfaceSelection">The parent PmLINInterfaceSelection.</param>
        /// <param name="interface">The parent PmLINInterface.</param>
        /// <param name="channelIdentifier">Channel identifier.</param>
        /// <param name="channelCapabilities">Channel capabilities</param>
        public PmLINChannel(PmLINInterfaceSelection linInterfaceSelection,
            PmLINInterface @interface,
            String channelIdentifier, uint channelCapabilities)
        {
            // The selection and interface references are kept, not copied. Select and
            // ParentInterface depend on both being non-null.
            this.linInterfaceSelection = linInterfaceSelection;
            this.@interface = @interface;

            this.channelIdentifier = channelIdentifier;
            this.channelCapabilities = channelCapabilities;
        }

        /// <summary>
        /// Gets the interface to which this channel belongs.
        /// </summary>
        /// <returns>The parent PmLINInterface.</returns>
        public PmLINInterface GetInterface()
        {
            return this.@interface;
        }

        /// <summary>
        /// Returns a localized string representation of the specified channelIdentifier.
        /// </summary>
        /// <param name="channelIdentifier">The channel identifier.</param>
        /// <returns>The localized string representation of the channel identifier</returns>
        public static string GetStringRepresentation(String channelIdentifier)
        {
            int res;
            // Only strings that Int32.TryParse accepts get the prefix. For example, "2" displays
            // as "LIN 2", while "A" or a null identifier comes back unchanged.
            if (Int32.TryParse(channelIdentifier, out res))
            {
                return String.Format("LIN {0}", res);
            }
            else
            {
                return channelIdentifier;
            }
        }

        /// <summary>
        /// Returns a localized string representation.
        /// </summary>
        /// <returns>The localized string representation of the channel identifier</returns>
        public override string ToString()
        {
            return PmLINChannel.GetStringRepresentation(channelIdentifier);
        }

        #region Properties

        /// <summary>
        /// Interface to channel belongs to
        /// </summary>
        public PmLINInterface Interface
        {
            get
            {
                return this.@interface;
            }
        }

        /// <summary>
        /// Controller Identifier (string representation of ControllerIndex)
        /// </summary>
        public string ControllerIdentifier
        {
            get
            {
                return this.channelIdentifier;
            }
        }

        /// <summary>
        /// Zero-based index of the controller in the list of controllers of the interface
        /// or -1 if ControllerIdentifier is not a valid integer number.
        /// </summary>
        public int ControllerIndex
        {
            get
            {
                int result;
                // The same parse rule as GetStringRepresentation, so a channel shown as "LIN n"
                // always has ControllerIndex n. Anything else, including a negative number that
                // fails to parse, gives -1.
                if (!Int32.TryParse(this.channelIdentifier, out result))
                {
                    result = -1;
                }
                return result;
            }
        }

        /// <summary>
        /// Channel capabilities expressed as a bitmask
        /// </summary>
        public uint ChannelCapabilities
        {
            get
            {
                return this.channelCapabilities;
            }
        }
        #endregion

        #region Selection

        /// <summary>
        /// Selects the channel.
        /// </summary>
        public override void Select()
        {
            // This fails early if the platform is not yet available, before any selection data is
            // built.
            DeviceExtensionBase platform = linInterfaceSelection.GetPlatform();
            if (platform == null)
            {
                throw new System.NullReferenceException();
            }
            // Runs before anything is written, so a connected device stops the selection and
            // leaves the stored selection as it was.
            platform.CheckDeviceStateDisconnected();

            LINSelectedChannelIdentity selectedChannel = new LINSelectedChannelIdentity();

            selectedChannel.AutomaticAssignment = false;
            selectedChannel.OfflineConfiguration = false;
            selectedChannel.Channel.VendorName = this.@interface.GetVendor().Name;
            selectedChannel.Channel.InterfaceName = this.@interface.Name;
            selectedChannel.Channel.ChannelIdentifier = this.channelIdentifier;
            selectedChannel.Channel.InterfaceSerialNumber = this.@interface.SerialNumber;
            selectedChannel.Channel.ChannelCapabilities = this.channelCapabilities;
            // A false return from the write becomes a COMException, so the property grid is not
            // refreshed after a failed write.
            if(!linInterfaceSelection.WriteSelectedChannel(selectedChannel))
            {
                // assuming caught by invoker
                throw new COMException(CommonResources.IDS_EXCEPT_PROP_WRITE_ERROR);
            }
            // xgrid update
            if (AutomationFlag.IsAutomated)
            {
                linInterfaceSelection.UpdateXGridProperty("InterfaceSelectionForPropertyGrid");
            }
        }

        /// <inheritdoc />
        public override string DisplayName
        {
            get
            {
                // Uses the same formatting as ToString, so the list and the grid show identical
                // names.
                return GetStringRepresentation(ControllerIdentifier);
            }
        }
        /// <inheritdoc />
        protected override Controls.InterfaceSelectionControl.BaseImplementation.InterfaceSelectionInterface ParentInterface
        {
            get
            {
                return this.Interface;
            }
        }
        #endregion

        #region IPmLINChannel implementation
        /// <summary>
        /// Gets a value indicating the identifier of the channel.
        /// </summary>
        string Automation.IPmLINChannel.ControllerIdentifier
        {
            get
            {
                // problem with needing the message loop running.
                if (m_STAInvoker.InvokeRequired)
                {
                    // Delegate to perform the work in the STA thread.
                    STAInvoker.STACallWrapper<String> del = delegate ()
                    {
                        return ((Automation.IPmLINChannel)this).ControllerIdentifier;
                    };
                    // Invoke the work on the STA thread if necessary.
                    return m_STAInvoker.Call(del);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return this.ControllerIdentifier;
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating the zero-based index of the channel.
        /// </summary>
        int Automation.IPmLINChannel.ControllerIndex
        {
            get
            {
                // problem with needing the message loop running.
                if (m_STAInvoker.InvokeRequired)
                {
                    // Delegate to perform the work in the STA thread.
                    STAInvoker.STACallWrapper<int> del = delegate ()
                    {
                        return ((Automation.IPmLINChannel)this).ControllerIndex;
                    };
                    // Invoke the work on the STA thread if necessary.
                    return m_STAInvoker.Call(del);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return this.ControllerIndex;
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating the LIN interface that contains this channel.
        /// </summary>
        Automation.IPmLINInterface Automation.IPmLINChannel.Interface
        {
            get
            {
                // problem with needing the message loop running.
                if (m_STAInvoker.InvokeRequired)
                {
                    // Delegate to perform the work in the STA thread.
                    STAInvoker.STACallWrapper<Automation.IPmLINInterface> del = delegate ()
                    {
                        return ((Automation.IPmLINChannel)this).Interface;
                    };
                    // Invoke the work on the STA thread if necessary.
                    return m_STAInvoker.Call(del);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return this.Interface;
                    }
                }
            }
        }

        /// <summary>
        /// Selects a controller of a LIN interface to be used by the corresponding application.
        /// </summary>
        void Automation.IPmLINChannel.Select()
        {
            // problem with needing the message loop running.
            if (m_STAInvoker.InvokeRequired)
            {
                // Delegate to perform the work in the STA thread.
                STAInvoker.STACallWrapperVoid del = delegate ()
                {
                    ((Automation.IPmLINChannel)this).Select();
                };
                // Invoke the work on the STA thread if necessary.
                m_STAInvoker.Call(del);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    // The AppDomain entry must be exactly [bool false, string message] to block
                    // the call. Any other shape, or a null message, lets the selection go ahead.
                    object[] cfgList = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
                    if (cfgList != null && cfgList.Length == 2 && cfgList[0] is bool && false == (bool)cfgList[0])
                    {
                        string errText = cfgList[1] as string;
                        if (errText != null)
                        {
                            throw new InvalidOperationException(errText);
                        }
                    }
                    // This check applies only to automation. The public Select reached from the UI
                    // does not look at ConfigurationAllowed.
                    this.Select();
                }
            }
        }

        #endregion
    }
}
