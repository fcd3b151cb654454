/*
 * Creates a LINMonitoringPlatform through Host and reads and writes it only through its automation
 * interfaces. The first test walks the tree from the platform's own settings down to one channel
 * and one offline configuration, then the checksum list. The second test makes writes inside
 * Host.WithConfigurationLocked, expects each to throw InvalidOperationException, and afterwards
 * reads the LinDevice to show that none of them reached it. The third test expects the Item
 * lookups to throw ArgumentException for names, indexes and key types they cannot match. Each test
 * body runs as a lambda passed to Host.OnAutomationThread, and Items turns an enumerator into an
 * array so that what it yields can be counted against Count.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using torneTec.ControlDesk.Devices.LIN;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformObjects;
using Xunit;

namespace LINMonitoring.Tests
{
    /// <summary>Calls the automation interfaces from the test's own thread, which is not STA.</summary>
    public class AutomationTests
    {
        /// <summary>
        /// Reads from wherever the enumerator stands and never calls Reset, so each call site
        /// passes a fresh GetEnumerator() and the array length then equals the number of entries
        /// the collection yields.
        /// </summary>
        private static object[] Items(IEnumerator enumerator)
        {
            ArrayList items = new ArrayList();
            while (enumerator.MoveNext())
            {
                items.Add(enumerator.Current);
            }
            return items.ToArray();
        }

        /// <summary>
        /// Follows one path down the tree, vendor Vector Informatik, its single interface VN1630
        /// and that interface's second channel, checking the values found at each level and that
        /// Select changes the selection.
        /// </summary>
        [Fact]
        public void EveryAutomationMemberWorksFromANonStaThread()
        {
            Host.OnAutomationThread(() =>
            {
                Assert.NotEqual(ApartmentState.STA, Thread.CurrentThread.GetApartmentState());
                // Assigning the platform to the interface variable makes every later call go
                // through IPmLINMonitoringPlatform, as an automation client would make it.
                LINMonitoringPlatform platform = Host.Create();
                IPmLINMonitoringPlatform automation = platform;

                // A freshly created platform is expected to be assignable, plugged, a bus
                // platform, stopped and offline, and to reuse its name as its display name and
                // unique name.
                Assert.Equal(Capabilities.IVICapabilityCapabilityGetIsAssignable, automation.Capabilities);
                Assert.Equal("LINMonitoringPlatform", automation.Name);
                Assert.Equal(automation.Name, automation.DisplayName);
                Assert.Equal(automation.Name, automation.UniqueName);
                Assert.True(automation.IsAssignable);
                Assert.Equal(PlugState.Plugged, automation.PlugState);
                Assert.Equal(PlatformType.BusPlatform, automation.Type);
                Assert.Equal(MeasurementState.Stopped, automation.MeasurementState);
                Assert.Equal(PlatformCalibrationState.Offline, automation.CalibrationState);
                Assert.Equal(PlatformProposedCalibrationState.Offline, automation.ProposedCalibrationState);
                Assert.Null(automation.ActiveVariableDescription);
                // The cast to object[] throws InvalidCastException if VariableDescriptions returns
                // any other collection type, so the platform is expected to give an empty array.
                Assert.Empty((object[])automation.VariableDescriptions);
                Assert.NotNull(automation.GeneralSettings);
                Assert.False(automation.InheritanceSettings.InheritanceEnabled);
                Assert.False(automation.InheritanceSettings.IPAddressEnabled);
                Assert.NotNull(automation.InterfaceSelection.InterfaceSearchAttributes);

                // The three vendors must be found by name through Contains and through Item, and
                // enumeration must yield the same three entries that Count reports.
                IPmLINInterfaceVendors vendors = automation.InterfaceSelection.Vendors;
                Assert.Equal(3, vendors.Count);
                Assert.True(vendors.Contains("kvaser"));
                Assert.Equal(3, Items(vendors.GetEnumerator()).Length);
                IPmLINInterfaceVendor vector = vendors.Item("Vector Informatik");
                Assert.Equal("Vector Informatik", vector.Name);

                // Interfaces are looked up by serial number: Contains("1001") matches the
                // interface whose SerialNumber is later asserted to be "1001". Item also takes a
                // position, here 0.
                IPmLINInterfaces interfaces = vector.AvailableInterfaces;
                Assert.Equal(1, interfaces.Count);
                Assert.True(interfaces.Contains("1001"));
                Assert.Single(Items(interfaces.GetEnumerator()));
                IPmLINInterface vn1630 = interfaces.Item(0);
                Assert.Equal("VN1630", vn1630.Name);
                Assert.Equal("1001", vn1630.SerialNumber);
                Assert.Equal("Vector Informatik", vn1630.Vendor.Name);

                // The second channel is reached three ways: by identifier "2", by controller index
                // 2 and by position 1. Controller indexes here therefore start at 1 while
                // positions start at 0. Assert.Same requires all three lookups to return one
                // object, not equal copies.
                IPmLINChannels channels = vn1630.Channels;
                Assert.Equal(2, channels.Count);
                Assert.Equal(2, Items(channels.GetEnumerator()).Length);
                IPmLINChannel second = channels.ItemByControllerIdentifier("2");
                Assert.Same(second, channels.ItemByControllerIndex(2));
                Assert.Same(second, channels.Item(1));
                Assert.Equal(2, second.ControllerIndex);
                Assert.Equal("VN1630", second.Interface.Name);
                // Selecting a real channel makes it the selection's SelectedChannel and leaves
                // OfflineConfiguration null. AvailableChannels counts channels over every vendor,
                // 4 here, while the Vector interface alone has 2.
                second.Select();
                Assert.Equal("2", automation.InterfaceSelection.SelectedChannel.Channel.ControllerIdentifier);
                Assert.Null(automation.InterfaceSelection.SelectedChannel.OfflineConfiguration);
                Assert.Equal(4, automation.InterfaceSelection.AvailableChannels.Count);

                // The controller index is expected to be the number that the identifier string
                // spells, so "4" gives 4.
                IPmLINOfflineConfiguration offline = vector.OfflineConfiguration;
                offline.Select("bench", "4");
                Assert.Equal("bench", offline.UserIdentifier);
                Assert.Equal("4", offline.ControllerIdentifier);
                Assert.Equal(4, offline.ControllerIndex);
                Assert.Equal("Vector Informatik", offline.Vendor.Name);

                // Count must equal what enumeration yields, the same check as for vendors and
                // channels.
                IPmLINChecksumConfiguration checksums = automation.LINSettings.ChecksumCalculation;
                Assert.True(checksums.Contains("SeatHeater"));
                Assert.Equal(checksums.Count, Items(checksums.GetEnumerator()).Length);
            });
        }

        /// <summary>
        /// Checks that writes made while the configuration is locked throw, and that the device
        /// keeps its values.
        /// </summary>
        [Fact]
        public void ConfigurationLockRefusesAutomationWrites()
        {
            Host.OnAutomationThread(() =>
            {
                LinDevice device;
                // This overload also hands out the LinDevice, so that after the lock its
                // properties can be read without going through automation.
                IPmLINMonitoringPlatform automation = Host.Create(out device);
                IPmLINInterfaceSelection selection = automation.InterfaceSelection;
                // The channel and the offline configuration are fetched before the lock, so only
                // the writes themselves run while it holds.
                IPmLINChannel channel = selection.AvailableChannels.Item(1);
                IPmLINOfflineConfiguration offline = selection.Vendors.Item(0).OfflineConfiguration;

                Host.WithConfigurationLocked(() =>
                {
                    // The refusal is expected to surface with the exact message "locked by test".
                    Assert.Equal("locked by test", Assert.Throws<InvalidOperationException>(() => automation.LINSettings.BaudRate = 9600).Message);
                    Assert.Throws<InvalidOperationException>(() => automation.LINSettings.ProtocolVersion = LINProtocolVersion.ProtocolVersion13);
                    Assert.Throws<InvalidOperationException>(() => selection.AutomaticAssignment = true);
                    Assert.Throws<InvalidOperationException>(() => channel.Select());
                    Assert.Throws<InvalidOperationException>(() => offline.Select("bench", "1"));
                    // Reads still work while the lock holds, and the refused write has left the
                    // baud rate at 19200.
                    Assert.Equal(19200, automation.LINSettings.BaudRate);
                });

                // Read straight from the device once the lock is gone: baud rate 19200, channel
                // identifier "1" and automatic assignment 0. Assert.Equal compares boxed values
                // here, so the device must store automatic assignment as an int 0, not as false.
                Assert.Equal(19200, device.Property("LINSettings_BaudRate"));
                Assert.Equal("1", device.Property("LINInterface_ChannelIdentifier"));
                Assert.Equal(0, device.Property("LINInterface_AutomaticAssignment"));
            });
        }

        /// <summary>
        /// Every Item lookup must throw ArgumentException for an unknown name, an out-of-range
        /// position, a null key and a key that is neither a string nor an int.
        /// </summary>
        [Fact]
        public void ItemRefusesBadArguments()
        {
            Host.OnAutomationThread(() =>
            {
                IPmLINMonitoringPlatform automation = Host.Create();
                IPmLINInterfaceSelection selection = automation.InterfaceSelection;
                IPmLINInterfaces interfaces = selection.Vendors.Item(0).AvailableInterfaces;
                IPmLINChannels channels = interfaces.Item(0).Channels;

                Assert.Throws<ArgumentException>(() => selection.Vendors.Item("NoSuchVendor"));
                // With three vendors, position 3 is one past the last.
                Assert.Throws<ArgumentException>(() => selection.Vendors.Item(3));
                // A plain object is neither a name nor a position, so it must be refused.
                Assert.Throws<ArgumentException>(() => selection.Vendors.Item(new object()));
                Assert.Throws<ArgumentException>(() => interfaces.Item("9999"));
                Assert.Throws<ArgumentException>(() => interfaces.Item(-1));
                // The interface has two channels, so position 2 is one past the last.
                Assert.Throws<ArgumentException>(() => channels.Item(2));
                Assert.Throws<ArgumentException>(() => channels.Item(null));
                // No channel has identifier "7" or controller index 7, so both lookups must throw.
                Assert.Throws<ArgumentException>(() => channels.ItemByControllerIdentifier("7"));
                Assert.Throws<ArgumentException>(() => channels.ItemByControllerIndex(7));
                IPmLINChecksumConfiguration checksums = automation.LINSettings.ChecksumCalculation;
                Assert.Throws<ArgumentException>(() => checksums.Item("NoSuchFrame"));
                Assert.Throws<ArgumentException>(() => checksums.Item(3));
                Assert.Throws<ArgumentException>(() => checksums.Item(new object()));
            });
        }
    }
}
