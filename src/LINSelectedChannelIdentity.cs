namespace torneTec.PlatformObjects.LIN
{
  /// <summary>
  /// LIN selected channel identity
  /// </summary>
  public struct LINSelectedChannelIdentity
  {
    /// <summary>
    /// Automatic assignment
    /// </summary>
    public bool AutomaticAssignment;
    
    /// <summary>
    /// Offline configuration
    /// </summary>
    public bool OfflineConfiguration;

    /// <summary>
    /// LIN channel identity
    /// </summary>
    public LINChannelIdentity Channel;

    /// <summary>
    /// Initializes the LIN channel identity
    /// </summary>
    /// <param name="selection">Reference to a LIN channel identity</param>
    public static void InitData(out LINSelectedChannelIdentity selection)
    {
      // Every field must be assigned because of the out parameter, which leaves no field unset or
      // null.
      selection.AutomaticAssignment = false;
      selection.OfflineConfiguration = false;
      // Empty strings rather than null let the names be used without null checks.
      selection.Channel.VendorName = string.Empty;
      selection.Channel.InterfaceName = string.Empty;
      selection.Channel.ChannelIdentifier = string.Empty;
      selection.Channel.InterfaceSerialNumber = string.Empty;
      selection.Channel.ChannelCapabilities = 0;
    }
  }
}
