/*
 * Keeps track of which LIN channel a device uses and exposes that choice through a COM interface.
 * Each explicit COM member moves the call onto the invoker's thread, sets the automation flag, and
 * passes it to the public member of the same name. UpdateAvailableChannelsAndCurrentSelection asks
 * the device for its channels, prunes vendors, interfaces and channels it no longer reports, and
 * inserts new ones in reported order. The selection itself is stored in device properties read and
 * written through the platform. While the platform is disconnected, those properties are read
 * under a "__ForConnect"-suffixed name. The same data feeds the base selection control through the
 * abstract overrides at the end.
 */
extern alias DSPACEPMI;

using System;
using System.Collections.Generic;
using System.Runtime;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformObjects.Common;
using torneTec.PlatformObjects.Common.Resources;
using torneTec.PlatformObjects.Controls.InterfaceSelectionControl.BaseImplementation;
using DSPACEPMI::torneTec.InterfaceDefinitions.CDNGPlatformManagement.HardwareInterface;
using torneTec.ControlDesk.Devices.LIN;
using torneTec.PlatformObjects.CAN.Resources;
using System.Windows.Forms;
using torneTec.PlatformObjects.LIN.Properties;
using torneTec.PlatformObjects.Common.Inheritance;
using torneTec.PlatformObjects.CAN;

namespace torneTec.PlatformObjects.LIN
{
  /// <summary>
  /// The explicit IPmLINInterfaceSelection members are the COM entry points. The public members
  /// with the same names hold the logic and are also used directly by the control base class and by
  /// helper objects.
  /// </summary>
  [ComVisible(true)]
  [ComDefaultInterface(typeof(IPmLINInterfaceSelection))]
  [Guid("B7B5C642-8729-46E8-A0DC-F4EC3D7184E6")]
  public class PmLINInterfaceSelection : InterfaceSelectionRoot, IPmLINInterfaceSelection
  {
    /// <summary>
    /// Device property names. Read paths append DevPropExtensionForConnect to the selection names
    /// when the platform is disconnected, so LINInterface_VendorName is read as
    /// LINInterface_VendorName__ForConnect; write paths always use the plain name.
    /// </summary>
    private const string DevPropInheritanceEnabled = "InheritanceEnabled"; 
    private const string DevPropIpAddressInheritanceEnabled = "IPAddressEnabled";
    private const string DevPropSearchAttributesIpAddresses = "LINInterface_SearchAttributes_IpAddresses";
    private const string DevPropAutomaticAssignment = "LINInterface_AutomaticAssignment";
    private const string DevPropOfflineConfiguration = "LINInterface_OfflineConfiguration";
    private const string DevPropVendorName = "LINInterface_VendorName";
    private const string DevPropInterfaceName = "LINInterface_InterfaceName";
    private const string DevPropChannelIdentifier = "LINInterface_ChannelIdentifier";
    private const string DevPropInterfaceSerialNumber = "LINInterface_InterfaceSerialNumber";
    private const string DevPropExtensionForConnect = "__ForConnect";
    public const string ResourcesNamespace = "torneTec.PlatformObjects.LIN.Properties.LinResources";
    public const string ResourcesAssembly = "torneTec.Platform.LINDeviceExtension";

    /// <summary>
    /// The base control shows a single column, with its caption taken from the CAN resources and
    /// bound to "SerialNumber".
    /// </summary>
    private readonly List<InterfaceSelectionColumn> columns = new List<InterfaceSelectionColumn> {
        new InterfaceSelectionColumn(
          CanResources.CANInterfaceSelectionControl_SerialNumberColumnCaption,
          "SerialNumber"
        )
      };

    /// <summary>
    ///   Gets or sets a value indicating whether the automatic assignment is active.
    /// </summary>
    bool IPmLINInterfaceSelection.AutomaticAssignment
    {
      get
      {
        // Off the invoker's thread, the wrapper calls this same explicit member again through
        // m_STAInvoker, and the real work happens in the else branch of that call.
        if (m_STAInvoker.InvokeRequired)
        {
          STAInvoker.STACallWrapper<bool> call = new STAInvoker.STACallWrapper<bool>(
            () => (this as IPmLINInterfaceSelection).AutomaticAssignment);
          return m_STAInvoker.Call(call);
        }
        else
        {
          // While this flag is held, AutomationFlag.IsAutomated is true, so the public setter and
          // helpers take their automation paths: it auto-selects a channel when disabling and
          // throws on invalid input.
          using (new AutomationFlag(true))
          { return AutomaticAssignment; }
        }
      }
      set
      {
        if (m_STAInvoker.InvokeRequired)
        {
          STAInvoker.STACallWrapperVoid<bool> call = new STAInvoker.STACallWrapperVoid<bool>(
            newValue => (this as IPmLINInterfaceSelection).AutomaticAssignment = newValue);
          m_STAInvoker.Call(call, value);
        }
        else
        {
          using (new AutomationFlag(true))
          {
            // The AppDomain slot can veto configuration. Only a two-element array whose first item
            // is the boolean false and whose second is a string blocks the write, and that string
            // becomes the exception message. A missing slot, any other length, or true lets the
            // write proceed.
            object[] automationConfigInfo = AppDomain.CurrentDomain.GetData(
              "torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
            if (automationConfigInfo != null
              && automationConfigInfo.Length == 2
              && automationConfigInfo[0] is bool
              && ((bool)automationConfigInfo[0]) == false
              && (automationConfigInfo[1] as string) != null)
            {
              throw new InvalidOperationException((string)(automationConfigInfo[1]));
            }
            AutomaticAssignment = value;
          }
        }
      }
    }

    /// <summary>
    ///   Gets all available LIN channels for connection, independent of the current configuration (manual or automatic).
    /// </summary>
    IPmLINChannels IPmLINInterfaceSelection.AvailableChannels
    {
      get
      {
        if (m_STAInvoker.InvokeRequired)
        {
          STAInvoker.STACallWrapper<IPmLINChannels> call = new STAInvoker.STACallWrapper<IPmLINChannels>(
            () => (this as IPmLINInterfaceSelection).AvailableChannels);
          return m_STAInvoker.Call(call);
        }
        else
        {
          // Each read rebuilds a flat channel collection from the current vendor tree, so results
          // reflect the last update call.
          using (new AutomationFlag(true))
          { return AvailableChannels; }
        }
      }
    }

    /// <summary>
    ///   Gets the device-sensitive set of Ip-addresses.
    /// </summary>
    IPmLINInterfaceSearchAttributes IPmLINInterfaceSelection.InterfaceSearchAttributes
    {
      get
      {
        if (m_STAInvoker.InvokeRequired)
        {
          STAInvoker.STACallWrapper<IPmLINInterfaceSearchAttributes> call = new STAInvoker.STACallWrapper<IPmLINInterfaceSearchAttributes>(
            () => (this as IPmLINInterfaceSelection).InterfaceSearchAttributes);
          return m_STAInvoker.Call(call);
        }
        else
        {
          using (new AutomationFlag(true))
          { return InterfaceSearchAttributes; }
        }
      }
    }

    /// <summary>
    ///   Gets the status of the current selection (channel, offline configiguration).
    /// </summary>
    IPmLINSelectedChannel IPmLINInterfaceSelection.SelectedChannel
    {
      get
      {
        if (m_STAInvoker.InvokeRequired)
        {
          STAInvoker.STACallWrapper<IPmLINSelectedChannel> call = new STAInvoker.STACallWrapper<IPmLINSelectedChannel>(
            () => (this as IPmLINInterfaceSelection).SelectedChannel);
          return m_STAInvoker.Call(call);
        }
        else
        {
          using (new AutomationFlag(true))
          { return SelectedChannel; }
        }
      }
    }

    /// <summary>
    ///   Gets the collection of interface vendors supported by the device (communication interface manufacturer). 
    /// </summary>
    IPmLINInterfaceVendors IPmLINInterfaceSelection.Vendors
    {
      get
      {
        if (m_STAInvoker.InvokeRequired)
        {
          STAInvoker.STACallWrapper<IPmLINInterfaceVendors> call = new STAInvoker.STACallWrapper<IPmLINInterfaceVendors>(
            () => (this as IPmLINInterfaceSelection).Vendors);
          return m_STAInvoker.Call(call);
        }
        else
        {
          using (new AutomationFlag(true))
          { return Vendors; }
        }
      }
    }

    #region DataMemberAndConstructor

    /// <summary>
    /// Used only by the explicit COM members to decide whether a call must be marshalled.
    /// </summary>
    private STAInvoker m_STAInvoker = new STAInvoker();
    /// <summary>
    /// The source of the device object, device properties, connection state and error handling
    /// (HandleStack) used throughout.
    /// </summary>
    private DeviceExtensionBase platform;
    /// <summary>
    /// The search attributes, vendors and current selection are created once in the constructor.
    /// The search attributes and selection receive this instance so they can call back into the
    /// property APIs.
    /// </summary>
    private PmLINInterfaceSearchAttributes searchAttributes;
    private PmLINInterfaceVendors vendors;
    private PmLINSelectedChannel currentSelection;

    /// <summary>
    ///   Initializes an instance of the <see cref="PmLINInterfaceSelection" /> class.
    /// </summary>
    /// <param name="platform">The platform.</param>
    public PmLINInterfaceSelection(DeviceExtensionBase platform)
    {
      this.platform = platform;
      this.searchAttributes = new PmLINInterfaceSearchAttributes(this);
      this.vendors = new PmLINInterfaceVendors();
      this.currentSelection = new PmLINSelectedChannel(this);
    }
    #endregion DataMemberAndConstructor

    /// <summary>
    ///   Gets the platform this interface selection is used for.
    /// </summary>
    /// <returns>The platform behind this interface selection.</returns>
    public DeviceExtensionBase GetPlatform()
    {
      return platform;
    }


    /// <summary>
    /// Appends a vendor at the end. The update path uses InsertVendor instead, to keep the device's
    /// reported order.
    /// </summary>
    public PmLINInterfaceVendor AddVendor(string name)
    {
      PmLINInterfaceVendor newVendor = new PmLINInterfaceVendor(this, name);
      vendors.AddVendor(newVendor);
      return newVendor;
    }

    /// <summary>
    /// Places the new vendor at index. UpdateAvailableChannelsAndCurrentSelection passes the
    /// vendor's position in the device's vendor-name list.
    /// </summary>
    public PmLINInterfaceVendor InsertVendor(string name, int index)
    {
      PmLINInterfaceVendor newVendor = new PmLINInterfaceVendor(this, name);
      vendors.InsertVendor(newVendor, index);
      return newVendor;
    }

    public PmLINInterfaceVendors GetAllVendors()
    {
      return vendors;
    }

    public PmLINInterfaceVendor GetVendor(string name)
    {
      return vendors.GetVendor(name);
    }

    public void DeleteVendor(string name)
    {
      vendors.DeleteVendor(name);
    }

    /// <summary>
    /// Flattens the tree in vendor order, then interface order, then channel order, into a new
    /// collection on every call.
    /// </summary>
    public PmLINChannels GetAllAvailableChannels()
    {
      PmLINChannels allAvailableChannels = new PmLINChannels();
      foreach (object vendorObj in GetAllVendors())
      {
        PmLINInterfaceVendor vendor = vendorObj as PmLINInterfaceVendor;
        foreach (object interfaceObj in vendor.GetAllInterfaces())
        {
          PmLINInterface interf = interfaceObj as PmLINInterface;
          foreach (PmLINChannel channel in interf.GetAllChannels())
          {
            allAvailableChannels.AddChannel(channel);
          }
        }
      }
      return allAvailableChannels;
    }

    /// <summary>
    /// Prunes the tree in three passes: vendors not reported, then interfaces whose serial number
    /// has no reported channel for that vendor, then channels not reported for that vendor and
    /// serial. Interfaces are matched by serial number only, not by interface name.
    /// </summary>
    private void DeleteObsoleteChannels(List<string> availableVendorNames, List<LINChannelIdentity> availableChannels)
    {
      PmLINInterfaceVendors existingVendors = GetAllVendors();

      // Names are collected first and deleted afterwards, so the vendor collection is not changed
      // while it is being enumerated; the Contains check keeps each name once.
      List<string> vendorsToDelete = new List<string>();
      foreach (PmLINInterfaceVendor vendor in existingVendors)
      {
        if (!availableVendorNames.Contains(vendor.Name))
        {
          if (!vendorsToDelete.Contains(vendor.Name))
            vendorsToDelete.Add(vendor.Name);
        }
      }

      foreach (string vendorName in vendorsToDelete)
      {
        DeleteVendor(vendorName);
      }

      // second step 
      foreach (PmLINInterfaceVendor vendor in GetAllVendors())
      {
        List<string> interfacesToStay = new List<string>();
        foreach (LINChannelIdentity availableChannel in availableChannels)
        {
          if (vendor.Name == availableChannel.VendorName)
          {
            if (!interfacesToStay.Contains(availableChannel.InterfaceSerialNumber))
              interfacesToStay.Add(availableChannel.InterfaceSerialNumber);
          }
        }
        PmLINInterfaces includedInterfaces = vendor.GetAllInterfaces();


        List<string> interfacesToDelete = new List<string>();
        foreach (PmLINInterface interf in includedInterfaces)
        {
          if (!interfacesToStay.Contains(interf.SerialNumber))
          {
            if (!interfacesToDelete.Contains(interf.SerialNumber))
              interfacesToDelete.Add(interf.SerialNumber);
          }
        }
        foreach (string serialNumber in interfacesToDelete)
        {
          vendor.DeleteInterface(serialNumber);
        }



        // third step 
        foreach (PmLINInterface interf in vendor.GetAllInterfaces())
        {
          List<string> channelsToStay = new List<string>();
          foreach (LINChannelIdentity availableChannel in availableChannels)
          {
            if (vendor.Name == availableChannel.VendorName)
            {
              if (interf.SerialNumber == availableChannel.InterfaceSerialNumber)
              {
                if (!channelsToStay.Contains(availableChannel.ChannelIdentifier))
                  channelsToStay.Add(availableChannel.ChannelIdentifier);
              }
            }
          }
          PmLINChannels includedChannels = interf.GetAllChannels();
          List<string> channelsToDelete = new List<string>();
          foreach (PmLINChannel channel in includedChannels)
          {
            if (!channelsToStay.Contains(channel.ControllerIdentifier))
              if (!channelsToDelete.Contains(channel.ControllerIdentifier))
                channelsToDelete.Add(channel.ControllerIdentifier);
          }
          foreach (string channelIdentifier in channelsToDelete)
          {
            interf.DeleteChannel(channelIdentifier);
          }

        }

      }


    }

    /// <summary>
    /// Updates the set of available LIN channels in a manual configuration
    /// according to the physical situation at the calling time.
    /// 
    /// </summary>
    public LINSelectedChannelIdentity UpdateAvailableChannelsAndCurrentSelection(string optionalSearchAttribute_IpAddress = null)
    {
      // Runs before the device type is checked, so it happens even when the method later throws
      // for a non-LIN device.
      InheritanceHelpers.AddIPaddressesForBAM(this.platform);

      LINSelectedChannelIdentity currentSelection;


      // read available channels and write them to the data structure
      if (this.GetPlatform().Device is ILinPlatformBase)
      {
        string[] availableVendorNames = null;
        object[] availableChannelsObject = null;


        List<string> vendorNames = new List<string>();
        List<LINChannelIdentity> availableChannels = new List<LINChannelIdentity>();

        Dictionary<string, List<string>> vendorInterfaceCombinations = new Dictionary<string, List<string>>();
        Dictionary<string, int> vendorCounter = new Dictionary<string, int>();

        // A null search attribute is sent as an empty string. On a non-zero return code,
        // HandleStack gets the code. If HandleStack returns, both lists stay empty and the pruning
        // below deletes every vendor.
        Int32 returnCode = (this.GetPlatform().Device as ILinPlatformBase).LINPlatformBase_GetAvailableChannels(ref availableVendorNames, ref availableChannelsObject, optionalSearchAttribute_IpAddress ?? string.Empty);

        if (returnCode != 0)
        {
          this.GetPlatform().HandleStack(returnCode);
        }
        else
        {
          if (availableVendorNames != null)
            vendorNames.AddRange(availableVendorNames);

          if (availableChannelsObject != null)
          {
            foreach (object obj in availableChannelsObject)
            {
              // Each entry is a five-element object array holding vendor name, interface name,
              // serial number, channel identifier and uint capabilities. Null entries are skipped,
              // and items of any other type make the casts throw.
              object[] channelEntry = (object[])obj;

              if (channelEntry != null)
              {
                LINChannelIdentity channelIdentity = new LINChannelIdentity();
                channelIdentity.VendorName = (string)channelEntry[0];
                channelIdentity.InterfaceName = (string)channelEntry[1];
                channelIdentity.InterfaceSerialNumber = (string)channelEntry[2];
                channelIdentity.ChannelIdentifier = (string)channelEntry[3];
                channelIdentity.ChannelCapabilities = (uint)channelEntry[4];
                availableChannels.Add(channelIdentity);
              }
            }
          }
        }

        // delete obsolete entries
        this.DeleteObsoleteChannels(vendorNames, availableChannels);

        // write available channels to the structure 
        for (int vendorIdx = 0; vendorIdx < vendorNames.Count; vendorIdx++)
        {
          PmLINInterfaceVendor vendor = GetVendor(vendorNames[vendorIdx]);

          if (vendor == null)
          {
            vendor = this.InsertVendor(vendorNames[vendorIdx], vendorIdx);
          }
        }
        foreach (LINChannelIdentity availableChannelIdentity in availableChannels)
        {
          PmLINInterfaceVendor vendor = this.GetVendor(availableChannelIdentity.VendorName);

          if (vendor != null)
          {
            string vendorName = vendor.Name;
            // The combined key vendor_interfaceName_serial is tracked in two ways.
            // vendorInterfaceCombinations holds each vendor's distinct keys in first-seen order,
            // so Count - 1 is the index for a newly seen interface. vendorCounter counts entries
            // per key starting at 0, which gives the channel's index within its interface. For
            // reported (V,IF,S1,a), (V,IF,S1,b), (V,IF,S2,a): S1 is inserted at 0, a at 0, b at 1,
            // then S2 at 1 and its a at 0.
            string combinedInterfaceName = String.Format("{0}_{1}_{2}", vendor.Name, availableChannelIdentity.InterfaceName, availableChannelIdentity.InterfaceSerialNumber);
            if (!vendorInterfaceCombinations.ContainsKey(vendorName))
            {
              vendorInterfaceCombinations.Add(vendorName, new List<string> {combinedInterfaceName});
            }
            else
            {
              if(!vendorInterfaceCombinations[vendorName].Contains(combinedInterfaceName))
                vendorInterfaceCombinations[vendorName].Add(combinedInterfaceName);
            }

            if (!vendorCounter.ContainsKey(combinedInterfaceName))
            {
              vendorCounter.Add(combinedInterfaceName, 0);
            }
            else
            {
              vendorCounter[combinedInterfaceName]++;
            }

            // Lookup is by serial number, so an interface already in the tree is reused and not
            // repositioned; the computed index only matters on insertion.
            PmLINInterface linInterface = vendor.GetInterface(availableChannelIdentity.InterfaceSerialNumber);
            if (linInterface == null)
            {
              linInterface = vendor.InsertInterface(availableChannelIdentity.InterfaceName, availableChannelIdentity.InterfaceSerialNumber, vendorInterfaceCombinations[vendorName].Count - 1);
            }
            PmLINChannel channel = linInterface.GetChannel(availableChannelIdentity.ChannelIdentifier);


            if (channel == null)
            {
              channel = linInterface.InsertChannel(availableChannelIdentity.ChannelIdentifier, availableChannelIdentity.ChannelCapabilities, vendorCounter[combinedInterfaceName]);
            }
          }
        }

      }
      else
      {
        // A device that does not implement ILinPlatformBase ends the update with this exception,
        // before the selection is read.
        throw new NullReferenceException();
      }            

      // In a manual, offline selection, the stored serial number and channel identifier are copied
      // into that vendor's offline configuration, so it shows the saved values. If the vendor is
      // no longer in the tree, nothing is copied. An unreadable selection throws instead of
      // returning partial data.
      if (ReadSelectedChannel(out currentSelection))
      {
        if (!currentSelection.AutomaticAssignment)
        {
          if (currentSelection.OfflineConfiguration)
          {
            PmLINInterfaceVendor vendor = GetVendor(currentSelection.Channel.VendorName);
            if (vendor != null)
            {
              PmLINOfflineConfiguration offlineConfiguration
                  = vendor.GetOfflineConfiguration();
              offlineConfiguration.SetUserIdentifier(currentSelection.Channel.InterfaceSerialNumber);
              offlineConfiguration.SetChannelIdentifier(currentSelection.Channel.ChannelIdentifier);
            }
          }
        }
      }
      else
      {
        throw new COMException(CommonResources.IDS_EXCEPT_PROP_READ_ERROR);
      }
      return currentSelection;
    }

    /// <summary>
    ///   Gets the LIN channel that is currently selected as an easyly readable atring
    /// </summary>
    /// <returns>The string representation.</returns>
    public string GetSelectedChannelStringRepresentation()
    {
      // Automatic assignment takes precedence over offline configuration, which takes precedence
      // over a concrete channel, shown as "vendor, interface, channel" from the static
      // GetStringRepresentation helpers.
      LINSelectedChannelIdentity currentSelection;
      string selectedChannelStringRepresentation;
      if (ReadSelectedChannel(out currentSelection))
      {
        if (currentSelection.AutomaticAssignment)
        {
          selectedChannelStringRepresentation = LinResources.IDS_LINInterfaceSelectionControl_AutomaticAssignmentCheckboxText;
        }
        else if (currentSelection.OfflineConfiguration)
        {
          selectedChannelStringRepresentation = PmLINOfflineConfiguration.GetStringRepresentation(
            currentSelection.Channel.VendorName,
            currentSelection.Channel.InterfaceSerialNumber,
            currentSelection.Channel.ChannelIdentifier);
        }
        else
        {
          selectedChannelStringRepresentation = string.Format(
            "{0}, {1}, {2}",
            PmLINInterfaceVendor.GetStringRepresentation(currentSelection.Channel.VendorName),
            PmLINInterface.GetStringRepresentation(
              currentSelection.Channel.VendorName,
              currentSelection.Channel.InterfaceName,
              currentSelection.Channel.InterfaceSerialNumber),
            PmLINChannel.GetStringRepresentation(currentSelection.Channel.ChannelIdentifier));
        }
      }
      else
      {
        throw new COMException(CommonResources.IDS_EXCEPT_PROP_READ_ERROR);
      }
      return selectedChannelStringRepresentation;
    }

    #region Methods of System.Object

    /// <summary>
    ///   Creates a easily readable string representation of the current selected LIN channel. 
    /// </summary>
    /// <returns>
    ///   A string.
    /// </returns>
    public override string ToString()
    {
      // Throws a COMException when the selection properties cannot be read, because it goes
      // through GetSelectedChannelStringRepresentation.
      return GetSelectedChannelStringRepresentation();
    }
    #endregion Methods of System.Object


    #region Device Property APIs

    /// <summary>
    /// Asks the device to refresh its LIN interface view after selection writes. A non-zero return
    /// code goes to HandleStack, and a non-LIN device throws NullReferenceException.
    /// </summary>
    private void UpdateLINInterfaceView()
    {
      ILinPlatformBase iLINPlatBase = this.GetPlatform().Device as ILinPlatformBase;
      if (iLINPlatBase != null)
      {
        int returnCode = iLINPlatBase.LINPlatformBase_UpdateLINInterfaceView();
        if (returnCode != 0)
        {
          this.GetPlatform().HandleStack(returnCode);
        }
      }
      else
      {
        throw new NullReferenceException();
      }
    }

    /// <summary>
    /// Gets the IP Address inheritance setting of the device.
    /// </summary>
    /// <value><c>true</c> if [ip address inheritance enabled]; otherwise, <c>false</c>.</value>
    public bool IpAddressInheritanceEnabled
    {
      // True only when both the general inheritance property and the IP-address inheritance
      // property are non-zero; the second is read only if the first is non-zero. Both values are
      // cast to int, and a read failure of either throws a COMException.
      get
      {
        object objIpAddressInheritanceEnabled;
        bool ret;
        if (platform.GetDevicePropertyValue(DevPropInheritanceEnabled, out objIpAddressInheritanceEnabled))
        {
          ret = ((int)objIpAddressInheritanceEnabled != 0);
          if (ret)
          {
            if (platform.GetDevicePropertyValue(DevPropIpAddressInheritanceEnabled, out objIpAddressInheritanceEnabled))
            {
              ret = ((int)objIpAddressInheritanceEnabled != 0);
            }
            else
            {
              throw new COMException(CommonResources.IDS_EXCEPT_PROP_READ_ERROR);
            }
          }
        }
        else
        {
          throw new COMException(CommonResources.IDS_EXCEPT_PROP_READ_ERROR);
        }
        return ret;
      }
    }

    /// <summary>
    /// Reads the ip addresses that are included in the LIN device properties "LINInterface_SearchAttributes_IpAddresses".
    /// The value is provided as trimmed strings for each detected valid ip address.
    /// </summary>
    /// <param name="ipAddresses">[OUT] The list of ip addresses that were submitted through the device property.</param>
    /// <returns><c>false</c> upon read access error for the device property, and otherwise <c>true</c></returns>
    public bool ReadSearchAttributes_IpAddresses(out List<string> ipAddresses)
    {
      // The list is empty rather than null when the property cannot be read.
      ipAddresses = new List<string>();
      Object objIpAddressesDevProp;
      bool ret = platform.GetDevicePropertyValue(DevPropSearchAttributesIpAddresses, out objIpAddressesDevProp);
      if (ret)
      {
        string strIpAddresses = (string)objIpAddressesDevProp;
        // The stored value is '|'-separated. Each piece is trimmed, and only pieces accepted by
        // TryGetIPv4Address are kept, in the form that method returns. Others are dropped
        // silently, so "a | | b" yields at most two entries.
        foreach (string strIpAddress in strIpAddresses.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
        {
          string trimmedIpAddress = strIpAddress.Trim();
          string fixedIpAddress;

          if (!string.IsNullOrEmpty(trimmedIpAddress)
            && InterfaceSearchAttributesBase.TryGetIPv4Address(trimmedIpAddress, out fixedIpAddress))
          {// there should always be a valid one
            ipAddresses.Add(fixedIpAddress);
          }
        }// for each stored ip address

      }
      return ret;
    }

    /// <summary>
    /// Writes the handed over ip addresses into the LIN device property "LINInterface_SearchAttributes_IpAddresses".
    /// </summary>
    /// <param name="ipAddresses">The list of ip addresses that are to stored as "LINInterface_SearchAttributes_IpAddresses".</param>
    /// <returns><c>false</c> upon access state for the device proeprty, and otherwise <c>true</c></returns>
    /// <remarks>Invalid parameters, at least one invalid ip addres, are tolerated as long as not running in automation that
    /// consequently causes an exception.
    /// Invalid parameters are ignored during the write attempt.</remarks>
    public bool WriteSearchAttributes_IpAddresses(List<string> ipAddresses)
    {
      // Blank entries are ignored without being flagged, and invalid ones only set the flag.
      // Outside automation, the valid addresses are still written, and an empty or all-invalid
      // list writes an empty string.
      string combinedIpAddresses = string.Empty;
      bool containsInvalidIpAddress = false;

      foreach (string ipAddress in ipAddresses)
      {
        string trimmedIpAddress = ipAddress.Trim();
        if (!string.IsNullOrEmpty(trimmedIpAddress))
        {
          string fixedIpAddress = string.Empty;
          if (InterfaceSearchAttributesBase.TryGetIPv4Address(trimmedIpAddress, out fixedIpAddress))
          {
            combinedIpAddresses = IPAddressCombiner.Combine(combinedIpAddresses, fixedIpAddress);
          }
          else
          {
            containsInvalidIpAddress = true;
          }
        }
      }//for each ip addresss

      // Only under automation does an invalid address stop the write; the ArgumentException is
      // thrown before the property is touched.
      if (AutomationFlag.IsAutomated && containsInvalidIpAddress)
      {
        throw new ArgumentException();
      }

      return platform.SetDevicePropertyValue(DevPropSearchAttributesIpAddresses, combinedIpAddresses);
    }

    /// <summary>
    /// Reads the "__ForConnect" variant while disconnected. The out value stays false when the read
    /// fails, and a stored value is non-zero for true.
    /// </summary>
    public bool ReadAutomaticAssignment(out bool automaticAssignmentState)
    {
      automaticAssignmentState = false;// make compiler happy
      string devPropName = DevPropAutomaticAssignment;
      if (platform.ConnectionState == ConnectionState.Disconnected)
      {
        devPropName += DevPropExtensionForConnect;
      }
      Object automaticAssignmentObject;
      bool ret = platform.GetDevicePropertyValue(devPropName, out automaticAssignmentObject);
      if (ret)
      {
        automaticAssignmentState = (((int)automaticAssignmentObject) != 0);
      }
      return ret;
    }

    /// <summary>
    /// Stored as 1 or 0 under the unsuffixed name. The view refresh runs whenever it is requested,
    /// even if the write failed.
    /// </summary>
    public bool WriteAutomaticAssignment(bool automaticAssignmentState, bool updateInterfaceView)
    {
      int automaticAssignmentDword = automaticAssignmentState ? 1 : 0;
      bool ret = platform.SetDevicePropertyValue(DevPropAutomaticAssignment, automaticAssignmentDword);
      if (updateInterfaceView)
        UpdateLINInterfaceView();
      return ret;
    }

    /// <summary>
    /// Fields are read in a fixed order: automatic assignment, offline configuration, vendor,
    /// interface name, channel identifier, serial number. Each read runs only if all earlier ones
    /// succeeded, so after a failure the remaining fields keep their InitData values and false is
    /// returned.
    /// </summary>
    public bool ReadSelectedChannel(out LINSelectedChannelIdentity currentSelection)
    {
      LINSelectedChannelIdentity.InitData(out currentSelection);
      bool platformDisconnected = false;

      if (this.platform.ConnectionState == ConnectionState.Disconnected)
        platformDisconnected = true;

      bool automaticAssignment;
      bool ret = ReadAutomaticAssignment(out automaticAssignment);
      if (ret)
      {
        currentSelection.AutomaticAssignment = automaticAssignment;
      }

      if (ret)
      {
        string propertyName = DevPropOfflineConfiguration;
        if (platformDisconnected)
          propertyName += DevPropExtensionForConnect;
        Object offlineConfigurationState;
        ret = platform.GetDevicePropertyValue(propertyName, out offlineConfigurationState);
        if (ret)
        {
          currentSelection.OfflineConfiguration = (((int)offlineConfigurationState) != 0);
        }
      }
      if (ret)
      {
        string propertyName = DevPropVendorName;
        if (platformDisconnected)
          propertyName += DevPropExtensionForConnect;
        Object vendorName;
        ret = platform.GetDevicePropertyValue(propertyName, out vendorName);
        if (ret)
        {
          currentSelection.Channel.VendorName = (string)vendorName;
        }
      }
      if (ret)
      {
        string propertyName = DevPropInterfaceName;
        if (platformDisconnected)
          propertyName += DevPropExtensionForConnect;
        Object interfaceName;
        ret = platform.GetDevicePropertyValue(propertyName, out interfaceName);
        if (ret)
        {
          currentSelection.Channel.InterfaceName = (string)interfaceName;
        }
      }
      if (ret)
      {
        string propertyName = DevPropChannelIdentifier;
        if (platformDisconnected)
          propertyName += DevPropExtensionForConnect;

        Object channelIdentifier;
        ret = platform.GetDevicePropertyValue(propertyName, out channelIdentifier);
        if (ret)
        {
          currentSelection.Channel.ChannelIdentifier = (string)channelIdentifier;
        }
      }
      if (ret)
      {
        string propertyName = DevPropInterfaceSerialNumber;
        if (platformDisconnected)
          propertyName += DevPropExtensionForConnect;

        Object interfaceSerialNumber;
        ret = platform.GetDevicePropertyValue(propertyName, out interfaceSerialNumber);
        if (ret)
        {
          currentSelection.Channel.InterfaceSerialNumber = (string)interfaceSerialNumber;
        }
      }

      return ret;
    }

    /// <summary>
    /// Writes in the same order as ReadSelectedChannel and stops at the first failed write.
    /// WriteAutomaticAssignment is told not to refresh, so the single UpdateLINInterfaceView at the
    /// end runs once, whether or not the writes succeeded.
    /// </summary>
    public bool WriteSelectedChannel(LINSelectedChannelIdentity currentSelection)
    {
      Object val;
      bool ret = WriteAutomaticAssignment(currentSelection.AutomaticAssignment, false);
      if (ret)
      {
        val = (currentSelection.OfflineConfiguration ? 1 : 0);
        ret = platform.SetDevicePropertyValue(DevPropOfflineConfiguration, val);
      }
      if (ret)
      {
        val = currentSelection.Channel.VendorName;
        ret = platform.SetDevicePropertyValue(DevPropVendorName, val);
      }
      if (ret)
      {
        val = currentSelection.Channel.InterfaceName;
        ret = platform.SetDevicePropertyValue(DevPropInterfaceName, val);
      }
      if (ret)
      {
        val = currentSelection.Channel.ChannelIdentifier;
        ret = platform.SetDevicePropertyValue(DevPropChannelIdentifier, val);
      }
      if (ret)
      {
        val = currentSelection.Channel.InterfaceSerialNumber;
        ret = platform.SetDevicePropertyValue(DevPropInterfaceSerialNumber, val);
      }

      UpdateLINInterfaceView();

      return ret;
    }

    /// <summary>
    /// Forwards to the platform with the platform itself as the first argument and the given
    /// property name.
    /// </summary>
    public void UpdateXGridProperty(string interfacePropertyName)
    { 
      platform.Update(platform, interfacePropertyName);
    }

    #endregion Device Property APIs

    #region IPmLINInterfaceSelection Properties

    /// <summary>
    ///   Gets or sets a value indicating whether the automatic assignment is active.
    /// </summary>
    public override bool AutomaticAssignment
    {
      // Throws a COMException rather than returning a default when the property cannot be read.
      get
      {
        bool automaticAssignmentState;
        bool ret = ReadAutomaticAssignment(out automaticAssignmentState);
        if (!ret)
        {
          throw new COMException(CommonResources.IDS_EXCEPT_PROP_READ_ERROR);
        }
        return automaticAssignmentState;
      }
      set
      {
        // Checked before any refresh or write is attempted.
        platform.CheckDeviceStateDisconnected();

        // When automation disables automatic assignment, the tree is refreshed and the stored
        // selection is checked. It is incomplete if vendor, serial number or channel identifier is
        // empty, or if the interface name is empty for a non-offline selection. In that case the
        // first channel of the flattened list is selected. With no channels at all a COMException
        // is thrown and automatic assignment stays unchanged.
        if (AutomationFlag.IsAutomated && value == false)
        {
          LINSelectedChannelIdentity currentSelection = UpdateAvailableChannelsAndCurrentSelection();
          if (string.Empty == currentSelection.Channel.VendorName
            || string.Empty == currentSelection.Channel.InterfaceSerialNumber
            || string.Empty == currentSelection.Channel.ChannelIdentifier

            || (!currentSelection.OfflineConfiguration &&
                string.Empty == currentSelection.Channel.InterfaceName)
            )
          {
            // there is no setup at all - so we do a search and select the first possible channel

            PmLINChannels allChannels = GetAllAvailableChannels();
            if (0 < allChannels.Count)
            {
              allChannels.Item(0).Select();
            }
            else
            {
              throw new COMException(LinResources.IDS_EXCEPT_DeactivateAutoAssignmentError);
            }
          }
        }

        // Writes with a view refresh; a failed property write becomes a COMException.
        if (!WriteAutomaticAssignment(value, true))
        {
          throw new COMException(CommonResources.IDS_EXCEPT_PROP_WRITE_ERROR);
        }
        // Under automation, the property-grid entry "InterfaceSelectionForPropertyGrid" is updated
        // after the change.
        if (AutomationFlag.IsAutomated)
        {
          UpdateXGridProperty("InterfaceSelectionForPropertyGrid");
        }
      }
    }

    /// <summary>
    ///   Gets the device-sensitive set of Ip-addresses.
    /// </summary>
    public PmLINInterfaceSearchAttributes InterfaceSearchAttributes
    {
      get
      {
        return searchAttributes;
      }
    }

    /// <summary>
    ///   Gets all available LIN channels for connection, independent of the current configuration (manual or automatic).
    /// </summary>
    public PmLINChannels AvailableChannels
    {
      // Builds a new collection on every read, so changes to the returned collection do not alter
      // the vendor tree.
      get
      {
        return GetAllAvailableChannels();
      }
    }

    /// <summary>
    ///   Gets the collection of interface vendors supported by the device (communication interface manufacturer). 
    /// </summary>
    public PmLINInterfaceVendors Vendors
    {
      get
      {
        return vendors;
      }
    }

    /// <summary>
    ///   Gets the status of the current selection (channel, offline configiguration).
    /// </summary>
    public PmLINSelectedChannel SelectedChannel
    {
      get
      {
        return currentSelection;
      }
    }
    #endregion IPmLINInterfaceSelection Properties

    #region InterfaceSelectionControl abstract class implementation

    /// <summary>
    /// Hands the base control the single serial-number column defined above.
    /// </summary>
    protected override IReadOnlyList<InterfaceSelectionColumn> Columns =>
        this.columns;

    protected override IReadOnlyList<InterfaceSelectionVendor> ChildVendors =>
      this.Vendors;

    public override ProtocolType Protocol => ProtocolType.LIN;

    /// <summary>
    /// The base control reads the channel and offline configuration from the same
    /// PmLINSelectedChannel object that the COM SelectedChannel returns.
    /// </summary>
    protected override InterfaceSelectionChannel SelectedInterfaceChannel =>
        this.SelectedChannel.Channel;

    protected override InterfaceSelectionOfflineConfiguration SelectedOfflineConfiguration =>
        this.SelectedChannel.OfflineConfiguration;

    /// <summary>
    /// The search attributes are merged with IPAddressCombiner into one string. With no attributes
    /// this is an empty string, which reaches the device the same way a null argument does.
    /// </summary>
    protected override void UpdateAvailableInterfaces(params string[] searchAttributes)
    {
      string combinedSearchValue = string.Empty;
      foreach (string searchingAttribute in searchAttributes)
        combinedSearchValue = IPAddressCombiner.Combine(combinedSearchValue, searchingAttribute);

      this.UpdateAvailableChannelsAndCurrentSelection(combinedSearchValue);
    }

    /// <summary>
    /// Remote interfaces are disabled only when the platform is an InheritanceDeviceExtensionBase
    /// with both InheritanceEnabled and IPAddressEnabled true. A platform of any other type, or
    /// either setting false, enables them.
    /// </summary>
    protected override bool RemoteInterfacesEnabled
    {
      get
      {
        InheritanceDeviceExtensionBase inheritancePlatform = this.platform as InheritanceDeviceExtensionBase;
        return (inheritancePlatform == null ||
          (!inheritancePlatform.InheritanceSettings.InheritanceEnabled ||
          !inheritancePlatform.InheritanceSettings.IPAddressEnabled));
      }
    }


    /// <summary>
    /// Remote interfaces are always reported as supported; RemoteInterfacesEnabled decides whether
    /// they are active.
    /// </summary>
    protected override bool RemoteInterfacesSupported => true;
    #endregion

  }
}
