// Stand-in for the host's control resources (torneTec.PlatformObjects.Controls.Resources): the node icons are blank placeholders.
using System.Drawing;

namespace torneTec.PlatformObjects.Controls.Resources
{
    public class ControlResources
    {
        public static Bitmap NodeIcon_Vendor_Unknown { get { return Blank(); } }
        public static Bitmap NodeIcon_Vendor_Vector { get { return Blank(); } }
        public static Bitmap NodeIcon_Vendor_Kvaser { get { return Blank(); } }
        public static Bitmap NodeIcon_Interface_Unknown { get { return Blank(); } }
        public static Bitmap NodeIcon_Interface_OfflineConfiguration { get { return Blank(); } }
        public static Bitmap NodeIcon_Interface_Virtual { get { return Blank(); } }
        public static Bitmap NodeIcon_Interface_Vector_CANcardXL { get { return Blank(); } }
        public static Bitmap NodeIcon_Interface_Vector_CANcaseXL { get { return Blank(); } }
        public static Bitmap NodeIcon_Interface_Kvaser_LAPcan_II { get { return Blank(); } }
        public static Bitmap NodeIcon_Interface_Kvaser_Leaf { get { return Blank(); } }
        public static Bitmap NodeIcon_Channel { get { return Blank(); } }

        private static Bitmap Blank()
        {
            return new Bitmap(16, 16);
        }
    }
}
