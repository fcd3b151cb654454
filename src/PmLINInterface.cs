using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.PlatformManagement;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformObjects.Common.Inheritance.Helpers;
using torneTec.PlatformObjects.Controls.InterfaceSelectionControl;
using torneTec.PlatformObjects.Controls.InterfaceSelectionControl.BaseImplementation;

namespace torneTec.PlatformObjects.LIN
{
    /// <summary>
    /// COM-visible LIN interface device; it belongs to one vendor and owns its channel collection.
    /// Automation calls to the explicit IPmLINInterface members are marshalled onto the STA thread
    /// before they read any state.
    /// </summary>
    [Guid("87C34022-0647-4636-941E-2DB9DD96C87C")]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IPmLINInterface))]
    public class PmLINInterface : InterfaceSelectionInterface, IPmLINInterface
    {
        /// <summary>
        /// Each instance has its own invoker. InvokeRequired decides whether an automation call
        /// must be redirected to the STA thread.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        #region Implementation of interface IPmLINInterface

        string IPmLINInterface.Name
        {
            get
            {
                // When called off the STA thread, the same explicit member is re-invoked through
                // the invoker. On that second pass InvokeRequired is false, so execution falls
                // through to the block below.
                if (m_STAInvoker.InvokeRequired)
                {
                    // The delegate is bound by the explicit implementation's metadata name.
                    // Renaming the namespace, interface or property breaks this only at run time,
                    // when CreateDelegate throws.
                    STAInvoker.STACallWrapper<string> wrapper = (STAInvoker.STACallWrapper<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<string>), this, "torneTec.PlatformManagement.Automation.IPmLINInterface.get_Name");
                    return m_STAInvoker.Call<string>(wrapper);
                }

                // The automation flag is raised only for the duration of this read and is released
                // when the using block disposes it.
                using (new AutomationFlag(true))
                {
                    return Name;
                }
            }
        }

        string IPmLINInterface.SerialNumber
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> wrapper = (STAInvoker.STACallWrapper<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<string>), this, "torneTec.PlatformManagement.Automation.IPmLINInterface.get_SerialNumber");
                    return m_STAInvoker.Call<string>(wrapper);
                }

                using (new AutomationFlag(true))
                {
                    return SerialNumber;
                }
            }
        }

        IPmLINInterfaceVendor IPmLINInterface.Vendor
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IPmLINInterfaceVendor> wrapper = (STAInvoker.STACallWrapper<IPmLINInterfaceVendor>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IPmLINInterfaceVendor>), this, "torneTec.PlatformManagement.Automation.IPmLINInterface.get_Vendor");
                    return m_STAInvoker.Call<IPmLINInterfaceVendor>(wrapper);
                }

                using (new AutomationFlag(true))
                {
                    return Vendor;
                }
            }
        }

        IPmLINChannels IPmLINInterface.Channels
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IPmLINChannels> wrapper = (STAInvoker.STACallWrapper<IPmLINChannels>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IPmLINChannels>), this, "torneTec.PlatformManagement.Automation.IPmLINInterface.get_Channels");
                    return m_STAInvoker.Call<IPmLINChannels>(wrapper);
                }

                using (new AutomationFlag(true))
                {
                    return Channels;
                }
            }
        }

        #endregion

        /// <summary>
        /// Passed on to every channel created by this interface, so that channels share the same
        /// selection root.
        /// </summary>
        private PmLINInterfaceSelection linInterfaceSelection;
        private PmLINInterfaceVendor vendor;
        private string name;
        private string serialNumber;
        private PmLINChannels channels;

        /// <summary>
        /// Initializes a new instance of the <see cref="PmLINInterface"/> class.
        /// </summary>
        /// <param name="linInterfaceSelection">The PmLINInterfaceSelection object.</param>
        /// <param name="vendor">The vendor the interface belongs to.</param>
        /// <param name="serialNumber">The serial number of the interface.</param>
        /// <param name="name">The name of the interface.</param>
        public PmLINInterface(PmLINInterfaceSelection linInterfaceSelection, PmLINInterfaceVendor vendor, string name, string serialNumber)
        {
            this.linInterfaceSelection = linInterfaceSelection;
            this.vendor = vendor;
            this.name = name;
            this.serialNumber = serialNumber;

            // The channel collection starts empty and is never replaced, so Channels and
            // GetAllChannels always return the same instance.
            channels = new PmLINChannels();
        }

        /// <summary>
        /// Returns the vendor the interface belongs to.
        /// </summary>
        /// <returns>The PmLINInterfaceVendor object.</returns>
        public PmLINInterfaceVendor GetVendor()
        {
            return vendor;
        }

        /// <summary>
        /// Adds a channel to the interface.
        /// </summary>
        /// <param name="channelIdentifier">The identifier of the new channel.</param>
        /// <param name="channelCapabilities">The capabilities of the new channel.</param>
        /// <returns>The created channel.</returns>
        public PmLINChannel AddChannel(string channelIdentifier, uint channelCapabilities)
        {
            // The new channel gets this interface as its parent before it is added, so it is
            // reachable from both sides once the method returns.
            PmLINChannel newChannel = new PmLINChannel(linInterfaceSelection, this, channelIdentifier, channelCapabilities);
            channels.AddChannel(newChannel);
            return newChannel;
        }

        /// <summary>
        /// Inserts a channel into the channel collection
        /// </summary>
        /// <param name="channelIdentifier">The identifier of the channel.</param>
        /// <param name="channelCapabilities">The capabilities of the channel.</param>
        /// <param name="index">The index, the channel should be inserted ( 0 based ).</param>
        /// <returns>The created channel.</returns>
        public PmLINChannel InsertChannel(string channelIdentifier, uint channelCapabilities, int index)
        {
            // Where an out-of-range index ends up is decided by PmLINChannels.InsertChannel, not
            // here.
            PmLINChannel newChannel = new PmLINChannel(linInterfaceSelection, this, channelIdentifier, channelCapabilities);
            channels.InsertChannel(newChannel, index);
            return newChannel;
        }

        /// <summary>
        /// Returns all channels of the interface.
        /// </summary>
        /// <returns>The channels.</returns>
        public PmLINChannels GetAllChannels()
        {
            return channels;
        }

        /// <summary>
        /// Returns the channel with the given identifier.
        /// <param name="channelIdentifier">The identifier of the channel.</param>
        /// </summary>
        /// <returns>The channel.</returns>
        public PmLINChannel GetChannel(string channelIdentifier)
        {
            return channels.GetChannel(channelIdentifier);
        }

        /// <summary>
        /// Remove the specified channel from the collection.
        /// </summary>
        /// <param name="channelIdentifier">The identifier of the channel that should be removed.</param>
        public void DeleteChannel(string channelIdentifier)
        {
            channels.DeleteChannel(channelIdentifier);
        }

        #region public static methods

        /// <summary>
        /// Returns a formatted string that shall be used within visual user interfaces ( e.g. ControlDesk ).
        /// </summary>
        /// <param name="vendorName">The name of the vendor the interface belongs to.</param>
        /// <param name="interfaceName">The name of the interface.</param>
        /// <param name="serialNumber">The serial number of the interface.</param>
        /// <returns>The string representation.</returns>
        public static string GetStringRepresentation(string vendorName, string interfaceName, string serialNumber)
        {
            // A null or empty serial number yields the bare interface name, with no "S/N" part.
            if (string.IsNullOrEmpty(serialNumber))
            {
                return interfaceName;
            }

            // Names already ending in ")" get the serial number placed inside the existing
            // parentheses. For example, "Box (USB)" with serial "42" becomes "Box (USB, S/N: 42)"
            // instead of "Box (USB) (S/N: 42)".
            if (BamInterfaceNameParser.IsBamInterface(vendorName, interfaceName) && interfaceName.EndsWith(")"))
            {
                return string.Format("{0}, S/N: {1})", interfaceName.TrimEnd(')'), serialNumber);
            }
            else
            {
                // Default form: "Box" with serial "42" becomes "Box (S/N: 42)".
                return string.Format("{0} (S/N: {1})", interfaceName, serialNumber);
            }
        }

        #endregion

        #region overrides

        /// <summary>
        /// String representation of this interface.
        /// </summary>
        /// <returns>The string representation.</returns>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Returns the vendor to which this interface belongs.
        /// </summary>
        public PmLINInterfaceVendor Vendor
        {
            get { return vendor; }
        }

        /// <summary>
        /// Returns the name of the interface.
        /// </summary>
        public override string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Returns the serial number of the interface.
        /// </summary>
        public override string SerialNumber
        {
            get { return serialNumber; }
        }

        /// <summary>
        /// Returns the channels of the interface.
        /// </summary>
        public PmLINChannels Channels
        {
            get { return channels; }
        }

        #region base overrides

        /// <summary>
        /// Returns the channels of the interface.
        /// </summary>
        protected override IReadOnlyList<InterfaceSelectionChannel> ChildChannels
        {
            // Hands the channel collection to the base class as its read-only child list.
            get { return Channels; }
        }

        /// <summary>
        /// Returns the vendor to which this interface belongs.
        /// </summary>
        protected override InterfaceSelectionVendor ParentVendor
        {
            // Gives the base class the owning vendor as this interface's parent.
            get { return Vendor; }
        }

        #endregion

        #endregion
    }
}
