namespace torneTec.PlatformObjects.LIN
{
  using System;
  using torneTec.PlatformObjects;
  using torneTec.PlatformObjects.Common;
  using torneTec.Visualization;
  using torneTec.Visualization.PropertyGrid;

  /// <summary>
  /// Defines an IP Address list item for DSLINSearchAttributesIpAddressList.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.Runtime.InteropServices.Guid("D3269155-B813-4286-9AA5-BF657D4A9024")]
  public class DSLINSearchAttributesIpAddressListItem
  {
    /// <summary>
    /// IPAddress of DSLINSearchAttributesIpAddressListItem.
    /// </summary>
    private string ipAddress;

    /// <summary>
    /// Parent of DSLINSearchAttributesIpAddressListItem.
    /// </summary>
    private DSLINSearchAttributesIpAddressList parentList;

    /// <summary>
    /// Initializes a new instance of the DSLINSearchAttributesIpAddressListItem class.
    /// Sets the parent list and the IP address.
    /// </summary>
    /// <param name="ipAddress">IP address of the device.</param>
    /// <param name="parentList">The parent list.</param>
    public DSLINSearchAttributesIpAddressListItem(string ipAddress, DSLINSearchAttributesIpAddressList parentList)
    {
      // The address is stored as given, without the trimming and IPv4 check that the setter
      // applies.
      this.ipAddress = ipAddress;
      // The parent list is kept so that every accepted edit can be written back through it.
      this.parentList = parentList;
    }

    /// <summary>
    /// Gets or sets the IP address. 
    /// </summary>
    [LocalizableDisplayName("IDS_DISPLAY_NAME_LINInterfaceSelection_SearchAttributes_IpAddress", "torneTec.PlatformObjects.LIN.Properties.LinResources", "torneTec.Platform.LINDeviceExtension")]
    [LocalizableDescription("IDS_DESCRIPTION_LINInterfaceSelection_SearchAttributes_IpAddress", "torneTec.PlatformObjects.LIN.Properties.LinResources", "torneTec.Platform.LINDeviceExtension")]
    [HelpID(0x030271F2)]
    public string IpAddress
    {
        get
        {
            return this.ipAddress;
        }

        set
        {
            string ip;
            if (InterfaceSearchAttributesBase.TryGetIPv4Address(value.Trim(), out ip))
            {
                // Only a value that passes the IPv4 check replaces the stored address; on failure
                // the old address stays and nothing is written back.
                this.ipAddress = ip;
                // The write-back runs after the field is updated, so the parent list stores the
                // new address.
                this.parentList.WriteToDeviceProperty();
            }
        }
      }

    /// <summary>
    /// Function for wanted string representation for DSLINSearchAttributesIpAddressListItem.
    /// </summary>
    /// <returns>Empty string.</returns>
    public override string ToString()
    {
      // An empty string keeps the item from showing a type name or address text as its display
      // string.
      return string.Empty;
    }
  }
}
