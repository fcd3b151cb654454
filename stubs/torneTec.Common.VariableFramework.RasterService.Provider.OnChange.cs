// Stand-in for the host's on-change raster (torneTec.Common.VariableFramework.RasterService.Provider.OnChange).
using torneTec.Common.VariableFramework.RasterService.Interfaces.Provider;
using torneTec.Common.VariableFramework.VariableDescriptionModel;

namespace torneTec.Common.VariableFramework.RasterService.Provider.OnChange
{
    /// <summary>The raster that samples the variables of a container when they change.</summary>
    public class OnChangeRasterProvider : IRasterProvider
    {
        public OnChangeRasterProvider(IVariableDescriptionContainer container)
        {
            Container = container;
        }

        public IVariableDescriptionContainer Container { get; private set; }
    }
}
