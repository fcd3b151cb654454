// Stand-in for the host's interface name helpers (torneTec.PlatformObjects.Common.Inheritance.Helpers).
namespace torneTec.PlatformObjects.Common.Inheritance.Helpers
{
    public static class BamInterfaceNameParser
    {
        /// <summary>An interface whose name starts with "BAM".</summary>
        public static bool IsBamInterface(string vendorName, string interfaceName)
        {
            return interfaceName != null && interfaceName.StartsWith("BAM");
        }
    }
}
