using System.Runtime.InteropServices;
using torneTec.PlatformManagement.Automation;

namespace torneTec.PlatformObjects.LIN
{
    /// <summary>
    /// General settings of the LIN monitoring platform
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IPmLINGeneralSettings))]
    [Guid("9A3D5C18-2E7B-4F06-A1D4-5B8C6E2F7A90")]
    public class PmLINGeneralSettings : IPmLINGeneralSettings
    {
        // reference to the platform
        private DeviceExtensionBase platform;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="platform">reference to the LIN Device Extension instance</param>
        public PmLINGeneralSettings(DeviceExtensionBase platform)
        {
            this.platform = platform;
        }
    }
}
