// Stand-in for the host's CAN resources (torneTec.PlatformObjects.CAN.Resources).
namespace torneTec.PlatformObjects.CAN.Resources
{
    public class CanResources
    {
        public static string CANInterfaceSelectionControl_SerialNumberColumnCaption
        {
            get { return "Serial number"; }
        }
    }
}
