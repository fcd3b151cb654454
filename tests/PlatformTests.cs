/*
 * Checks the platform's own behaviour once Host.Create has built it on the test device. The tests
 * cover what it hands the device, the wizard pages it offers, connection state and events, refused
 * measurement, the data-loss event, extension information and the variable descriptions it
 * accepts. Connection tests run on an MTA thread through Host.OnAutomationThread and call the
 * platform through IPmLINMonitoringPlatform. Description writes each XML sample to a temporary
 * file so that VariableDescriptionContainer can load it from a path.
 */
using System;
using System.IO;
using System.Linq;
using torneTec.Common.VariableFramework.RasterService.Provider.OnChange;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using torneTec.ControlDesk.BusDecoder.VariableFrameworkBusModel.Raster;
using torneTec.ControlDesk.Devices.LIN;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformObjects;
using torneTec.PlatformObjects.Controls.InterfaceSelectionWizardPage;
using Xunit;

namespace LINMonitoring.Tests
{
    public class PlatformTests
    {
        [Fact]
        public void CreateHandsTheDeviceTheMessageHandlerAndTheVariableDescriptionProvider()
        {
            LinDevice device;
            Host.Create(out device);

            // Creating the platform is expected to give the device a message handler wrapper and a
            // VariableDescriptionProvider.
            Assert.NotNull(device.MessageHandlerWrapper);
            Assert.IsType<VariableDescriptionProvider>(device.VariableDescriptionProvider);
        }

        [Fact]
        public void AddPlatformWizardStartsWithTheInterfaceSelectionPage()
        {
            LINMonitoringPlatform platform = Host.Create();

            object[] pages = platform.ProvideWizardPages(WizardPurpose.AddPlatform, 0);
            // Adding a platform yields exactly one page, bound to the same interface selection
            // object the property grid edits. Changing a platform yields no pages.
            InterfaceSelectionWizardPage page = Assert.IsType<InterfaceSelectionWizardPage>(Assert.Single(pages));
            Assert.Same(platform.InterfaceSelectionForPropertyGrid, page.InterfaceSelection);

            Assert.Empty(platform.ProvideWizardPages(WizardPurpose.ChangePlatform, 0));
        }

        [Fact]
        public void ConnectAndDisconnectChangeTheStateAndRaiseTheEvents()
        {
            Host.OnAutomationThread(() =>
            {
                LINMonitoringPlatform platform = Host.Create();
                IPmLINMonitoringPlatform automation = platform;
                int connected = 0, disconnected = 0;
                // The counters record how often each event fires, so each transition must raise
                // its event exactly once.
                platform.PlatformConnected += (s, e) => connected++;
                platform.PlatformDisconnected += (s, e) => disconnected++;

                automation.Connect();
                Assert.Equal(ConnectionState.Connected, automation.ConnectionState);
                Assert.Equal(1, connected);

                automation.Disconnect();
                Assert.Equal(ConnectionState.Disconnected, automation.ConnectionState);
                Assert.Equal(1, disconnected);
            });
        }

        [Fact]
        public void MeasurementAndOnlineCalibrationAreRefusedWithoutALicence()
        {
            Host.OnAutomationThread(() =>
            {
                LINMonitoringPlatform platform = Host.Create();
                IPmLINMonitoringPlatform automation = platform;
                automation.Connect();

                // Without a licence, both starts are refused, and with nothing started both stops
                // are refused too. The Can methods return false and the calls throw
                // InvalidOperationException.
                Assert.False(automation.CanStartMeasurement());
                Assert.False(automation.CanStartOnlineCalibration());
                Assert.Throws<InvalidOperationException>(() => automation.StartMeasurement());
                Assert.Throws<InvalidOperationException>(() => automation.StartOnlineCalibration());
                Assert.False(automation.CanStopMeasurement());
                Assert.Throws<InvalidOperationException>(() => automation.StopMeasurement());
                Assert.False(automation.CanStopOnlineCalibration());
                Assert.Throws<InvalidOperationException>(() => automation.StopOnlineCalibration());
            });
        }

        [Fact]
        public void DataLossEventCarriesItsTimestamp()
        {
            LINMonitoringPlatform platform = Host.Create();
            double received = 0;
            platform.PlatformMeasurementDataLossDetected += (s, e) => received = e.Timestamp;

            // The handler returns 0 and passes 12.5 on as the event's Timestamp.
            Assert.Equal(0, platform.OnPlatformMeasurementBufferOverflowDetected(12.5));
            Assert.Equal(12.5, received);
        }

        [Fact]
        public void ExtendedConnectionModeInformationIsTrueAndOtherKindsComeFromTheBase()
        {
            LINMonitoringPlatform platform = Host.Create();

            // Only the extended connection-mode kind is answered, with true. The other kind yields
            // false from HasInformation and null from GetInformation.
            Assert.True(platform.HasInformation(ExtensionInformation.ConnectionModeValuesExtended));
            Assert.Equal(true, platform.GetInformation(ExtensionInformation.ConnectionModeValuesExtended));
            Assert.False(platform.HasInformation(ExtensionInformation.OtherInformation));
            Assert.Null(platform.GetInformation(ExtensionInformation.OtherInformation));
        }

        private static VariableDescriptionContainer Description(string xml)
        {
            string path = Path.GetTempFileName();
            // GetTempFileName creates an empty file, which WriteAllText then overwrites with the
            // XML.
            File.WriteAllText(path, xml);
            return new VariableDescriptionContainer(path);
        }

        [Fact]
        public void LinClusterDescriptionGivesTheBusRasterAndTheOnChangeRaster()
        {
            LINMonitoringPlatform platform = Host.Create();
            VariableDescriptionContainer container = Description("<AUTOSAR><AR-PACKAGES><LIN-CLUSTER/></AR-PACKAGES></AUTOSAR>");

            // AddVariableDescription returns true when it takes the description.
            Assert.True(platform.AddVariableDescription(container));

            // A LIN cluster description adds two raster providers in this order, the bus raster
            // first and the on-change raster second, and both use the same container.
            Assert.Equal(2, platform.RasterProviders.Count);
            BusRasterProvider busRaster = Assert.IsType<BusRasterProvider>(platform.RasterProviders[0]);
            Assert.Same(container, busRaster.VariableDescription.Container);
            Assert.Same(container, Assert.IsType<OnChangeRasterProvider>(platform.RasterProviders[1]).Container);
            Assert.NotNull(platform.ActiveVariableDescription);
        }

        [Fact]
        public void OnlyFibexOrAutosarDescriptionsOfALinClusterAreSupported()
        {
            LINMonitoringPlatform platform = Host.Create();

            // Support depends on both format and cluster: FIBEX with protocol LIN is accepted and
            // FIBEX with CAN is not. A LIN-CLUSTER element under a DBC root is not enough.
            Assert.True(platform.SupportVariableDescription(Description("<FIBEX><CLUSTER><PROTOCOL>LIN</PROTOCOL></CLUSTER></FIBEX>")));
            Assert.False(platform.SupportVariableDescription(Description("<FIBEX><CLUSTER><PROTOCOL>CAN</PROTOCOL></CLUSTER></FIBEX>")));
            Assert.False(platform.SupportVariableDescription(Description("<DBC><LIN-CLUSTER/></DBC>")));
        }
    }
}
