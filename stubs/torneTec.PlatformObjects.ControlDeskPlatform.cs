// Stand-in for the host's licence check (torneTec.PlatformObjects.ControlDeskPlatform): it refuses every feature.
namespace torneTec.PlatformObjects.ControlDeskPlatform
{
    public class ControlDeskPlatform
    {
        /// <summary>A licence check: the stand-in host has no licence, so every feature is refused.</summary>
        public static bool IsFeatureEnabled(string featureName)
        {
            return false;
        }
    }
}
