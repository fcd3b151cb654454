// Stand-in for the host's automation interface definitions (torneTec.PlatformManagement.Automation).
using System.Collections;

namespace torneTec.PlatformManagement.Automation
{
    public enum ConnectionState
    {
        Disconnected = 0,
        Connected = 1,
        CSTDeactivated = Disconnected,
        eCONNECTION_CONNECTED = Connected
    }

    public enum Capabilities { IVICapabilityCapabilityGetIsAssignable }

    public enum LINProtocolVersion { ProtocolVersion13, ProtocolVersion20, ProtocolVersion21, ProtocolVersionAutoDetection }

    public enum LINChecksumType { Automatic, Classic, Enhanced, DiagnosticFrame }

    public enum PlatformCalibrationState { Offline, Online }

    public enum PlatformProposedCalibrationState { Offline, Online }

    public enum MeasurementState { Stopped, Running }

    public enum PlugState { Plugged }

    public enum PlatformType { BusPlatform }

    public interface IPmLINOfflineConfiguration
    {
        string ControllerIdentifier { get; }
        int ControllerIndex { get; }
        string UserIdentifier { get; }
        IPmLINInterfaceVendor Vendor { get; }
        void Select(string UserIdentifier, string ControllerIdentifier);
    }

    public interface IPmLINInterfaceVendor
    {
        IPmLINInterfaces AvailableInterfaces { get; }
        string Name { get; }
        IPmLINOfflineConfiguration OfflineConfiguration { get; }
    }

    public interface IPmLINInterfaceVendors
    {
        int Count { get; }
        bool Contains(string Vendor);
        IEnumerator GetEnumerator();
        IPmLINInterfaceVendor Item(object Index);
    }

    public interface IPmLINInterface
    {
        string Name { get; }
        string SerialNumber { get; }
        IPmLINInterfaceVendor Vendor { get; }
        IPmLINChannels Channels { get; }
    }

    public interface IPmLINInterfaces
    {
        int Count { get; }
        bool Contains(string SerialNumber);
        IEnumerator GetEnumerator();
        IPmLINInterface Item(object Index);
    }

    public interface IPmLINChannel
    {
        string ControllerIdentifier { get; }
        int ControllerIndex { get; }
        IPmLINInterface Interface { get; }
        void Select();
    }

    public interface IPmLINChannels
    {
        int Count { get; }
        IEnumerator GetEnumerator();
        IPmLINChannel Item(object Index);
        IPmLINChannel ItemByControllerIdentifier(string ControllerIdentifier);
        IPmLINChannel ItemByControllerIndex(int ControllerIndex);
    }

    public interface IPmLINSelectedChannel
    {
        IPmLINChannel Channel { get; }
        IPmLINOfflineConfiguration OfflineConfiguration { get; }
    }

    public interface IPmLINChecksumConfiguration
    {
        int Count { get; }
        bool Contains(string FrameName);
        IEnumerator GetEnumerator();
        IPmLINFrameChecksumConfiguration Item(object Index);
    }

    public interface IPmLINFrameChecksumConfiguration { }

    public interface IPmLINInterfaceSelection
    {
        bool AutomaticAssignment { get; set; }
        IPmLINChannels AvailableChannels { get; }
        IPmLINInterfaceSearchAttributes InterfaceSearchAttributes { get; }
        IPmLINSelectedChannel SelectedChannel { get; }
        IPmLINInterfaceVendors Vendors { get; }
    }

    public interface IPmLINInterfaceSearchAttributes { }

    public interface IPmLINSettings
    {
        int BaudRate { get; set; }
        IPmLINChecksumConfiguration ChecksumCalculation { get; }
        LINProtocolVersion ProtocolVersion { get; set; }
    }

    public interface IPmLINGeneralSettings { }

    public interface IPmInheritanceSettings
    {
        bool InheritanceEnabled { get; }
        bool IPAddressEnabled { get; }
    }

    public interface IPmLINMonitoringPlatform
    {
        bool CanStartMeasurement();
        bool CanStartOnlineCalibration();
        bool CanStopMeasurement();
        bool CanStopOnlineCalibration();
        void Connect();
        void Disconnect();
        void StartMeasurement();
        void StartOnlineCalibration();
        void StopMeasurement();
        void StopOnlineCalibration();
        object ActiveVariableDescription { get; }
        PlatformCalibrationState CalibrationState { get; }
        Capabilities Capabilities { get; }
        ConnectionState ConnectionState { get; }
        string DisplayName { get; }
        IPmLINGeneralSettings GeneralSettings { get; }
        IPmInheritanceSettings InheritanceSettings { get; }
        IPmLINInterfaceSelection InterfaceSelection { get; }
        bool IsAssignable { get; }
        IPmLINSettings LINSettings { get; }
        MeasurementState MeasurementState { get; }
        string Name { get; }
        PlugState PlugState { get; }
        PlatformProposedCalibrationState ProposedCalibrationState { get; }
        PlatformType Type { get; }
        string UniqueName { get; }
        object VariableDescriptions { get; }
    }
}
