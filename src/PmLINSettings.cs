using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Globalization;
using System.Drawing.Design;
using torneTec.Common.Automation;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformObjects.Common;
using torneTec.PlatformObjects.Common.Resources;
using torneTec.PlatformObjects.LIN.Properties;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;
using System.Runtime.InteropServices;

namespace torneTec.PlatformObjects.LIN
{
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [ComDefaultInterface(typeof(IPmLINSettings))]
    [Guid("D947C9BE-7545-4424-837A-7E394AFBCA1A")]
    public class PmLINSettings :
        IPmLINSettings, INotifyPropertyChanged
    {
        // reference to the platform
        private DeviceExtensionBase platform;
        /// <summary>
        /// checksum configuration
        /// </summary>
        private PmLINChecksumConfiguration checksumConfiguration;
        private bool protocolVersionIsBeingChanged;
        /// <summary>
        /// invoker for calls coming from automation threads
        /// </summary>
        private STAInvoker staInvoker = new STAInvoker();

        #region constant values

        /// <summary>
        /// protocol version property
        /// </summary>
        private const string DevPropProtocolVersion
            = "LINSettings_ProtocolVersion";
        /// <summary>
        /// baud rate property
        /// </summary>
        private const string DevPropBaudRate
            = "LINSettings_BaudRate";
        /// <summary>
        /// Frames IDs 0-31 used in LIN communication
        /// </summary>
        private const string DevPropFramesUsedInLDF0031
            = "LINSettings_FramesIDsUsedInLDF__00_31";
        /// <summary>
        /// Frames IDs 32-63 used in LIN communication
        /// </summary>
        private const string DevPropFramesUsedInLDF3263
            = "LINSettings_FramesIDsUsedInLDF__32_63";
        /// <summary>
        /// frame checksum type of one frame
        /// </summary>
        private const string DevPropFrameChecksumTypePrefix
            = "LINSettings_ChecksumTypeForFrameID";
        /// <summary>
        /// frame name of one frame
        /// </summary>
        private const string DevPropFramenamePrefix
            = "LINSettings_NameOfFrameID";
        /// <summary>
        /// extension for connect required
        /// </summary>
        private const string DevPropExtensionForConnect
            = "__ForConnect";

        /// <summary>
        /// default protocol version
        /// </summary>
        private const LINProtocolVersion LinProtocolDefault = LINProtocolVersion.ProtocolVersionAutoDetection;
        /// <summary>
        /// minimum baud rate permitted
        /// </summary>
        private const int MinBaudrateValue = 1000;
        /// <summary>
        /// maximum baud rate permitted
        /// </summary>
        private const int MaxBaudrateValue = 20000;
        /// <summary>
        /// unit of baud rate
        /// </summary>
        private const string BaudrateUnit = "kBit/s";

        /// <summary>
        /// namespace to the resource reference file (resources.resx)
        /// </summary>
        public const string ResourcesNamespace = "torneTec.PlatformObjects.LIN.Properties.LinResources";
        /// <summary>
        /// assembly for the resources (resources.resx)
        /// </summary>
        public const string ResourcesAssembly = "torneTec.Platform.LINDeviceExtension";

        #endregion


        /// <inheritdoc />
        int IPmLINSettings.BaudRate
        {
            get
            {
                // Automation calls can arrive on any thread, so they are marshalled to the STA
                // thread and re-enter this same interface member there. Only the STA call does the
                // actual work.
                if (staInvoker.InvokeRequired)
                {
                    return staInvoker.Call<int>(new STAInvoker.STACallWrapper<int>(() => ((IPmLINSettings)this).BaudRate));
                }
                // Inside the automation flag, the public setters notify the property grid
                // themselves, because no grid edit started the change.
                using (new AutomationFlag(true))
                {
                    return BaudRate;
                }
            }
            set
            {
                if (staInvoker.InvokeRequired)
                {
                    staInvoker.Call<int>(new STAInvoker.STACallWrapperVoid<int>(newValue => ((IPmLINSettings)this).BaudRate = newValue), value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    // The lock is checked before any device access, so a blocked automation write
                    // leaves the device untouched.
                    CheckConfigurationAllowed();
                    BaudRate = value;
                }
            }
        }

        /// <inheritdoc />
        IPmLINChecksumConfiguration IPmLINSettings.ChecksumCalculation
        {
            get
            {
                if (staInvoker.InvokeRequired)
                {
                    return staInvoker.Call<IPmLINChecksumConfiguration>(new STAInvoker.STACallWrapper<IPmLINChecksumConfiguration>(() => ((IPmLINSettings)this).ChecksumCalculation));
                }
                using (new AutomationFlag(true))
                {
                    return ChecksumCalculation;
                }
            }
        }

        /// <inheritdoc />
        LINProtocolVersion IPmLINSettings.ProtocolVersion
        {
            get
            {
                if (staInvoker.InvokeRequired)
                {
                    return staInvoker.Call<LINProtocolVersion>(new STAInvoker.STACallWrapper<LINProtocolVersion>(() => ((IPmLINSettings)this).ProtocolVersion));
                }
                using (new AutomationFlag(true))
                {
                    return ProtocolVersion;
                }
            }
            set
            {
                if (staInvoker.InvokeRequired)
                {
                    staInvoker.Call<LINProtocolVersion>(new STAInvoker.STACallWrapperVoid<LINProtocolVersion>(newValue => ((IPmLINSettings)this).ProtocolVersion = newValue), value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    CheckConfigurationAllowed();
                    ProtocolVersion = value;
                }
            }
        }

        /// <summary>
        /// throws if the configuration is currently not allowed for automation
        /// </summary>
        private static void CheckConfigurationAllowed()
        {
            // The automation configuration lock is an object array stored in the AppDomain under
            // this key. It is expected to be a pair of a bool and a string. It only blocks when it
            // is exactly that pair with the bool false and a string message. A missing entry, any
            // other shape, or a null message lets the write go ahead.
            object[] configurationAllowed = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
            if (null != configurationAllowed && 2 == configurationAllowed.Length && configurationAllowed[0] is bool && !(bool)configurationAllowed[0])
            {
                string message = configurationAllowed[1] as string;
                if (null != message)
                {
                    throw new InvalidOperationException(message);
                }
            }
        }

        /// <summary>
        /// contructor
        /// <remarks>do not create instances of this class; settings are managed in device extension</remarks>
        /// </summary>
        /// <param name="platform">reference to the LIN Device Extension instance</param>
        public PmLINSettings(DeviceExtensionBase platform)
            : base()
        {
            this.platform = platform;
            checksumConfiguration = new PmLINChecksumConfiguration();
            // The checksum configuration starts empty. It is filled from the device on every read
            // of ChecksumCalculation.
            protocolVersionIsBeingChanged = false;
        }

        /// <summary>
        /// returns reference to the platform object
        /// </summary>
        /// <returns>reference</returns>
        public DeviceExtensionBase GetPlatform()
        {
            return platform;
        }

        /// <summary>
        /// connection state of the platform
        /// </summary>
        [Browsable(false)]
        public ConnectionState ConnectionState
        {
            get { return platform.ConnectionState; }
        }

        /// <summary>
        /// reads he LIN protocol version from device properties
        /// </summary>
        /// <param name="protocolVersion">LIN protocol version read</param>
        /// <returns>true if successful</returns>
        public bool ReadProtocolVersion(out LINProtocolVersion protocolVersion)
        {
            bool success = false;
            protocolVersion = LinProtocolDefault;

            bool forConnect = false;
            // While disconnected, the values are read from the "__ForConnect" variant of the
            // property, which is the value that will be used for the next connect.
            if (platform.ConnectionState == ConnectionState.Disconnected)
            {
                forConnect = true;
            }

            string propName = DevPropProtocolVersion;
            if (forConnect)
            {
                propName += DevPropExtensionForConnect;
            }
            object value;
            success = platform.GetDevicePropertyValue(propName, out value);

            if (success)
            {
                // The unboxing cast expects a boxed int. Any other stored type throws
                // InvalidCastException instead of returning false.
                int devPropVal = (int)value;
                switch (devPropVal)
                {
                    // Device values 0 to 3 map to the versions. Any other number reads as auto
                    // detection, but the read still counts as successful.
                    case 0:
                        protocolVersion = LINProtocolVersion.ProtocolVersion13;
                        break;
                    case 1:
                        protocolVersion = LINProtocolVersion.ProtocolVersion20;
                        break;
                    case 2:
                        protocolVersion = LINProtocolVersion.ProtocolVersion21;
                        break;
                    case 3:
                        protocolVersion = LINProtocolVersion.ProtocolVersionAutoDetection;
                        break;
                    default:
                        protocolVersion = LinProtocolDefault;
                        break;
                }
            }

            return success;
        }

        /// <summary>
        /// sets the LIN protocol version in the device properties
        /// </summary>
        /// <param name="protocolVersion">LIN protocol version</param>
        /// <returns>true if successful</returns>
        public bool WriteProtocolVersion(LINProtocolVersion protocolVersion)
        {
            // The enum's integer value is written as-is to the plain property, without the
            // "__ForConnect" suffix.
            object value = (int)protocolVersion;
            return platform.SetDevicePropertyValue(DevPropProtocolVersion, value);
        }

        /// <summary>
        /// reads the baud rate (kbit/s) from the device properties
        /// </summary>
        /// <param name="baudRate">baud rate</param>
        /// <returns>true if successful</returns>
        public bool ReadBaudRate(out int baudRate)
        {
            // initialize the return value
            baudRate = 0;

            bool forConnect = false;
            if (platform.ConnectionState == ConnectionState.Disconnected)
            {
                forConnect = true;
            }

            // get property
            string propName = DevPropBaudRate;
            if (forConnect)
            {
                propName += DevPropExtensionForConnect;
            }
            object value;
            bool success = platform.GetDevicePropertyValue(propName, out value);

            // make additional tasks if property has been read successfully
            if (success)
            {
                baudRate = (int)value;
            }

            // return
            return success;
        }
        /// <summary>
        /// writes the baud rate (kbit/s) in the device properties
        /// </summary>
        /// <param name="baudRate">baud rate</param>
        /// <returns>true if successful</returns>
        public bool WriteBaudRate(int baudRate)
        {
            object value = baudRate;
            return platform.SetDevicePropertyValue(DevPropBaudRate, value);
        }

        /// <summary>
        /// reads information about the frame IDs used for LIN communication
        /// valid IDs 0 - 63
        /// bit n of usedFrameIDs is set if frame ID n is used
        /// </summary>
        /// <param name="usedFrameIDs">information about used frame IDs</param>
        /// <returns>true if successful</returns>
        public bool ReadUsedFrameIDs(out ulong usedFrameIDs)
        {
            ulong lowFrameIds = 0;
            ulong highFrameIds = 0;
            usedFrameIDs = 0;

            // get property value
            object value;
            bool success = platform.GetDevicePropertyValue(DevPropFramesUsedInLDF0031, out value);
            if (success)
            {
                // The cast through uint keeps the 32 bits without sign extension. An int of -1
                // becomes 0xFFFFFFFF, so only IDs 0 to 31 are marked and not all 64.
                lowFrameIds = (uint)((int)value);
            }
            // The high word is read only if the low word succeeded. Either failure leaves
            // usedFrameIDs at 0.
            if (success)
            {
                success = platform.GetDevicePropertyValue(DevPropFramesUsedInLDF3263, out value);
                if (success)
                {
                    highFrameIds = (uint)((int)value);
                }
            }

            // make additional tasks if property has been read successfully
            if (success)
            {
                // The high word is shifted into bits 32 to 63. For example, low 0x5 and high 0x1
                // give 0x100000005, which means IDs 0, 2 and 32 are used.
                usedFrameIDs = (highFrameIds << 32) + lowFrameIds;
            }

            // return
            return success;
        }

        /// <summary>
        /// indicates wether ID is used for LIN communication
        /// </summary>
        /// <param name="frameID">ID</param>
        /// <param name="usedFramesIDs">frame IDs as read with ReadUsedFrameIDs</param>
        /// <returns>true if ID is used</returns>
        public bool IsFrameIDUsed(int frameID, ulong usedFramesIDs)
        {
            // C# masks a ulong shift count to 6 bits, so frameID should stay within 0 to 63. A
            // frameID of 64 would test bit 0.
            return (((1UL << frameID) & usedFramesIDs) != 0); // is bit for this ID set ?
        }

        /// <summary>
        /// reads the frame name
        /// </summary>
        /// <param name="frameID">ID</param>
        /// <param name="frameName">frame name read</param>
        /// <returns>true if successful</returns>
        public bool ReadFrameName(int frameID, out string frameName)
        {
            frameName = string.Empty;

            // get value
            string propName = string.Format("{0}{1}", DevPropFramenamePrefix, frameID);
            object value;
            bool success = platform.GetDevicePropertyValue(propName, out value);

            // make additional tasks if property has been read successfully
            if (success)
            {
                frameName = (string)value;
            }

            // return
            return success;
        }

        /// <summary>
        /// reads the frame checksum type
        /// </summary>
        /// <param name="frameID">ID</param>
        /// <param name="forConnect">true to read the "__ForConnect" variant, as while disconnected</param>
        /// <param name="checksumType">checksum type read</param>
        /// <returns>true if successful</returns>
        public bool ReadChecksumType(int frameID, bool forConnect, out LINChecksumType checksumType)
        {
            checksumType = LINChecksumType.Automatic;

            // get value
            string propName = string.Format("{0}{1}", DevPropFrameChecksumTypePrefix, frameID);
            if (forConnect)
            {
                propName += DevPropExtensionForConnect;
            }
            object value;
            bool success = platform.GetDevicePropertyValue(propName, out value);

            // make additional tasks if property has been read successfully
            if (success)
            {
                // Device values 0 to 3 map to the checksum types. Unknown values read as Automatic
                // while still reporting success.
                int devPropVal = (int)value;
                switch (devPropVal)
                {
                    case 0:
                        checksumType = LINChecksumType.Automatic;
                        break;
                    case 1:
                        checksumType = LINChecksumType.Classic;
                        break;
                    case 2:
                        checksumType = LINChecksumType.Enhanced;
                        break;
                    case 3:
                        checksumType = LINChecksumType.DiagnosticFrame;
                        break;
                    default:
                        checksumType = LINChecksumType.Automatic;
                        break;
                }
            }

            // return
            return success;
        }

        /// <summary>
        /// writes the frame checksum type
        /// </summary>
        /// <param name="frameID">ID</param>
        /// <param name="checksumType">checksum type</param>
        /// <returns>true if successful</returns>
        public bool WriteChecksumType(int frameID, LINChecksumType checksumType)
        {
            string propName = string.Format("{0}{1}", DevPropFrameChecksumTypePrefix, frameID);
            object value = (int)checksumType;
            return platform.SetDevicePropertyValue(propName, value);
        }

        /// <summary>
        /// downloads the usedFrameIDsInformation and stores it in checksumConfiguration
        /// </summary>
        /// <param name="checksumConfiguration">
        /// PmLINChecksumConfiguration instance to store used frame IDs information
        /// </param>
        /// <returns>true if successful</returns>
        public bool ReadUsedFrameIDsInformation(ref PmLINChecksumConfiguration checksumConfiguration)
        {
            bool forConnect = false;
            // The suffix flag is set while disconnected, the same rule ReadBaudRate and
            // ReadProtocolVersion apply.
            if (platform.ConnectionState == ConnectionState.Disconnected)
            {
                forConnect = true;
            }
            ulong allUsedFrameIDs;
            bool success = ReadUsedFrameIDs(out allUsedFrameIDs);
            if (success)
            {
                for (int frameID = 0; frameID < 60; frameID++)
                {
                    // IDs not flagged as used have their entry removed. This keeps the
                    // configuration list matching the device's used-ID mask.
                    if (IsFrameIDUsed(frameID, allUsedFrameIDs))
                    {
                        string frameName;
                        success = ReadFrameName(frameID, out frameName);
                        if (success)
                        {
                            LINChecksumType checksumType;
                            success = ReadChecksumType(frameID, forConnect, out checksumType);

                            // A failed checksum read stops the loop and returns false. Frames
                            // already handled in this pass keep their updated values.
                            if (!success)
                            {
                                break;
                            }

                            // Existing entries are updated in place rather than replaced, so
                            // objects already handed to the grid or to automation stay current.
                            PmLINFrameChecksumConfiguration foundFrameChecksumConfiguration = checksumConfiguration.GetFrameChecksumConfiguration(frameID);
                            if (null != foundFrameChecksumConfiguration)
                            {
                                foundFrameChecksumConfiguration.SetFrameName(frameName);
                                foundFrameChecksumConfiguration.SetChecksumType(checksumType);
                            }
                            else
                            {
                                checksumConfiguration.AddFrameChecksumConfiguration(new PmLINFrameChecksumConfiguration(this, frameName, frameID, checksumType));
                            }
                        }
                        else
                        {
                            // A failed name read stops the loop and returns false as well.
                            break;
                        }
                    }
                    else
                    {
                        checksumConfiguration.DeleteFrameChecksumConfiguration(frameID);
                    }
                }
            }
            return success;
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// update xgrid
        /// </summary>
        /// <param name="interfacePropertyName">
        /// name of the interface property, e.g. "FrameIDsUsedForChecksum"
        /// </param>
        public void UpdateXGridProperty(string interfacePropertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(interfacePropertyName));
            }
        }

        /// <summary>
        /// property changed event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region misc



        /// <summary>
        /// gets the list of default baud rates
        /// </summary>
        /// <returns>list with predefined baud rates</returns>
        public static List<int> GetPredefinedBaudRates()
        {
            List<int> defaultBaudRates = new List<int>();
            defaultBaudRates.Clear();
            defaultBaudRates.AddRange(
                new int[] { 19200, 9600, 4800, 2400, 1200 });
            return defaultBaudRates;
        }

        /// <summary>
        /// corrects a baud rate: resulting baud rate will be checked against valid 
        /// baud rate range and rounded to steps of 100.
        /// </summary>
        /// <param name="baudRate">unverified baud rate</param>
        /// <returns>corrected baud rate</returns>
        public static int CorrectBaudRate(int baudRate)
        {
            int valueInRange = baudRate;

            // Values are clamped to 1000 to 20000 first. Both limits are multiples of 100, so
            // clamped values need no rounding. For example, 500 becomes 1000 and 25000 becomes
            // 20000.
            if (MinBaudrateValue > valueInRange)
            {
                valueInRange = MinBaudrateValue;
            }
            else if (MaxBaudrateValue < valueInRange)
            {
                valueInRange = MaxBaudrateValue;
            }
            else
            {
                // Baud rates of 1001, 1002, 1003, 1004, 1006, 1007, 1008, and 1009
                // will be corrected to 1000.
                // Baud rates of 1051 ... 1099 as well as 1100, 1101, 1102, 1103, 1104, 1106, 1007, 1008, and 1009
                // will be correct to 1100. And so on 
                int tmp = (valueInRange / 100) * 100;
                if (valueInRange != tmp)
                {
                    if (50 > System.Math.Abs(valueInRange - tmp))
                    {
                        valueInRange = tmp;
                    }
                    else
                    {
                        valueInRange = tmp + 100;
                    }
                }
            }

            return valueInRange;
        }

        /// <summary>
        /// formats a baud rate given as int value to a formatted string
        /// </summary>
        /// <param name="baudRate">baud rate to be formatted</param>
        /// <returns>string</returns>
        public static string BaudRateToString(int baudRate, bool appendUnit)
        {
            // The rate is given in bit/s and is shown in kBit/s with a dot before the last three
            // digits. For example, 19200 becomes "19.200", 20000 becomes "20", and 999 stays
            // "999".
            string formattedRateString = string.Format("{0}", baudRate);
            if (3 < formattedRateString.Length)
            {
                int stringOffset = formattedRateString.Length - 3;
                string firstSubString = formattedRateString.Substring(0, stringOffset);
                string secondSubString = formattedRateString.Substring(stringOffset);
                if ("000" == secondSubString)
                {
                    formattedRateString = firstSubString;
                }
                else
                {
                    formattedRateString = string.Format("{0}.{1}", firstSubString, secondSubString);
                }
            }
            if (appendUnit)
            {
                formattedRateString += string.Format(" {0}", BaudrateUnit);
            }
            return formattedRateString;
        }

        /// <summary>
        /// formats a baud rate given as string value (as shown in GUI) to an int value
        /// </summary>
        /// <param name="baudRateString">baud rate to be formatted</param>
        /// <returns>int</returns>
        public static int BaudRateFromString(string baudRateString)
        {
            string trimmedRateString = string.Empty;
            // Leading non-digits are skipped, and only the first '.' or ',' after a digit counts
            // as the separator. The first other character after the number ends the parse, so the
            // trailing unit text is dropped.
            System.CharEnumerator enumerator = baudRateString.GetEnumerator();
            bool gotNumber = false;
            bool gotDecimalSeparator = false;
            while (enumerator.MoveNext())
            {
                if (char.IsDigit(enumerator.Current))
                {
                    trimmedRateString += enumerator.Current.ToString();
                    gotNumber = true;
                }
                else
                {
                    if ('.' == enumerator.Current || ',' == enumerator.Current)
                    {
                        if (gotNumber && !gotDecimalSeparator)
                        {
                            trimmedRateString += ".";
                            gotDecimalSeparator = true;
                            continue;
                        }
                    }
                    if (gotNumber)
                    {
                        break;
                    }
                }
            }
            trimmedRateString.Trim(new char[] { '.' });
            // The fraction is padded or cut to three digits, which turns kBit/s into bit/s. For
            // example, "19.2 kBit/s" becomes "19"+"200", which gives 19200, and "20" becomes
            // "20000".
            int indexOfDecimalSeparator = trimmedRateString.IndexOf('.');
            if (0 <= indexOfDecimalSeparator)
            {
                string firstPart = trimmedRateString.Substring(0, indexOfDecimalSeparator);
                string secondPart = trimmedRateString.Substring(indexOfDecimalSeparator + 1);
                while (3 > secondPart.Length)
                {
                    secondPart += "0";
                }
                trimmedRateString = firstPart + secondPart.Substring(0, 3);
            }
            else
            {
                trimmedRateString += "000";
            }
            // Input with no digits ends up as "000" and parses to 0. Strings are capped at 7
            // characters. A failed parse also returns 0.
            if (0 == trimmedRateString.Length)
            {
                trimmedRateString = "0";
            }
            else if (7 < trimmedRateString.Length)
            {
                trimmedRateString = trimmedRateString.Substring(0, 7);
            }
            int retBaudRate;
            int.TryParse(trimmedRateString, NumberStyles.Integer, null, out retBaudRate);
            return retBaudRate;
        }

        #endregion

        #region DeviceExtensionAutomationObjects
        /// <summary>
        /// baud rate setting
        /// </summary>
        [Browsable(false)]
        public int BaudRate
        {
            get
            {
                //read value from device
                int baudRate;
                if (!ReadBaudRate(out baudRate))
                {
                    throw new COMException(CommonResources.IDS_EXCEPT_PROP_READ_ERROR);
                }
                return baudRate;
            }
            set
            {
                // check connection state
                platform.CheckDeviceStateDisconnected();

                // validate/correct baud rate
                int rateValidated = CorrectBaudRate(value);

                // write LIN bus baud rate in platform
                if (!WriteBaudRate(rateValidated))
                {
                    throw new COMException(CommonResources.IDS_EXCEPT_PROP_WRITE_ERROR);
                }

                // update xgrid?
                if (AutomationFlag.IsAutomated)
                {
                    UpdateXGridProperty("BaudRateForPropertyGrid");
                }
            }
        }

        /// <summary>
        /// hack to show the baudrate in the tool user interface in 'xxx.x' kBaud as calculated by devicetool
        /// </summary>
        [SortOrder(-1)]
        [LocalizableDisplayName("IDS_DISPLAY_NAME_Property_LINSettings_BaudRate", ResourcesNamespace, ResourcesAssembly)]
        [LocalizableDescription("IDS_DESCRIPTION_Property_LINSettings_BaudRate", ResourcesNamespace, ResourcesAssembly)]
        [HelpID(50380804)]
        [Editor(typeof(DSLINBaudRateSelectionTypeEditor), typeof(UITypeEditor))]
        [DependencyInvokeBinding("ConnectionState", ConnectionState.Connected)]
        [Unit(BaudrateUnit)]
        public string BaudRateForPropertyGrid
        {
            get
            {
                // This shows the stored bit/s value in kBit/s without the unit, because the Unit
                // attribute supplies the unit. Read failures surface as a COMException from
                // BaudRate.
                return BaudRateToString(BaudRate, false);
            }
            set
            {
                // Text typed in the grid, or an item picked from the drop-down with its unit, is
                // converted back to bit/s and then clamped and rounded by BaudRate.
                BaudRate = BaudRateFromString(value);
            }
        }

        /// <summary>
        /// protocol version setting
        /// </summary>
        [SortOrder(-2)]
        [LocalizableDisplayName("IDS_DISPLAY_NAME_Property_LINSettings_ProtocolVersion", ResourcesNamespace, ResourcesAssembly)]
        [LocalizableDescription("IDS_DESCRIPTION_Property_LINSettings_ProtocolVersion", ResourcesNamespace, ResourcesAssembly)]
        [HelpID(50380805)]
        [DependencyInvokeBinding("ConnectionState", ConnectionState.Connected)]
        public LINProtocolVersion ProtocolVersion
        {
            get
            {
                //read value from device
                LINProtocolVersion protocolVersion;
                if (!ReadProtocolVersion(out protocolVersion))
                {
                    throw new COMException(CommonResources.IDS_EXCEPT_PROP_READ_ERROR);
                }
                return protocolVersion;

            }
            set
            {
                // MessageBox pumps messages, so the grid can set this property again while the
                // dialog is open. The flag makes such a nested set do nothing.
                if (!protocolVersionIsBeingChanged)
                {
                    // check connection state
                    platform.CheckDeviceStateDisconnected();

                    // validate
                    if (!Enum.IsDefined(typeof(LINProtocolVersion), value))
                    {
                        throw new ArgumentException();
                    }

                    // The checksum warning dialog is shown only for interactive edits. Automation
                    // never gets a modal dialog.
                    if (!AutomationFlag.IsAutomated)
                    {
                        // LIN 1.3 knows only the classic checksum, so frames set to Enhanced are
                        // collected before the user is asked.
                        if (LINProtocolVersion.ProtocolVersion13 == value)
                        {
                            // Matches are collected into a separate list first, so the
                            // configuration is never modified while it is being enumerated.
                            List<PmLINFrameChecksumConfiguration> enhancedChecksumFramesConfigurations = new List<PmLINFrameChecksumConfiguration>();
                            enhancedChecksumFramesConfigurations.Clear();
                            foreach (PmLINFrameChecksumConfiguration configuration in checksumConfiguration)
                            {
                                if (LINChecksumType.Enhanced == configuration.ChecksumType)
                                {
                                    enhancedChecksumFramesConfigurations.Add(configuration);
                                }
                            }
                            if (0 < enhancedChecksumFramesConfigurations.Count)
                            {
                                // The flag is set immediately before the dialog and cleared
                                // immediately after it, so nested sets are only ignored while the
                                // dialog is open.
                                protocolVersionIsBeingChanged = true;
                                DialogResult res = MessageBox.Show(LinResources.IDS_LINChecksumConfigurationWarningDialog_ErrorText_WrongChecksum, LinResources.IDS_LINChecksumConfigurationWarningDialog_Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                                protocolVersionIsBeingChanged = false;
                                // Answering No still writes the new version, and the Enhanced
                                // entries are left unchanged.
                                if (DialogResult.Yes == res)
                                {
                                    foreach (PmLINFrameChecksumConfiguration configuration in enhancedChecksumFramesConfigurations)
                                    {
                                        configuration.ChecksumType = LINChecksumType.Automatic;
                                        configuration.UpdateXGridProperty("ChecksumType");
                                    }
                                }
                            }
                        }

                    }

                    // write in platform
                    if (!WriteProtocolVersion(value))
                    {
                        throw new COMException(CommonResources.IDS_EXCEPT_PROP_WRITE_ERROR);
                    }

                    // update xgrid?
                    if (AutomationFlag.IsAutomated)
                    {
                        UpdateXGridProperty("ProtocolVersion");
                    }
                }
            }
        }

        // checksum settings

        /// <summary>
        /// checksum configuration
        /// </summary>
        [SortOrder(-3)]
        [LocalizableDisplayName("IDS_DISPLAY_NAME_Property_LINSettings_ChecksumConfiguration", ResourcesNamespace, ResourcesAssembly)]
        [LocalizableDescription("IDS_DESCRIPTION_Property_LINSettings_ChecksumConfiguration", ResourcesNamespace, ResourcesAssembly)]
        [HelpID(50380808)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public PmLINChecksumConfiguration ChecksumCalculation
        {
            get
            {
                // Every read downloads the used-ID information from the device again, and it
                // throws if that download fails.
                if (!ReadUsedFrameIDsInformation(ref checksumConfiguration))
                {
                    throw new COMException(CommonResources.IDS_EXCEPT_PROP_READ_ERROR);
                }
                return checksumConfiguration;
            }
        }
        #endregion
    }


    /// <summary>
    /// implements the selection of predefined baud rates in PropertyGrid
    /// </summary>
    public class DSLINBaudRateSelectionTypeEditor : UITypeEditor
    {
        private IWindowsFormsEditorService typeEditorService;
        private ListBox predefinedBaudRateList;

        private bool selectionPerformed;

        /// <summary>
        /// constructor
        /// </summary>
        public DSLINBaudRateSelectionTypeEditor()
            : base()
        {
            typeEditorService = null;
            predefinedBaudRateList = new ListBox();
            selectionPerformed = false;

            predefinedBaudRateList.BorderStyle = BorderStyle.None;
            predefinedBaudRateList.SelectionMode = SelectionMode.One;
            predefinedBaudRateList.MouseMove += new MouseEventHandler(PredefinedBaudRateList_MouseMove);
            predefinedBaudRateList.MouseClick += new MouseEventHandler(PredefinedBaudRateList_MouseClick);
            predefinedBaudRateList.KeyDown += new KeyEventHandler(PredefinedBaudRateList_KeyDown);

            List<int> predefinedBaudRates = PmLINSettings.GetPredefinedBaudRates();

            predefinedBaudRateList.Items.Clear();
            foreach (int rate in predefinedBaudRates)
            {
                predefinedBaudRateList.Items.Add(PmLINSettings.BaudRateToString(rate, true));
            }
            // The list is sized to fit all items exactly, so the drop-down needs no scrollbar.
            predefinedBaudRateList.Height = predefinedBaudRateList.ItemHeight * predefinedBaudRateList.Items.Count;
        }

        private void PredefinedBaudRateList_MouseMove(object sender, MouseEventArgs e)
        {
            // Hovering moves the selection, so the item under the mouse is the one a click
            // commits.
            int index = predefinedBaudRateList.IndexFromPoint(e.Location);
            if (0 <= index && predefinedBaudRateList.Items.Count > index)
            {
                if (predefinedBaudRateList.SelectedIndex != index)
                {
                    predefinedBaudRateList.SelectedIndex = index;
                }
            }
        }
        private void PredefinedBaudRateList_MouseClick(object sender, MouseEventArgs e)
        {
            if (null != typeEditorService)
            {
                // This flag separates a commit from a dismissal. Closing with Escape or by
                // clicking outside leaves the value unchanged.
                selectionPerformed = true;
                typeEditorService.CloseDropDown();
            }
        }
        private void PredefinedBaudRateList_KeyDown(object sender, KeyEventArgs e)
        {
            if (null != typeEditorService)
            {
                if (Keys.Enter == e.KeyCode)
                {
                    selectionPerformed = true;
                    typeEditorService.CloseDropDown();
                }
            }
        }

        /// <summary>
        /// implements ITypeEditor.EditValue
        /// </summary>
        /// <param name="context">additional context information in object suitable for GUI</param>
        /// <param name="provider">type service provider in object suitable for GUI</param>
        /// <param name="value">the GUI object the value shall be updated for</param>
        /// <returns>resulting value as object</returns>
        public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            object resultValue = value;
            if (null != provider)
            {
                typeEditorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
                if (null != typeEditorService)
                {
                    // The current value is preselected only when its text matches an item exactly,
                    // unit included.
                    int index = predefinedBaudRateList.FindStringExact(resultValue.ToString());
                    if (-1 != index)
                    {
                        predefinedBaudRateList.SelectedIndex = index;
                    }
                    typeEditorService.DropDownControl(predefinedBaudRateList);
                    if (selectionPerformed)
                    {
                        // The result is the display string with its unit, and the property setter
                        // parses it.
                        resultValue = predefinedBaudRateList.SelectedItem;
                        selectionPerformed = false;
                    }
                    // The service is cleared after use, so clicks and keys outside an open
                    // drop-down do nothing.
                    typeEditorService = null;
                }
            }
            return resultValue;
        }

        /// <summary>
        /// implements ITypeEditor.GetEditStyle
        /// </summary>
        /// <param name="context">additional context information in object suitable for GUI</param>
        /// <returns>editor style</returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// implements ITypeEditor.IsDropDownResizable
        /// </summary>
        public override bool IsDropDownResizable
        {
            get { return false; }
        }
    }

    /// <summary>
    /// List of IP addresses as they are displayed in the PropertyGrid.
    /// </summary>
    [ComVisible(true)]
    [Guid("24A91D8E-8E3C-4F69-85A7-B5E5BB960384")]
    [LocalizableDisplayName("Category_LINInterfaceSelection_SearchAttributes_DisplayString", PmLINSettings.ResourcesNamespace, PmLINSettings.ResourcesAssembly)]
    public class DSLINSearchAttributesIpAddressList : List<DSLINSearchAttributesIpAddressListItem>
    {
        /// <summary>
        /// Reference to the parent PmLINInterfaceSelection instance which holds all the settings.
        /// </summary>
        private PmLINInterfaceSelection interfaceSelection;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="interfaceSelection">Reference to the parent PmLINInterfaceSelection instance.</param>
        public DSLINSearchAttributesIpAddressList(PmLINInterfaceSelection interfaceSelection)
        {
            this.interfaceSelection = interfaceSelection;
        }

        /// <summary>
        /// Checks whether the list content differes from the one holded by the device property
        /// next to the parent object.
        /// </summary>
        /// <param name="newIpAddressesArray">New list content to compare with.</param>
        /// <returns>Whether there is a difference or not.</returns>
        private bool IpAddressesChanged(string[] newIpAddressesArray)
        {
            // A different count always means a change. With equal counts, the addresses are
            // compared position by position, so another order or other duplicates are a change.
            if (Count != newIpAddressesArray.Length)
            {
                return true;
            }
            for (int index = 0; index < Count; index++)
            {
                if (newIpAddressesArray[index].Equals(this[index].IpAddress))
                {
                    continue;
                }
                else                
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Update the list content by reading the device property holded by the parent object.
        /// </summary>
        public void ReadFromDeviceProperty()
        {
            string[] ipAddresses
                = interfaceSelection.InterfaceSearchAttributes.IPAddressesArray;

            // The list is rebuilt only on a difference, so existing item objects survive reads
            // that bring no change.
            if (IpAddressesChanged(ipAddresses))
            {
                Clear();
                foreach (string ipAddress in ipAddresses)
                {
                    Add(new DSLINSearchAttributesIpAddressListItem(ipAddress, this));
                }
            }
        }

        /// <summary>
        /// Write the list content into the device property of the parent object.
        /// </summary>
        public void WriteToDeviceProperty()
        {
            // While the addresses are inherited, the list is never written back to the device
            // property.
            if (!interfaceSelection.IpAddressInheritanceEnabled)
            {
                List<string> newIpAddressesArray = new List<string>();
                foreach (DSLINSearchAttributesIpAddressListItem currentIpAddress in this)
                {
                    newIpAddressesArray.Add(currentIpAddress.IpAddress);
                }
                interfaceSelection.InterfaceSearchAttributes.IPAddressesArray
                    = newIpAddressesArray.ToArray();
            }
        }

        /// <summary>
        /// Adds a default entry to the list and writes the new content to the device property.
        /// </summary>
        public void AddNewItem()
        {
            if (!interfaceSelection.IpAddressInheritanceEnabled)
            {
                // The list is reloaded before the change, so the write-back starts from the
                // current device content.
                ReadFromDeviceProperty();
                Add(new DSLINSearchAttributesIpAddressListItem("0.0.0.0", this));
                WriteToDeviceProperty();
            }
        }

        /// <summary>
        /// Removes one item from the list and writes the new content to the device property.
        /// </summary>
        /// <param name="index">
        /// Zero-based index of the item to be removed.
        /// </param>
        public void RemoveItemAt(int index)
        {
            if (!interfaceSelection.IpAddressInheritanceEnabled)
            {
                ReadFromDeviceProperty();
                // An index at or beyond Count is ignored and nothing is written. A negative index
                // throws from List.RemoveAt.
                if (index < Count)
                {
                    RemoveAt(index);
                    WriteToDeviceProperty();
                }
            }
        }
    }

    /// <summary>
    /// Describer class of DSLINSearchAttributesIpAddressList which provide infromation
    /// about the type to display in a PropertyGrid instance.
    /// </summary>
    public class DSLINSearchAttributesIpAddressListDescriptor : CollectionDescriptor
    {
        public DSLINSearchAttributesIpAddressListDescriptor(object instance)
            : base(instance)
        {
        }

        /// <summary>
        /// Casted instance containing the list content as well as the settings.
        /// </summary>
        private DSLINSearchAttributesIpAddressList IpAddressesList
        {
            get { return Instance as DSLINSearchAttributesIpAddressList; }
        }

        /// <summary>
        /// Whether adding entries to list is supported.
        /// </summary>
        public override bool IsAddingSupported
        {
            get { return true; }
        }

        /// <summary>
        /// Adding new entry to list.
        /// </summary>
        public override void Add()
        {
            // Both overrides delegate to the list, which applies the inheritance check and writes
            // back to the device.
            if (IsAddingSupported && (null != IpAddressesList))
            {
                IpAddressesList.AddNewItem();
            }
        }

        /// <summary>
        /// Whether removing entries of list is supported.
        /// </summary>
        public override bool IsRemovingSupported
        {
            get { return true; }
        }

        /// <summary>
        /// Remove one entry of the list.
        /// </summary>
        /// <param name="index">Index of the entry to remove.</param>
        public override void RemoveAt(int index)
        {
            if (IsAddingSupported && (null != IpAddressesList))
            {
                IpAddressesList.RemoveItemAt(index);
            }
        }
    }
}
