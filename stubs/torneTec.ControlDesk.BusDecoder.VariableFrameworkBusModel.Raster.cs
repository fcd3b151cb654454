// Stand-in for the host's bus model rasters (torneTec.ControlDesk.BusDecoder.VariableFrameworkBusModel.Raster).
using torneTec.Common.VariableFramework.RasterService.Interfaces.Provider;
using torneTec.Common.VariableFramework.VariableDescriptionModel;

namespace torneTec.ControlDesk.BusDecoder.VariableFrameworkBusModel.Raster
{
    public static class VariableDescriptionProviderFactory
    {
        public static IVariableDescriptionProvider CreateVariableDescriptionProvider()
        {
            return new VariableDescriptionProvider();
        }

        public static IRasterProvider CreateRasterProvider(IVariableDescription rootVariableDescription)
        {
            return new BusRasterProvider(rootVariableDescription);
        }
    }

    /// <summary>Holds the variable description and raster that the DAQ processor works on.</summary>
    public class VariableDescriptionProvider : IVariableDescriptionProvider
    {
        public IVariableDescription VariableDescription { get; set; }

        public IRasterProvider RasterProvider { get; set; }
    }

    /// <summary>The raster of the bus frames of a variable description.</summary>
    public class BusRasterProvider : IRasterProvider
    {
        public BusRasterProvider(IVariableDescription variableDescription)
        {
            VariableDescription = variableDescription;
        }

        public IVariableDescription VariableDescription { get; private set; }
    }
}
