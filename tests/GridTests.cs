/*
 * Checks through TypeDescriptor how the platform objects appear in a property grid: which
 * properties are browsable, their display names, descriptions and categories, and which UI type
 * editors they report. AssertShown holds the shared checks and skips the description or category
 * when passed null, so callers can test only the parts that have fixed text. The expected strings
 * are the resource texts the grid displays.
 */
using System.ComponentModel;
using System.Drawing.Design;
using torneTec.PlatformObjects;
using torneTec.PlatformObjects.LIN;
using torneTec.PlatformObjects.UITypeEditors;
using Xunit;

namespace LINMonitoring.Tests
{
    public class GridTests
    {
        private static void AssertShown(object component, string property, string displayName, string description, string category = null)
        {
            // The collection indexer yields null for an unknown name, so a misspelt property fails
            // at IsBrowsable with a NullReferenceException rather than with an assertion message.
            PropertyDescriptor descriptor = TypeDescriptor.GetProperties(component)[property];
            Assert.True(descriptor.IsBrowsable);
            Assert.Equal(displayName, descriptor.DisplayName);
            if (description != null)
            {
                Assert.Equal(description, descriptor.Description);
            }
            if (category != null)
            {
                Assert.Equal(category, descriptor.Category);
            }
        }

        [Fact]
        public void PlatformPropertiesShowWithTheirResourceNames()
        {
            LINMonitoringPlatform platform = Host.Create();

            AssertShown(platform, "LINSettings", "LIN settings", "Information about LIN settings", "LIN settings");
            AssertShown(platform, "InterfaceSelectionForPropertyGrid", "Interface selection", "Information about interface selection", "LIN interface selection");
            AssertShown(platform, "InterfaceSearchAttributes", "Search attributes", "Contains the properties that are needed to search LIN interfaces connected to a host PC.", "LIN interface selection");
            Assert.Equal("General settings", TypeDescriptor.GetProperties(platform)["GeneralSettings"].Category);

            // The grid edits the baud rate through the string property BaudRateForPropertyGrid,
            // while the numeric BaudRate stays hidden, as the last check in this group expects.
            AssertShown(platform.LINSettings, "BaudRateForPropertyGrid", "Bus baud rate", "LIN bus baud rate");
            AssertShown(platform.LINSettings, "ProtocolVersion", "Protocol version", "LIN protocol version");
            AssertShown(platform.LINSettings, "ChecksumCalculation", "Checksum configuration", "Checksum configuration of LIN message");
            Assert.False(TypeDescriptor.GetProperties(platform.LINSettings)["BaudRate"].IsBrowsable);

            PmLINFrameChecksumConfiguration frame = platform.LINSettings.ChecksumCalculation.Item(0);
            AssertShown(frame, "FrameID", "Frame ID", "Checksum configuration frame ID");
            AssertShown(frame, "FrameName", "Frame name", "Checksum configuration frame name");
            AssertShown(frame, "ChecksumType", "Checksum type", "Checksum type of LIN message frame");

            // The description is long, so it is passed as null here and then checked by its
            // opening words on the next line.
            AssertShown(platform.InterfaceSearchAttributes, "IpAddresses", "IP address list", null);
            Assert.StartsWith("List of IPv4 addresses of LIN devices", TypeDescriptor.GetProperties(platform.InterfaceSearchAttributes)["IpAddresses"].Description);
            // The list object carries its own DisplayNameAttribute, "IP addresses", which differs
            // from the property's display name "IP address list".
            Assert.Equal("IP addresses", ((DisplayNameAttribute)TypeDescriptor.GetAttributes(platform.InterfaceSearchAttributes.IpAddresses)[typeof(DisplayNameAttribute)]).DisplayName);
            AssertShown(platform.InterfaceSearchAttributes.IpAddresses[0], "IpAddress", "IP address", null);
        }

        [Fact]
        public void EditorsAreFoundForTheBaudRateAndTheInterfaceSelection()
        {
            LINMonitoringPlatform platform = Host.Create();

            object selectionEditor = TypeDescriptor.GetProperties(platform)["InterfaceSelectionForPropertyGrid"].GetEditor(typeof(UITypeEditor));
            // GetEditStyle is called without a context. The interface selection opens a modal
            // dialog, and the baud rate opens a drop-down list.
            Assert.Equal(UITypeEditorEditStyle.Modal, Assert.IsType<InterfaceSelectionUITypeEditor>(selectionEditor).GetEditStyle());
            object baudRateEditor = TypeDescriptor.GetProperties(platform.LINSettings)["BaudRateForPropertyGrid"].GetEditor(typeof(UITypeEditor));
            Assert.Equal(UITypeEditorEditStyle.DropDown, Assert.IsType<DSLINBaudRateSelectionTypeEditor>(baudRateEditor).GetEditStyle());
        }
    }
}
