// Stand-in for the LIN device (torneTec.ControlDesk.Devices.LIN): its channels and device properties come from a data file such as lin-device.txt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Provider;
using torneTec.ControlDesk.Devices.DaqProcessor;
using torneTec.MessageHandlerWrapper;
using torneTec.MessageHandlerWrapper.Interfaces;

namespace torneTec.ControlDesk.Devices.LIN
{
    public interface ILinPlatformBase
    {
        int LINPlatformBase_UpdateLINInterfaceView();
        int LINPlatformBase_GetAvailableChannels(ref string[] availableVendorNames, ref object[] availableChannels, string ipAddresses);
    }

    /// <summary>
    /// The LIN device. Data file lines (# starts a comment):
    /// "vendor; NAME", "channel; VENDOR; INTERFACE; SERIAL; CHANNEL ID; CAPABILITIES[; IP ADDRESS]",
    /// "property; NAME; VALUE" (a whole number, or a string in double quotes) and "error; CODE".
    /// </summary>
    public class LinDevice : ILinPlatformBase, IDaqProcessorCreator
    {
        private const string SearchAttributesProperty = "LINInterface_SearchAttributes_IpAddresses";

        private readonly List<string> vendors = new List<string>();
        private readonly List<KeyValuePair<object[], string>> channels = new List<KeyValuePair<object[], string>>();
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        private int errorCode;

        /// <summary>Reads the device from a data file; a malformed line throws a FormatException.</summary>
        public static LinDevice Load(string path)
        {
            LinDevice device = new LinDevice();
            int lineNumber = 0;
            foreach (string rawLine in File.ReadAllLines(path))
            {
                lineNumber++;
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                string[] fields = line.Split(';').Select(f => f.Trim()).ToArray();
                switch (fields[0])
                {
                    case "vendor" when fields.Length == 2:
                        device.vendors.Add(fields[1]);
                        break;
                    case "channel" when (fields.Length == 6 || fields.Length == 7) && device.vendors.Contains(fields[1]):
                        object[] channel = { fields[1], fields[2], fields[3], fields[4], uint.Parse(fields[5], CultureInfo.InvariantCulture) };
                        device.channels.Add(new KeyValuePair<object[], string>(channel, fields.Length == 7 ? fields[6] : null));
                        break;
                    case "property" when fields.Length == 3:
                        device.properties[fields[1]] = ParseValue(fields[2]);
                        break;
                    case "error" when fields.Length == 2:
                        device.errorCode = int.Parse(fields[1], CultureInfo.InvariantCulture);
                        break;
                    default:
                        throw new FormatException(string.Format("{0}({1}): cannot read \"{2}\"", path, lineNumber, rawLine));
                }
            }
            return device;
        }

        private static object ParseValue(string text)
        {
            if (text.Length >= 2 && text.StartsWith("\"") && text.EndsWith("\""))
            {
                return text.Substring(1, text.Length - 2);
            }
            return int.Parse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
        }

        /// <summary>What the DAQ processor's message handler handle pointed to.</summary>
        public IMessageHandlerWrapper MessageHandlerWrapper { get; private set; }

        /// <summary>What the DAQ processor's variable description provider handle pointed to.</summary>
        public IVariableDescriptionProvider VariableDescriptionProvider { get; private set; }

        public bool TryGetProperty(string name, out object value)
        {
            return properties.TryGetValue(name, out value);
        }

        /// <summary>Writes a property the device holds; false for any other name.</summary>
        public bool TrySetProperty(string name, object value)
        {
            if (!properties.ContainsKey(name))
            {
                return false;
            }
            properties[name] = value;
            return true;
        }

        public int LINPlatformBase_UpdateLINInterfaceView()
        {
            return 0;
        }

        /// <summary>
        /// Gives the vendors and one object[5] per channel found; a channel reached by IP address is
        /// found only when its address is searched (the given addresses, else the search attributes property).
        /// </summary>
        public int LINPlatformBase_GetAvailableChannels(ref string[] availableVendorNames, ref object[] availableChannels, string ipAddresses)
        {
            if (errorCode != 0)
            {
                Report(string.Format("searching the LIN channels failed with error {0}", errorCode));
                return errorCode;
            }
            string search = ipAddresses;
            object stored;
            if (string.IsNullOrEmpty(search) && properties.TryGetValue(SearchAttributesProperty, out stored))
            {
                search = stored as string;
            }
            string[] searched = (search ?? string.Empty).Split('|').Select(a => a.Trim()).ToArray();
            availableVendorNames = vendors.ToArray();
            availableChannels = channels
                .Where(c => c.Value == null || searched.Contains(c.Value))
                .Select(c => (object)c.Key.Clone())
                .ToArray();
            return 0;
        }

        /// <summary>Resolves both handles during the call and keeps what they point to.</summary>
        public void CreateDaqProcessor(IntPtr messageHandlerWrapper, IntPtr variableDescriptionProvider)
        {
            MessageHandlerWrapper = (IMessageHandlerWrapper)GCHandle.FromIntPtr(messageHandlerWrapper).Target;
            VariableDescriptionProvider = (IVariableDescriptionProvider)GCHandle.FromIntPtr(variableDescriptionProvider).Target;
        }

        private void Report(string message)
        {
            MessageWriter writer = MessageHandlerWrapper as MessageWriter;
            if (writer != null)
            {
                writer.Write(message);
            }
        }
    }
}
