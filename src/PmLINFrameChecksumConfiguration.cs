using System.ComponentModel;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformObjects.Common.Resources;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.PlatformObjects.LIN
{
    /// <summary>
    /// Checksum configuration of one LIN frame: its ID, its name and its checksum type.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IPmLINFrameChecksumConfiguration))]
    [Guid("5E0C1F3A-9B2D-4C7E-8A41-6D2F0B9C3E57")]
    public class PmLINFrameChecksumConfiguration :
        IPmLINFrameChecksumConfiguration, INotifyPropertyChanged
    {
        /// <summary>
        /// The LIN settings the frame belongs to
        /// </summary>
        private PmLINSettings settings;
        private string frameName;
        private int frameID;
        private LINChecksumType checksumType;

        /// <summary>
        /// Creates a new PmLINFrameChecksumConfiguration instance
        /// </summary>
        /// <param name="settings">The LIN settings the frame belongs to.</param>
        /// <param name="frameName">Frame name</param>
        /// <param name="frameID">Frame ID</param>
        /// <param name="checksumType">Checksum type</param>
        public PmLINFrameChecksumConfiguration(PmLINSettings settings, string frameName, int frameID, LINChecksumType checksumType)
        {
            this.settings = settings;
            this.frameName = frameName;
            this.frameID = frameID;
            this.checksumType = checksumType;
        }

        /// <summary>
        /// Frame ID as a number
        /// </summary>
        [Browsable(false)]
        public int FrameIdentifier
        {
            get { return frameID; }
        }

        /// <summary>
        /// Frame ID as shown in the property grid, e.g. "10 (0x0A)"
        /// </summary>
        [LocalizableDisplayName("IDS_DISPLAY_NAME_Property_LINSettings_ChecksumConfiguration_FrameID", PmLINSettings.ResourcesNamespace, PmLINSettings.ResourcesAssembly)]
        [LocalizableDescription("IDS_DESCRIPTION_Property_LINSettings_ChecksumConfiguration_FrameID", PmLINSettings.ResourcesNamespace, PmLINSettings.ResourcesAssembly)]
        public LINFrameIdentifierDisplay FrameID
        {
            get { return new LINFrameIdentifierDisplay(frameID); }
        }

        /// <summary>
        /// Frame name
        /// </summary>
        [LocalizableDisplayName("IDS_DISPLAY_NAME_Property_LINSettings_ChecksumConfiguration_FrameName", PmLINSettings.ResourcesNamespace, PmLINSettings.ResourcesAssembly)]
        [LocalizableDescription("IDS_DESCRIPTION_Property_LINSettings_ChecksumConfiguration_FrameName", PmLINSettings.ResourcesNamespace, PmLINSettings.ResourcesAssembly)]
        public string FrameName
        {
            get { return frameName; }
        }

        /// <summary>
        /// Checksum type; a new value is written to the device
        /// </summary>
        [LocalizableDisplayName("IDS_DISPLAY_NAME_Property_LINSettings_ChecksumConfiguration_ChecksumType", PmLINSettings.ResourcesNamespace, PmLINSettings.ResourcesAssembly)]
        [LocalizableDescription("IDS_DESCRIPTION_Property_LINSettings_ChecksumConfiguration_ChecksumType", PmLINSettings.ResourcesNamespace, PmLINSettings.ResourcesAssembly)]
        public LINChecksumType ChecksumType
        {
            get { return checksumType; }
            set
            {
                // check connection state
                settings.GetPlatform().CheckDeviceStateDisconnected();

                // write checksum type in platform
                if (!settings.WriteChecksumType(frameID, value))
                {
                    throw new COMException(CommonResources.IDS_EXCEPT_PROP_WRITE_ERROR);
                }
                checksumType = value;

                // update xgrid?
                if (AutomationFlag.IsAutomated)
                {
                    UpdateXGridProperty("ChecksumType");
                }
            }
        }

        /// <summary>
        /// keeps the frame name read from the device
        /// </summary>
        /// <param name="frameName">frame name</param>
        public void SetFrameName(string frameName)
        {
            this.frameName = frameName;
        }

        /// <summary>
        /// keeps the checksum type read from the device
        /// </summary>
        /// <param name="checksumType">checksum type</param>
        public void SetChecksumType(LINChecksumType checksumType)
        {
            this.checksumType = checksumType;
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// update xgrid
        /// </summary>
        /// <param name="interfacePropertyName">name of the interface property, e.g. "ChecksumType"</param>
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
    }
}
