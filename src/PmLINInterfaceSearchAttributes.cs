using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformObjects.Common.Resources;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.PlatformObjects.LIN
{
    /// <summary>
    /// The search attributes of the LIN interface selection: the IP addresses of LIN devices
    /// that are searched in a network.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IPmLINInterfaceSearchAttributes))]
    [Guid("0B6E2A71-3F84-4D95-B2C6-8E1A7D40F9C3")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class PmLINInterfaceSearchAttributes : IPmLINInterfaceSearchAttributes
    {
        private PmLINInterfaceSelection interfaceSelection;
        private DSLINSearchAttributesIpAddressList ipAddressList;

        /// <summary>
        /// Creates a new PmLINInterfaceSearchAttributes instance
        /// </summary>
        /// <param name="interfaceSelection">The interface selection the attributes belong to.</param>
        public PmLINInterfaceSearchAttributes(PmLINInterfaceSelection interfaceSelection)
        {
            this.interfaceSelection = interfaceSelection;
            this.ipAddressList = new DSLINSearchAttributesIpAddressList(interfaceSelection);
        }

        /// <summary>
        /// The IP addresses as stored in the device property
        /// </summary>
        [Browsable(false)]
        public string[] IPAddressesArray
        {
            get
            {
                List<string> ipAddresses;
                if (!interfaceSelection.ReadSearchAttributes_IpAddresses(out ipAddresses))
                {
                    throw new COMException(CommonResources.IDS_EXCEPT_PROP_READ_ERROR);
                }
                return ipAddresses.ToArray();
            }
            set
            {
                if (!interfaceSelection.WriteSearchAttributes_IpAddresses(new List<string>(value)))
                {
                    throw new COMException(CommonResources.IDS_EXCEPT_PROP_WRITE_ERROR);
                }
            }
        }

        /// <summary>
        /// The IP addresses as shown in the property grid
        /// </summary>
        [LocalizableDisplayName("IDS_DISPLAY_NAME_LINInterfaceSelection_SearchAttributes_IpAddresses", PmLINSettings.ResourcesNamespace, PmLINSettings.ResourcesAssembly)]
        [LocalizableDescription("IDS_DESCRIPTION_LINInterfaceSelection_SearchAttributes_IpAddresses", PmLINSettings.ResourcesNamespace, PmLINSettings.ResourcesAssembly)]
        public DSLINSearchAttributesIpAddressList IpAddresses
        {
            get
            {
                ipAddressList.ReadFromDeviceProperty();
                return ipAddressList;
            }
        }
    }
}
