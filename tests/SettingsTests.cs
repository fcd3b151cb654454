/*
 * Checks the LIN settings through the COM-facing IPmLINSettings and the grid-facing objects. The
 * tests cover baud rate rounding and display, the baud rate drop-down, refusal while connected,
 * protocol version mapping, per-frame checksum types, and COMExceptions for removed device
 * properties. Most tests run on an MTA thread through Host.OnAutomationThread and compare the
 * settings with raw device properties read through Host.Property. The baud rate checks show reads
 * coming from the __ForConnect properties, while writes reach both the plain and the __ForConnect
 * copies.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using torneTec.ControlDesk.Devices.LIN;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformObjects;
using torneTec.PlatformObjects.LIN;
using Xunit;

namespace LINMonitoring.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void BaudRateIsReadForConnectClampedRoundedAndShownInKiloBit()
        {
            Host.OnAutomationThread(() =>
            {
                LinDevice device;
                // Without drops the file's __ForConnect baud rate, and the appended line stores
                // 10400 there. Reading back 10400 therefore shows the rate comes from that
                // property.
                LINMonitoringPlatform platform = Host.Create(out device, t => t.Without("LINSettings_BaudRate__ForConnect") + "\nproperty; LINSettings_BaudRate__ForConnect; 10400\n");
                IPmLINSettings settings = ((IPmLINMonitoringPlatform)platform).LINSettings;

                Assert.Equal(10400, settings.BaudRate);
                // The grid text is the rate in kBit/s with three decimals, so 10400 shows as
                // 10.400.
                Assert.Equal("10.400", platform.LINSettings.BaudRateForPropertyGrid);

                // Written rates are clamped and rounded to a multiple of 100: 25000 becomes 20000,
                // 9649 becomes 9600, and 9650 rounds up to 9700.
                settings.BaudRate = 25000;
                Assert.Equal(20000, device.Property("LINSettings_BaudRate"));
                settings.BaudRate = 9649;
                Assert.Equal(9600, device.Property("LINSettings_BaudRate__ForConnect"));
                settings.BaudRate = 9650;
                Assert.Equal(9700, settings.BaudRate);

                // The grid setter parses a kBit/s text with its unit, so "19.2 kBit/s" becomes
                // 19200 and reads back as 19.200.
                platform.LINSettings.BaudRateForPropertyGrid = "19.2 kBit/s";
                Assert.Equal(19200, settings.BaudRate);
                Assert.Equal("19.200", platform.LINSettings.BaudRateForPropertyGrid);
            });
        }

        /// <summary>
        /// Stub editor service that returns itself for any requested service. Instead of showing
        /// the editor's drop-down, it records the items of the ListBox.
        /// </summary>
        private class DropDownService : IServiceProvider, IWindowsFormsEditorService
        {
            public List<string> Offered = new List<string>();

            public object GetService(Type serviceType) { return this; }

            public void DropDownControl(Control control)
            {
                // The cast expects the editor to drop down a ListBox of strings; any other control
                // throws here.
                Offered.AddRange(((ListBox)control).Items.Cast<string>());
            }

            public void CloseDropDown() { }

            public DialogResult ShowDialog(Form dialog) { return DialogResult.Cancel; }
        }

        [Fact]
        public void BaudRateDropDownOffersThePredefinedRates()
        {
            LINMonitoringPlatform platform = Host.Create();
            PropertyDescriptor property = TypeDescriptor.GetProperties(platform.LINSettings)["BaudRateForPropertyGrid"];
            DropDownService service = new DropDownService();

            // No item is picked because DropDownControl returns at once, so the editor is expected
            // to return the value it was given.
            object result = ((System.Drawing.Design.UITypeEditor)property.GetEditor(typeof(System.Drawing.Design.UITypeEditor))).EditValue(null, service, "19.200");

            // The rates are offered from fastest to slowest, each with its kBit/s unit.
            Assert.Equal(new[] { "19.200 kBit/s", "9.600 kBit/s", "4.800 kBit/s", "2.400 kBit/s", "1.200 kBit/s" }, service.Offered);
            Assert.Equal("19.200", result);
        }

        [Fact]
        public void SettingsAreRefusedWhileConnected()
        {
            Host.OnAutomationThread(() =>
            {
                LINMonitoringPlatform platform = Host.Create();
                IPmLINMonitoringPlatform automation = platform;
                automation.Connect();

                // While connected, each settings change throws InvalidOperationException, whether
                // it comes through automation or through the grid-facing checksum object.
                Assert.Throws<InvalidOperationException>(() => automation.LINSettings.BaudRate = 9600);
                Assert.Throws<InvalidOperationException>(() => automation.LINSettings.ProtocolVersion = LINProtocolVersion.ProtocolVersion13);
                Assert.Throws<InvalidOperationException>(() => platform.LINSettings.ChecksumCalculation.Item(0).ChecksumType = LINChecksumType.Classic);
            });
        }

        [Fact]
        public void ProtocolVersionIsReadAndWrittenAsTheDeviceValue()
        {
            Host.OnAutomationThread(() =>
            {
                LinDevice device;
                LINMonitoringPlatform platform = Host.Create(out device, t => t.Set("LINSettings_ProtocolVersion", "0"));
                IPmLINSettings settings = ((IPmLINMonitoringPlatform)platform).LINSettings;
                // The assertions map device value 0 to version 1.3 and write version 2.1 as 2. A
                // __ForConnect value of 9 reads as auto detection, and an enum value of 7 is
                // refused with ArgumentException.
                Assert.Equal(LINProtocolVersion.ProtocolVersion13, settings.ProtocolVersion);

                settings.ProtocolVersion = LINProtocolVersion.ProtocolVersion21;
                Assert.Equal(2, device.Property("LINSettings_ProtocolVersion"));
                Assert.Equal(LINProtocolVersion.ProtocolVersion21, settings.ProtocolVersion);

                device.TrySetProperty("LINSettings_ProtocolVersion__ForConnect", 9);
                Assert.Equal(LINProtocolVersion.ProtocolVersionAutoDetection, settings.ProtocolVersion);
                Assert.Throws<ArgumentException>(() => settings.ProtocolVersion = (LINProtocolVersion)7);
            });
        }

        [Fact]
        public void ChecksumConfigurationFollowsTheUsedFramesOfTheDevice()
        {
            Host.OnAutomationThread(() =>
            {
                LinDevice device;
                LINMonitoringPlatform platform = Host.Create(out device);
                IPmLINChecksumConfiguration configuration = ((IPmLINMonitoringPlatform)platform).LINSettings.ChecksumCalculation;

                Assert.Equal(3, configuration.Count);
                PmLINFrameChecksumConfiguration door = (PmLINFrameChecksumConfiguration)configuration.Item("doorcontrol");
                // Frame IDs print in decimal and hexadecimal, so 10 shows as 10 (0x0A).
                Assert.Equal("10 (0x0A)", door.FrameID.ToString());
                Assert.Equal(LINChecksumType.Classic, door.ChecksumType);
                Assert.Equal(33, ((PmLINFrameChecksumConfiguration)configuration.Item(2)).FrameIdentifier);

                door.ChecksumType = LINChecksumType.Enhanced;
                // Each frame's checksum type sits in its own device property named after the frame
                // ID, and Enhanced is stored as 2.
                Assert.Equal(2, device.Property("LINSettings_ChecksumTypeForFrameID10"));

                // The mask for frames 0 to 31 now keeps only bit 10, so MotorStatus drops out.
                // Frame 33 lies outside this mask and stays, which leaves two frames.
                device.TrySetProperty("LINSettings_FramesIDsUsedInLDF__00_31", 1 << 10);
                PmLINChecksumConfiguration reread = platform.LINSettings.ChecksumCalculation;
                Assert.Equal(2, reread.Count);
                // Rereading keeps the existing frame object and its Enhanced value rather than
                // building a new one.
                Assert.Same(door, reread.Item(0));
                Assert.Equal(LINChecksumType.Enhanced, door.ChecksumType);
                Assert.False(reread.Contains("MotorStatus"));
            });
        }

        [Fact]
        public void DevicePropertiesThatCannotBeReadOrWrittenGiveCOMExceptions()
        {
            Host.OnAutomationThread(() =>
            {
                // Removing both baud rate properties breaks reads and writes of the rate. Removing
                // only the plain protocol version breaks its write, and removing frame 33's
                // __ForConnect checksum type makes reading the checksum configuration throw.
                LINMonitoringPlatform platform = Host.Create(t => t
                    .Without("LINSettings_BaudRate__ForConnect").Without("LINSettings_BaudRate")
                    .Without("LINSettings_ChecksumTypeForFrameID33__ForConnect").Without("LINSettings_ProtocolVersion"));
                IPmLINSettings settings = ((IPmLINMonitoringPlatform)platform).LINSettings;

                Assert.Throws<COMException>(() => settings.BaudRate);
                Assert.Throws<COMException>(() => settings.BaudRate = 9600);
                Assert.Throws<COMException>(() => settings.ProtocolVersion = LINProtocolVersion.ProtocolVersion20);
                Assert.Throws<COMException>(() => settings.ChecksumCalculation);
            });
        }

        [Fact]
        public void ChecksumTypeThatCannotBeWrittenKeepsItsValue()
        {
            // Only the plain checksum property of frame 4 is removed, so the write fails while the
            // value read back stays Enhanced.
            LINMonitoringPlatform platform = Host.Create(t => t.Without("LINSettings_ChecksumTypeForFrameID4"));
            PmLINFrameChecksumConfiguration motor = platform.LINSettings.ChecksumCalculation.Item("MotorStatus");

            Assert.Throws<COMException>(() => motor.ChecksumType = LINChecksumType.Classic);
            Assert.Equal(LINChecksumType.Enhanced, motor.ChecksumType);
        }
    }
}
