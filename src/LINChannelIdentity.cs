namespace torneTec.PlatformObjects.LIN
{
  /// <summary>
  /// LIN channel identity
  /// </summary>
  public struct LINChannelIdentity
  {
    /// <summary>
    /// Vendor name
    /// </summary>
    public string VendorName;

    /// <summary>
    /// Interface name
    /// </summary>
    public string InterfaceName;

    /// <summary>
    /// Channel identifier
    /// </summary>
    public string ChannelIdentifier;

    /// <summary>
    /// Interface serial number
    /// </summary>
    public string InterfaceSerialNumber;

    /// <summary>
    /// Channel capabilities
    /// </summary>
    public uint ChannelCapabilities;
  }
}
