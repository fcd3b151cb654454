using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.PlatformManagement;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformObjects.Controls.InterfaceSelectionControl;
using torneTec.PlatformObjects.Controls.InterfaceSelectionControl.BaseImplementation;

namespace torneTec.PlatformObjects.LIN
{
    /// <summary>
    /// COM-visible LIN interface vendor. It owns the list of available interfaces and one offline
    /// configuration, and it reports the selection root as its parent.
    /// </summary>
    [Guid("711223F4-48D8-4B20-A4AE-6EBAF728FD46")]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IPmLINInterfaceVendor))]
    public class PmLINInterfaceVendor : InterfaceSelectionVendorWithOfflineConfiguration, IPmLINInterfaceVendor
    {
        /// <summary>
        /// Each vendor instance has its own invoker for redirecting automation calls onto the STA
        /// thread.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        #region Implementation of interface IPmLINInterfaceVendor

        IPmLINInterfaces IPmLINInterfaceVendor.AvailableInterfaces
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The delegate is bound by the explicit member's metadata name string, so
                    // renaming the property or interface breaks the call only at run time.
                    STAInvoker.STACallWrapper<IPmLINInterfaces> wrapper = (STAInvoker.STACallWrapper<IPmLINInterfaces>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IPmLINInterfaces>), this, "torneTec.PlatformManagement.Automation.IPmLINInterfaceVendor.get_AvailableInterfaces");
                    return m_STAInvoker.Call<IPmLINInterfaces>(wrapper);
                }

                // The flag stays raised only while the collection reference is fetched, not while
                // the script uses it.
                using (new AutomationFlag(true))
                {
                    return AvailableInterfaces;
                }
            }
        }

        string IPmLINInterfaceVendor.Name
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> wrapper = (STAInvoker.STACallWrapper<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<string>), this, "torneTec.PlatformManagement.Automation.IPmLINInterfaceVendor.get_Name");
                    return m_STAInvoker.Call<string>(wrapper);
                }

                using (new AutomationFlag(true))
                {
                    return Name;
                }
            }
        }

        IPmLINOfflineConfiguration IPmLINInterfaceVendor.OfflineConfiguration
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Same marshalling pattern: re-entry on the STA thread skips this branch and
                    // reads the property under the automation flag.
                    STAInvoker.STACallWrapper<IPmLINOfflineConfiguration> wrapper = (STAInvoker.STACallWrapper<IPmLINOfflineConfiguration>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IPmLINOfflineConfiguration>), this, "torneTec.PlatformManagement.Automation.IPmLINInterfaceVendor.get_OfflineConfiguration");
                    return m_STAInvoker.Call<IPmLINOfflineConfiguration>(wrapper);
                }

                using (new AutomationFlag(true))
                {
                    return OfflineConfiguration;
                }
            }
        }

        #endregion

        private PmLINInterfaceSelection linInterfaceSelection;
        private string name;

        private PmLINInterfaces availableInterfaces;
        private PmLINOfflineConfiguration offlineConfiguration;

        /// <summary>
        /// LIN interface vendor class that stores the vendor specific collections.
        /// </summary>
        /// <param name="linInterfaceSelection">The PmLINInterfaceSelection object.</param>
        /// <param name="name">Name of the vendor.</param>
        public PmLINInterfaceVendor(PmLINInterfaceSelection linInterfaceSelection, string name)
        {
            // This must be assigned before the offline configuration is built, because that
            // constructor receives it.
            this.linInterfaceSelection = linInterfaceSelection;
            this.name = name;

            availableInterfaces = new PmLINInterfaces();
            // The offline configuration is created with this vendor as its owner, and it exists
            // for the vendor's whole lifetime.
            offlineConfiguration = new PmLINOfflineConfiguration(this.linInterfaceSelection, this);
        }

        #region Interface management methods

        /// <summary>
        /// Adds the given interface.
        /// </summary>
        /// <param name="name">The name of the interface.</param>
        /// <param name="serialNumber">The serial number of the interface.</param>
        /// <returns>The created interface.</returns>
        public PmLINInterface AddInterface(string name, string serialNumber)
        {
            // Duplicate serial numbers are not rejected. Later lookups by serial number find only
            // the first entry.
            PmLINInterface newInterface = new PmLINInterface(linInterfaceSelection, this, name, serialNumber);
            availableInterfaces.AddInterface(newInterface);

            return newInterface;
        }

        /// <summary>
        /// Inserts an interface into the available interface collection
        /// </summary>
        /// <param name="name">The name of the interface.</param>
        /// <param name="serialNumber">The serial number of the interface.</param>
        /// <param name="index">The index, the interface should be inserted ( 0 based ).</param>
        /// <returns>The created interface.</returns>
        public PmLINInterface InsertInterface(string name, string serialNumber, int index)
        {
            PmLINInterface newInterface = new PmLINInterface(linInterfaceSelection, this, name, serialNumber);
            // An out-of-range index appends at the end; see PmLINInterfaces.InsertInterface.
            availableInterfaces.InsertInterface(newInterface, index);

            return newInterface;
        }

        /// <summary>
        /// Returns all interfaces accociated with this vendor.
        /// </summary>
        /// <returns>The available interfaces.</returns>
        public PmLINInterfaces GetAllInterfaces()
        {
            return availableInterfaces;
        }

        /// <summary>
        /// Returns the interface with the given serial number.
        /// </summary>
        /// <param name="serialNumber">The unique serial number of the interface that shall be returned.</param>
        /// <returns>The interface object.</returns>
        public PmLINInterface GetInterface(string serialNumber)
        {
            // Returns null when no interface has this serial number.
            return availableInterfaces.GetInterface(serialNumber);
        }

        /// <summary>
        /// Remove the specified Interface from the collection.
        /// </summary>
        /// <param name="serialNumber">The unique serial number of the interface that shall be removed.</param>
        public void DeleteInterface(string serialNumber)
        {
            availableInterfaces.DeleteInterface(serialNumber);
        }

        /// <summary>
        /// Returns the offline configuration information associated with the vendor.
        /// </summary>
        /// <returns>The offline configuration.</returns>
        public PmLINOfflineConfiguration GetOfflineConfiguration()
        {
            return offlineConfiguration;
        }

        #endregion

        #region public static methods

        /// <summary>
        /// Returns a formatted string that shall be used within visual user interfaces ( e.g. ControlDesk ).
        /// </summary>
        /// <param name="name">The name of the vendor.</param>
        /// <returns>The string representation.</returns>
        public static string GetStringRepresentation(string name)
        {
            // Currently the vendor name unchanged; ToString goes through here so that the UI text
            // and the display text stay in one place.
            return name;
        }

        #endregion

        #region overrides

        /// <summary>
        /// Returns the string representation of this object.
        /// </summary>
        /// <returns>The string representation.</returns>
        public override string ToString()
        {
            return GetStringRepresentation(name);
        }

        /// <summary>
        /// Returns the name of the vendor.
        /// </summary>
        public override string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Returns the collection with all available interface of this vendor.
        /// </summary>
        public PmLINInterfaces AvailableInterfaces
        {
            get { return availableInterfaces; }
        }

        /// <summary>
        /// Returns the collection with all offline configuration information of this vendor.
        /// </summary>
        public PmLINOfflineConfiguration OfflineConfiguration
        {
            get { return offlineConfiguration; }
        }

        #region base overrides

        /// <summary>
        /// Returns the parent object ( PmLINInterfaceSelection ).
        /// </summary>
        public override InterfaceSelectionRoot ParentInterfaceSelection
        {
            // The base class reaches the selection root through this override.
            get { return linInterfaceSelection; }
        }

        /// <summary>
        /// Returns the interfaces of the vendor.
        /// </summary>
        protected override IReadOnlyList<InterfaceSelectionInterface> ChildInterfaces
        {
            // Exposes the available interfaces to the base class as its read-only child list.
            get { return AvailableInterfaces; }
        }

        /// <summary>
        /// Returns the offline configuration container of the vendor.
        /// </summary>
        protected override InterfaceSelectionOfflineConfiguration VendorOfflineConfiguration
        {
            get { return OfflineConfiguration; }
        }

        #endregion

        #endregion
    }
}
