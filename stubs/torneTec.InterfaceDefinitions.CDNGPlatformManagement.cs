// Stand-in for the host's platform event interfaces (torneTec.InterfaceDefinitions.CDNGPlatformManagement).
using System;

namespace torneTec.InterfaceDefinitions.CDNGPlatformManagement
{
    public interface IPlatformCalibration { }

    public interface IPlatformMeasurement { }

    /// <summary>The host calls these when the platform's connection changes.</summary>
    public interface IConnectionEvents
    {
        int OnPlatformConnected();
        int OnPlatformDisconnected();
    }

    public interface ICalibrationEvents { }

    public interface IMeasurementEvents { }

    public interface IConnectionDeviceEvents { }

    public interface ICalibrationDeviceEvents { }

    public interface IMeasurementDeviceEvents { }

    public delegate void MeasurementEventHandler(object sender, MeasurementEventArgs e);

    public class MeasurementEventArgs : EventArgs
    {
        public MeasurementEventArgs(double timestamp) { Timestamp = timestamp; }

        public double Timestamp { get; private set; }
    }
}
