/*
 * Exercises PmLINInterfaceSelection and the search attributes against a LinDevice loaded from the
 * test data file. Some tests first edit the file's text through Host.Set, Host.Without or plain
 * string edits. Each test reads back either the platform objects or the raw device properties they
 * write, including the __ForConnect copies. The automation tests run on an MTA thread through
 * Host.OnAutomationThread, which rethrows a failure on the test thread so the assertions still
 * count.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.ControlDesk.Devices.LIN;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformObjects;
using torneTec.PlatformObjects.LIN;
using Xunit;

namespace LINMonitoring.Tests
{
    public class InterfaceSelectionTests
    {
        /// <summary>
        /// Set on this name also changes its __ForConnect twin, so both hold an empty quoted string
        /// before the platform is created.
        /// </summary>
        private const string NoSelection = "LINInterface_VendorName";

        [Fact]
        public void AvailableChannelsFollowTheDeviceAndItsSearchAttributes()
        {
            LinDevice device;
            LINMonitoringPlatform platform = Host.Create(out device);
            PmLINInterfaceSelection selection = platform.InterfaceSelection;

            Assert.Equal(new[] { "Vector Informatik", "Kvaser", "torneTec" }, selection.Vendors.Select(v => v.Name));
            // Channels are listed in vendor order: two on the VN1630, then one each on the Leaf
            // LIN and the BAM LIN. That gives four controller identifiers but only three distinct
            // interface names.
            Assert.Equal(new[] { "1", "2", "1", "1" }, selection.AvailableChannels.Select(c => c.ControllerIdentifier));
            Assert.Equal(new[] { "VN1630", "Leaf LIN", "BAM LIN (Ethernet)" }, selection.AvailableChannels.Select(c => c.Interface.Name).Distinct());

            // Changing the device's IP address list after creation empties torneTec's interfaces.
            // The selection object fetched before the change then reports three channels.
            device.TrySetProperty("LINInterface_SearchAttributes_IpAddresses", "127.0.0.9");
            Assert.Empty(platform.InterfaceSelection.GetVendor("torneTec").AvailableInterfaces);
            Assert.Equal(3, selection.AvailableChannels.Count);
        }

        [Fact]
        public void DeviceErrorCodeGoesToHandleStackAndLeavesNoChannels()
        {
            TextWriter originalError = Console.Error;
            StringWriter log = new StringWriter();
            // Console.Error is redirected to capture the logged text and is restored in finally,
            // so a failing Create does not leave later tests writing into this StringWriter.
            Console.SetError(log);
            try
            {
                // The appended error line makes the loaded device report code 7. The platform is
                // still created, but with no vendors.
                LINMonitoringPlatform platform = Host.Create(t => t + "\nerror; 7\n");
                Assert.Empty(platform.InterfaceSelection.Vendors);
            }
            finally
            {
                Console.SetError(originalError);
            }
            Assert.Contains("Device error code 7", log.ToString());
        }

        [Fact]
        public void SelectingAChannelWritesTheSelection()
        {
            LinDevice device;
            LINMonitoringPlatform platform = Host.Create(out device);
            PmLINInterfaceSelection selection = platform.InterfaceSelection;

            // Item(3) is the fourth channel, the BAM LIN's LIN 1 with serial 3003. Selecting it
            // writes the __ForConnect serial and updates the selection's text.
            selection.AvailableChannels.Item(3).Select();

            Assert.Equal("3003", device.Property("LINInterface_InterfaceSerialNumber__ForConnect"));
            Assert.Equal("1", selection.SelectedChannel.Channel.ControllerIdentifier);
            Assert.Equal("torneTec, BAM LIN (Ethernet, S/N: 3003), LIN 1", platform.InterfaceSelection.ToString());

            ((IPmLINMonitoringPlatform)platform).Connect();
            // Once connected, selecting another channel throws, and the plain serial property is
            // expected to hold 3003, the value chosen before connecting.
            Assert.Throws<InvalidOperationException>(() => selection.AvailableChannels.Item(0).Select());
            Assert.Equal("3003", device.Property("LINInterface_InterfaceSerialNumber"));
        }

        [Fact]
        public void OfflineConfigurationWritesAnOfflineSelection()
        {
            LinDevice device;
            LINMonitoringPlatform platform = Host.Create(out device);
            PmLINOfflineConfiguration offline = platform.InterfaceSelection.GetVendor("Kvaser").OfflineConfiguration;

            // Blanks around the serial are trimmed, as the expected texts show. A channel made
            // only of blanks is refused with ArgumentException.
            offline.Select(" bench-2 ", "3");

            Assert.Equal("Offline configuration (bench-2, LIN 3)", offline.ToString());
            Assert.Equal(1, device.Property("LINInterface_OfflineConfiguration"));
            Assert.Equal("Offline configuration (Kvaser, bench-2, LIN 3)", platform.InterfaceSelection.ToString());
            Assert.Same(offline, platform.InterfaceSelection.SelectedChannel.OfflineConfiguration);
            Assert.Null(platform.InterfaceSelection.SelectedChannel.Channel);
            Assert.Throws<ArgumentException>(() => offline.Select("bench-2", " "));
        }

        [Fact]
        public void AutomaticAssignmentIsSwitchedOnAndOff()
        {
            Host.OnAutomationThread(() =>
            {
                LINMonitoringPlatform platform = Host.Create(t => t.Set(NoSelection, "\"\""));
                IPmLINInterfaceSelection selection = ((IPmLINMonitoringPlatform)platform).InterfaceSelection;

                // The switch goes through the COM-facing interface. Turning it off again selects
                // the VN1630's LIN 1, according to the expected text.
                selection.AutomaticAssignment = true;
                Assert.True(selection.AutomaticAssignment);
                Assert.Equal("Automatic assignment", platform.InterfaceSelection.ToString());

                selection.AutomaticAssignment = false;
                Assert.False(selection.AutomaticAssignment);
                Assert.Equal("Vector Informatik, VN1630 (S/N: 1001), LIN 1", platform.InterfaceSelection.ToString());
            });
        }

        [Fact]
        public void AutomaticAssignmentCannotBeSwitchedOffWithoutAnyChannel()
        {
            Host.OnAutomationThread(() =>
            {
                // Every line starting with "channel;" is turned into a line starting with #, so
                // the device offers no channels and automatic assignment cannot be switched off.
                LINMonitoringPlatform platform = Host.Create(t => t.Set(NoSelection, "\"\"").Replace("\nchannel;", "\n#"));
                IPmLINInterfaceSelection selection = ((IPmLINMonitoringPlatform)platform).InterfaceSelection;

                COMException refused = Assert.Throws<COMException>(() => selection.AutomaticAssignment = false);
                Assert.Equal("Note: It is not possible to deactivate LIN bus connectivity if 'Automatic assignment' is enabled", refused.Message);
            });
        }

        [Fact]
        public void SearchAttributesAreReadWrittenAddedAndRemoved()
        {
            LinDevice device;
            LINMonitoringPlatform platform = Host.Create(out device, t => t.Set("LINInterface_SearchAttributes_IpAddresses", "\"127.0.0.2| 127.000.0.3 |x\""));
            PmLINInterfaceSearchAttributes attributes = platform.InterfaceSearchAttributes;
            Assert.Equal(new[] { "127.0.0.2", "127.0.0.3" }, attributes.IPAddressesArray);

            DSLINSearchAttributesIpAddressListDescriptor descriptor = new DSLINSearchAttributesIpAddressListDescriptor(attributes.IpAddresses);
            descriptor.Add();
            Assert.Equal("127.0.0.2|127.0.0.3|0.0.0.0", device.Property("LINInterface_SearchAttributes_IpAddresses"));
            descriptor.RemoveAt(0);
            // After the first entry is removed only two remain, so RemoveAt(5) is out of range and
            // leaves both the list and the device value unchanged.
            descriptor.RemoveAt(5);
            Assert.Equal("127.0.0.3|0.0.0.0", device.Property("LINInterface_SearchAttributes_IpAddresses"));

            // An octet above 255 is not written, while blanks around a valid address are trimmed
            // before writing.
            attributes.IpAddresses[1].IpAddress = "300.1.1.1";
            attributes.IpAddresses[1].IpAddress = " 10.0.0.1 ";
            Assert.Equal("127.0.0.3|10.0.0.1", device.Property("LINInterface_SearchAttributes_IpAddresses"));

            // Outside automation an invalid entry is dropped and the rest is written. Inside an
            // AutomationFlag(true) scope the same input throws ArgumentException, and the device
            // keeps 127.0.0.4.
            attributes.IPAddressesArray = new[] { "127.0.0.4", "bad" };
            Assert.Equal("127.0.0.4", device.Property("LINInterface_SearchAttributes_IpAddresses"));
            using (new AutomationFlag(true))
            {
                Assert.Throws<ArgumentException>(() => attributes.IPAddressesArray = new[] { "127.0.0.5", "bad" });
            }
            Assert.Equal("127.0.0.4", device.Property("LINInterface_SearchAttributes_IpAddresses"));
        }

        [Fact]
        public void InheritedSearchAttributesAreNotWritten()
        {
            LinDevice device;
            LINMonitoringPlatform platform = Host.Create(out device, t => t.Set("InheritanceEnabled", "1").Set("IPAddressEnabled", "1"));

            new DSLINSearchAttributesIpAddressListDescriptor(platform.InterfaceSearchAttributes.IpAddresses).Add();

            Assert.Equal("127.0.0.2", device.Property("LINInterface_SearchAttributes_IpAddresses"));
            Assert.False(platform.InterfaceSearchAttributesEnabled);
        }

        [Fact]
        public void SearchAttributesThatCannotBeReadOrWrittenGiveCOMExceptions()
        {
            // Without this property in the file, both reading and writing the address array fail
            // with COMException.
            LINMonitoringPlatform platform = Host.Create(t => t.Without("LINInterface_SearchAttributes_IpAddresses"));

            Assert.Throws<COMException>(() => platform.InterfaceSearchAttributes.IPAddressesArray);
            Assert.Throws<COMException>(() => platform.InterfaceSearchAttributes.IPAddressesArray = new[] { "127.0.0.1" });
        }
    }
}
