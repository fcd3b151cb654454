// Stand-in for the host's hardware interface definitions (torneTec.InterfaceDefinitions.CDNGPlatformManagement.HardwareInterface).
namespace torneTec.InterfaceDefinitions.CDNGPlatformManagement.HardwareInterface
{
    public enum ProtocolType { LIN }
}
