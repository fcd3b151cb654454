// Stand-in for the host's raster provider interfaces (torneTec.Common.VariableFramework.RasterService.Interfaces.Provider).
using torneTec.Common.VariableFramework.VariableDescriptionModel;

namespace torneTec.Common.VariableFramework.RasterService.Interfaces.Provider
{
    public interface IRasterProvider { }

    public interface IVariableDescriptionProvider
    {
        IVariableDescription VariableDescription { set; }
        IRasterProvider RasterProvider { set; }
    }
}
