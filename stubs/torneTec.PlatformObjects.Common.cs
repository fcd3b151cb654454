// Stand-in for the host's common platform helpers (torneTec.PlatformObjects.Common): IPv4 checks and IP address lists.
namespace torneTec.PlatformObjects.Common
{
    public class InterfaceSearchAttributesBase
    {
        /// <summary>Accepts a dotted IPv4 address of four parts 0..255 and gives it back in canonical form.</summary>
        public static bool TryGetIPv4Address(string address, out string ipv4Address)
        {
            ipv4Address = string.Empty;
            string[] parts = (address ?? string.Empty).Split('.');
            if (parts.Length != 4)
            {
                return false;
            }
            int[] values = new int[4];
            for (int i = 0; i < 4; i++)
            {
                if (parts[i].Length == 0 || parts[i].Length > 3 || !int.TryParse(parts[i], System.Globalization.NumberStyles.None, null, out values[i]) || values[i] > 255)
                {
                    return false;
                }
            }
            ipv4Address = string.Join(".", values);
            return true;
        }
    }

    public static class IPAddressCombiner
    {
        /// <summary>Joins non-empty addresses with '|'.</summary>
        public static string Combine(string combinedIpAddresses, string ipAddress)
        {
            if (string.IsNullOrEmpty(ipAddress))
            {
                return combinedIpAddresses ?? string.Empty;
            }
            if (string.IsNullOrEmpty(combinedIpAddresses))
            {
                return ipAddress;
            }
            return combinedIpAddresses + "|" + ipAddress;
        }
    }
}
