// Stand-in for the host's DAQ processor interface (torneTec.ControlDesk.Devices.DaqProcessor).
using System;

namespace torneTec.ControlDesk.Devices.DaqProcessor
{
    public interface IDaqProcessorCreator
    {
        void CreateDaqProcessor(IntPtr messageHandlerWrapper, IntPtr variableDescriptionProvider);
    }
}
