// Stand-in for the host's common resources (torneTec.PlatformObjects.Common.Resources); the texts are in CommonResources.resx.
using System.Resources;

namespace torneTec.PlatformObjects.Common.Resources
{
    public class CommonResources
    {
        private static readonly ResourceManager resourceManager =
            new ResourceManager("torneTec.PlatformObjects.Common.Resources.CommonResources", typeof(CommonResources).Assembly);

        public static string IDS_EXCEPT_PROP_READ_ERROR
        {
            get { return resourceManager.GetString("IDS_EXCEPT_PROP_READ_ERROR"); }
        }

        public static string IDS_EXCEPT_PROP_WRITE_ERROR
        {
            get { return resourceManager.GetString("IDS_EXCEPT_PROP_WRITE_ERROR"); }
        }
    }
}
