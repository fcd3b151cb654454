/*
 * Exposes a LIN monitoring platform to platform management and to COM automation, on top of
 * InheritanceDeviceExtensionBase. The constructor creates three LIN settings objects with this
 * instance as their owner, and the property grid and the automation interface both hand out those
 * same objects. Each explicit automation member first asks m_STAInvoker whether the call must be
 * forwarded. If so, it rebuilds itself as a delegate and runs through the invoker; otherwise it
 * calls the base or class member inside an AutomationFlag scope. After a successful Create, the
 * device receives the message handler wrapper and the shared variable description provider as GC
 * handle pointers, and GetRasterProvider later stores the current variable description and raster
 * provider on that same provider object.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using torneTec.ControlDesk.Devices.DaqProcessor;
using torneTec.ControlDesk.ReentrancyLib.Sync;
using torneTec.Common.Automation;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Provider;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using torneTec.Common.VariableFramework.RasterService.Provider.OnChange;
using torneTec.GenericFSDataAccess.Classes;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.LegacyVarDescInterfaces;
using torneTec.LegacyVarDescWrapper;
using torneTec.MessageHandlerWrapper;
using torneTec.MessageHandlerWrapper.Interfaces;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformObjects.Common.Inheritance;
using torneTec.PlatformObjects.ControlDeskPlatform;
using torneTec.PlatformObjects.Controls.InterfaceSelectionWizardPage;
using torneTec.PlatformObjects.LIN;
using torneTec.PlatformObjects.UITypeEditors;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;
using PmLINMonitoring = torneTec.PlatformManagement.Automation.IPmLINMonitoringPlatform;
using VariableFrameworkBusModel = torneTec.ControlDesk.BusDecoder.VariableFrameworkBusModel;

// ReSharper disable InconsistentNaming
namespace torneTec.PlatformObjects
{
    /// <summary>
    /// LIN Monitoring platform
    /// </summary>
    [Guid("7F4CFBAC-6E50-4CF1-8E9E-A087F25D9407")]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(PmLINMonitoring))]
    [Configure(false)]
    public class LINMonitoringPlatform :
        InheritanceDeviceExtensionBase,
        PmLINMonitoring,
        IPlatformCalibration,
        IPlatformMeasurement,
        IConnectionEvents,
        ICalibrationEvents,
        IMeasurementEvents,
        IConnectionDeviceEvents,
        ICalibrationDeviceEvents,
        IMeasurementDeviceEvents
    {
        #region | Fields & constants |

        // Interfaces
        private PmLINSettings linSettings;
        /// <summary>
        /// Like linSettings, this settings object is created once in the constructor with this
        /// platform as its owner and is never replaced. Both the grid property and the automation
        /// property return this same instance.
        /// </summary>
        private PmLINGeneralSettings linGeneralSettings;
        /// <summary>
        /// Shared by the AddPlatform wizard page, the grid editor and automation, so a change made
        /// through one of them is visible to the others. The automation getter refreshes its
        /// channel list before returning it.
        /// </summary>
        private PmLINInterfaceSelection linInterfaceSelection;

        /// <summary>
        /// The order of the group "LINInterfaceSelection" in the platform module's XGrid.
        /// </summary>
        public const int sortOrderInterfaceSelection = 28000;

        /// <summary>
        /// Name of the device property that IPAddressPropertyName reports to the base class.
        /// </summary>
        private const string DevPropSearchAttributesIpAddressesInherited = "LINInterface_SearchAttributes_IpAddresses_Inherited";

        /// <summary>
        /// Each automation member asks this object through InvokeRequired whether it must forward
        /// the call, and if so hands it a delegate to run through Call.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        /// <summary>
        /// Turns a legacy variable description into a modern root description in GetRasterProvider.
        /// SupportVariableDescription builds its own facade instead of using this one.
        /// </summary>
        private readonly LegacyVarDescFacade legacyVarDescFacade = new LegacyVarDescFacade();
        /// <summary>
        /// Created during field initialisation, before the constructor body runs. It is passed to
        /// the device in CreateDaqProcessor and later updated in place by GetRasterProvider, so the
        /// device and this class share one instance.
        /// </summary>
        private readonly IVariableDescriptionProvider provider = VariableFrameworkBusModel.Raster.VariableDescriptionProviderFactory.CreateVariableDescriptionProvider();
       
        /// <summary>
        /// Set in the constructor and cleared in Dispose(true). CreateDaqProcessor passes it to the
        /// device as a GC handle pointer.
        /// </summary>
        private IMessageHandlerWrapper messageHandlerWrapper;

        #endregion

        #region | Ctor |
        /// <summary>
        /// Ctor
        /// </summary>
        public LINMonitoringPlatform()
        {
            // Each settings object receives this platform, so it is built only after the field
            // initialisers above have run.
            linSettings = new PmLINSettings(this);
            linInterfaceSelection = new PmLINInterfaceSelection(this);
            linGeneralSettings = new PmLINGeneralSettings(this);
            var messageHandlerWrapperFactory = new MessageHandlerWrapperFactory();
            // The display name lambda is evaluated whenever the wrapper calls it, not now, so it
            // always reflects the current PoDisplayName.
            messageHandlerWrapper = messageHandlerWrapperFactory.Create(6, 250, () => PoDisplayName);
        }
        #endregion

        #region | Platform Management |
        #region | interhited/override from InheritanceDeviceExtensionBase |

        /// <summary>
        /// <see cref="InheritanceDeviceExtensionBase.GetDeviceGuid"/>
        /// </summary>
        protected override Guid GetDeviceGuid()
        {
            // Fixed device GUID the base class uses to identify this device type. Its value must
            // stay the same for a given platform.
            return new Guid("FE6593B7-DA72-4FA6-A108-4C86CBB53E82");
        }

        /// <summary>
        /// <see cref="InheritanceDeviceExtensionBase.ProvidedPlatformType"/>
        /// </summary>
        public override PfmPlatformType ProvidedPlatformType
        {
            // Identifies this platform to platform management as the LIN monitoring type.
            get { return PfmPlatformType.PFMT_LIN_Monitoring; }
        }

        /// <summary>
        /// <see cref="InheritanceDeviceExtensionBase.Capabilities"/>
        /// </summary>
        [Browsable(false)]
        public new torneTec.PlatformManagement.Automation.Capabilities Capabilities
        {
            // Set explicitly the Capabilities value used within the IPlatformManagement interface.
            // This way it is not necessary to overload every virtual Business methods of a platform
            // to check the state of the inherited property.
            get { return torneTec.PlatformManagement.Automation.Capabilities.IVICapabilityCapabilityGetIsAssignable; }
        }

        /// <summary>
        /// <see cref="InheritanceDeviceExtensionBase.GetSubModuleNumber"/>
        /// </summary>
        protected override int GetSubModuleNumber()
        {
            // Fixed value returned to the base class. It does not depend on any state of the
            // instance.
            return 250;
        }

        /// <summary>
        /// <see cref="IPlatformManagement.ProvideWizardPages"/>
        /// </summary>
        public override object[] ProvideWizardPages(WizardPurpose purpose, int commandID)
        {
            // The interface selection page is added only when a platform is being added. Every
            // other wizard purpose gets exactly the base pages.
            if (purpose == WizardPurpose.AddPlatform)
            {
                // Asked only once, so the base pages are built a single time for this call.
                object[] inheritedPages = base.ProvideWizardPages(purpose, commandID);
                // One extra slot at the front. For example, if the base returns 3 pages, the array
                // has 4 entries.
                object[] pages = new object[inheritedPages.Length + 1];
                // The selection page goes into slot 0, so the user picks the LIN interface before
                // any inherited page. It edits the shared linInterfaceSelection instance.
                pages[0] = new InterfaceSelectionWizardPage(linInterfaceSelection);

                // The base pages fill indices 1 to Length, keeping their original order. In the
                // 3-page example they land at indices 1, 2 and 3.
                inheritedPages.CopyTo(pages, 1);
                return pages;
            }

            return base.ProvideWizardPages(purpose, commandID);
        }
        #endregion

        #region | IP Address |
        /// <summary>
        /// <see cref="InheritanceDeviceExtensionBase.IPAddressPropertyName"/>
        /// </summary>
        [Browsable(false)]
        public override string IPAddressPropertyName
        {
            // The base class reads this name to find which device property carries the inherited
            // IP addresses.
            get { return DevPropSearchAttributesIpAddressesInherited; }
        }

        /// <summary>
        /// Updates an XGrid's property and its display in Visual Studio's Property Browser as well as  within
        /// ControlDesk Lite.
        /// </summary>
        /// <param name="interfacePropertyName">Name of the property within the Interface implementation.</param>
        public void UpdateXGridProperty(string interfacePropertyName)
        {
            // The base Update receives this instance as the object whose grid property changed.
            base.Update(this, interfacePropertyName);
        }

        /// <summary>
        /// Gets the property name of the 'platform implementation fragment' which is corresponding to
        /// the 'interface implementation fragment' given by the parameter 'devicePropertyName'.
        /// </summary>
        /// <param name="devicePropertyName"></param>
        /// <returns>The corresponding property name of the 'platform implementation fragment',
        /// if there exist a corresponding one. Otherwise an empty string is returned.</returns>
        public string DevicePropertyNameToInterfacePropertyName(string devicePropertyName)
        {
            // Returns empty for every name, so the empty-string checks in both change handlers
            // below never lead to UpdateXGridProperty.
            return string.Empty;
        }

        /// <summary>
        /// <see cref="IDeviceExtensionReflectPropertyValue.OnSingleDevicePropertyChanged"/>
        /// </summary>
        public override int OnSingleDevicePropertyChanged(string devicePropertyName)
        {
            // An empty result means "no matching interface property". An empty result skips the
            // update; any other result refreshes that grid property.
            string interfacePropertyName = DevicePropertyNameToInterfacePropertyName(devicePropertyName);
            if (string.Empty != interfacePropertyName)
            {
                UpdateXGridProperty(interfacePropertyName);
            }
            // Returns 0 whether or not a property was updated.
            return 0;
        }

        /// <summary>
        /// <see cref="IDeviceExtensionReflectPropertyValue.OnMultipleDevicePropertiesChanged"/>
        /// </summary>
        public override int OnMultipleDevicePropertiesChanged(ref string[] devicePropertyNames)
        {
            // Handles each name on its own in array order. Duplicate names would each trigger
            // their own lookup, and an empty array does nothing.
            foreach (string devicePropertyName in devicePropertyNames)
            {
                string interfacePropertyName = DevicePropertyNameToInterfacePropertyName(devicePropertyName);
                if (string.Empty != interfacePropertyName)
                {
                    UpdateXGridProperty(interfacePropertyName);
                }
            }
            // Like the single-property handler, this always returns 0.
            return 0;
        }
        #endregion

        #region | IPmLINMonitoringPlatform |

        /// <summary>
        /// <see cref="IPmLINMonitoringPlatform.Type"/>
        /// </summary>
        [Browsable(true)]
        public override string TypeInternal
        {
            // Returns the base value unchanged. This override differs from the base only by
            // carrying Browsable(true).
            get { return base.TypeInternal; }
        }

        /// <summary>
        /// <see cref="IPmLINMonitoringPlatform.ActiveVariableDescription"/>
        /// </summary>
        [Browsable(true)]
        public override string ActiveVariableDescriptionInternal
        {
            // Returns the base value unchanged, with Browsable(true) so the grid shows it.
            get { return base.ActiveVariableDescriptionInternal; }
        }
        #endregion
        #endregion

        #region | Platform Management | Settings

        #region | INPlatformLIN |

        /// <summary>
        /// <see cref="IPmLINMonitoringPlatform.InterfaceSelection"/>
        /// </summary>
        [Browsable(false)]
        public PmLINInterfaceSelection InterfaceSelection
        {
            get 
            {
                // Every read refreshes the available channels and the current selection first,
                // passing null. Automation therefore always sees a freshly updated list, at the
                // cost of that refresh on each read.
                linInterfaceSelection.UpdateAvailableChannelsAndCurrentSelection(null);
                // Returns the shared instance itself, not a copy.
                return linInterfaceSelection;
            }
        }

        /// <summary>
        /// <see cref="PmLINInterfaceSearchAttributes.InterfaceSearchAttributesEnabled"/>
        /// </summary>
        [Browsable(false)]
        public bool InterfaceSearchAttributesEnabled
        {
            get
            {
                // Search attributes are editable only while the connection is deactivated and the
                // IP addresses are not inherited. The inner test reduces to "inheritance off, or
                // IP address inheritance off". Example: deactivated, inheritance on, IP address on
                // gives false; deactivated, inheritance on, IP address off gives true; any other
                // connection state gives false. DependencyInvokeBinding on
                // InterfaceSearchAttributes binds to this property.
                return (ConnectionState.CSTDeactivated == this.ConnectionState
                        && (!InheritanceSettings.InheritanceEnabled
                            || (InheritanceSettings.InheritanceEnabled && !InheritanceSettings.IPAddressEnabled)));
            }
        }

        /// <summary>
        /// <see cref="PmLINInterfaceSelection.InterfaceSearchAttributes"/>
        /// </summary>
        [LocalizableCategory("IDS_CATEGORY_LINInterfaceSelection", "torneTec.PlatformObjects.LIN.Properties.LinResources", "torneTec.Platform.LINDeviceExtension", sortOrderInterfaceSelection)]
        [LocalizableDisplayName("IDS_DISPLAY_NAME_LINInterfaceSelection_SearchAttributes", "torneTec.PlatformObjects.LIN.Properties.LinResources", "torneTec.Platform.LINDeviceExtension")]
        [LocalizableDescription("IDS_DESCRIPTION_LINInterfaceSelection_SearchAttributes", "torneTec.PlatformObjects.LIN.Properties.LinResources", "torneTec.Platform.LINDeviceExtension")]
        [DependencyInvokeBinding("InterfaceSearchAttributesEnabled", true)]
        [ExpandableStyle(ExpandableStyle.CategoryAndDescriptionText)]
        [HelpID(0x30271F0)]
        public PmLINInterfaceSearchAttributes InterfaceSearchAttributes
        {
            // Forwards to the search attributes held by linInterfaceSelection, so both views edit
            // the same object.
            get { return linInterfaceSelection.InterfaceSearchAttributes; }
        }

        /// <summary>
        /// <see cref="PmLINInterfaceSelection"/>
        /// </summary>
        [LocalizableCategory("IDS_CATEGORY_LINInterfaceSelection", "torneTec.PlatformObjects.LIN.Properties.LinResources", "torneTec.Platform.LINDeviceExtension", sortOrderInterfaceSelection)]
        [LocalizableDisplayName("IDS_DISPLAY_NAME_Property_LINInterfaceSelection", "torneTec.PlatformObjects.LIN.Properties.LinResources", "torneTec.Platform.LINDeviceExtension")]
        [LocalizableDescription("IDS_DESCRIPTION_Property_LINInterfaceSelection", "torneTec.PlatformObjects.LIN.Properties.LinResources", "torneTec.Platform.LINDeviceExtension")]
        [HelpID(0x300C007)]
        [Editor(typeof(InterfaceSelectionUITypeEditor), typeof(UITypeEditor))]
        [DependencyInvokeBinding("ConnectionState", ConnectionState.CSTDeactivated)]
        public PmLINInterfaceSelection InterfaceSelectionForPropertyGrid
        {
            // Unlike InterfaceSelection, this getter does no channel refresh; the grid gets the
            // instance as it is.
            get { return linInterfaceSelection; }
        }

        /// <summary>
        /// <see cref="IPmLINMonitoringPlatform.LINSettings"/>
        /// </summary>
        [LocalizableCategory("IDS_CATEGORY_LINSettings", "torneTec.PlatformObjects.LIN.Properties.LinResources", "torneTec.Platform.LINDeviceExtension", -2)]
        [LocalizableDisplayName("IDS_DISPLAY_NAME_Property_LINSettings", "torneTec.PlatformObjects.LIN.Properties.LinResources", "torneTec.Platform.LINDeviceExtension")]
        [LocalizableDescription("IDS_DESCRIPTION_Property_LINSettings", "torneTec.PlatformObjects.LIN.Properties.LinResources", "torneTec.Platform.LINDeviceExtension")]
        [HelpID(0x300C001)]
        public PmLINSettings LINSettings
        {
            // The same instance handed out by the automation LINSettings member.
            get { return linSettings; }
        }

        /// <summary>
        /// <see cref="LINSettings.LinGeneralSettings" />
        /// </summary>
        [LocalizableCategory("IDS_CATEGORY_GENERAL_SETTINGS", "torneTec.PlatformObjects.Common.Resources.CommonResources", "torneTec.PlatformBase", -10000)]
        [HelpID(1323)]
        [ExpandableStyle(ExpandableStyle.DescriptionText)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public IPmLINGeneralSettings GeneralSettings
        {
            // Returned under the IPmLINGeneralSettings interface type, so the grid's expandable
            // converter works against that interface.
            get { return linGeneralSettings; }
        }
        #endregion

        #endregion

        #region | IPmLINMonitoringPlatform |

        #region | Business Methods |
        /// <summary>
        /// <see cref="IPmLINMonitoringPlatform.CanStartMeasurement"/>
        /// </summary>
        bool PmLINMonitoring.CanStartMeasurement()
        {
            // When the invoker reports that forwarding is needed, this method does not run its
            // body here; it reruns itself through the invoker.
            if (m_STAInvoker.InvokeRequired)
            {
                // Delegate.CreateDelegate finds the explicit interface implementation by this
                // fully qualified name. Renaming the interface, its namespace or the method
                // without updating the string throws at run time instead of failing at compile
                // time.
                var function = (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<bool>), this, "torneTec.PlatformManagement.Automation.IPmLINMonitoringPlatform.CanStartMeasurement");
                // The invoker calls this same method again. On that pass InvokeRequired is
                // expected to be false, so execution reaches the AutomationFlag branch and the
                // result comes back through Call.
                return m_STAInvoker.Call(function);
            }

            // The AutomationFlag scope is disposed when the base query returns, even if it throws.
            using (new AutomationFlag(true))
            {
                // The answer comes entirely from the base class; this platform adds no extra
                // condition.
                return base.CanStartMeasurement();
            }
        }

        /// <summary>
        /// <see cref="IPmLINMonitoringPlatform.CanStartOnlineCalibration"/>
        /// </summary>
        bool PmLINMonitoring.CanStartOnlineCalibration()
        {
            // Same forwarding pattern as CanStartMeasurement. Boolean queries are not wrapped in
            // the tool automation lock used by the void actions below.
            if (m_STAInvoker.InvokeRequired)
            {
                // The string must match the explicit implementation name exactly, including the
                // namespace prefix.
                var function = (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<bool>), this, "torneTec.PlatformManagement.Automation.IPmLINMonitoringPlatform.CanStartOnlineCalibration");
                return m_STAInvoker.Call(function);
            }

            using (new AutomationFlag(true))
            {
                // Calibration start permission is decided entirely by the base class.
                return base.CanStartOnlineCalibration();
            }
        }

        /// <summary>
        /// <see cref="IPmLINMonitoringPlatform.CanStopMeasurement"/>
        /// </summary>
        bool PmLINMonitoring.CanStopMeasurement()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // Delegate bound by name; a mismatch surfaces as an exception when this line runs.
                var function = (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<bool>), this, "torneTec.PlatformManagement.Automation.IPmLINMonitoringPlatform.CanStopMeasurement");
                return m_STAInvoker.Call(function);
            }

            using (new AutomationFlag(true))
            {
                // Stop permission for measurement comes from the base class, inside the automation
                // scope.
                return base.CanStopMeasurement();
            }
        }

        /// <summary>
        /// <see cref="IPmLINMonitoringPlatform.CanStopOnlineCalibration"/>
        /// </summary>
        bool PmLINMonitoring.CanStopOnlineCalibration()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // Bound by the full explicit method name, as in the other queries.
                var function = (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<bool>), this, "torneTec.PlatformManagement.Automation.IPmLINMonitoringPlatform.CanStopOnlineCalibration");
                return m_STAInvoker.Call(function);
            }

            using (new AutomationFlag(true))
            {
                // Returns the base answer unchanged.
                return base.CanStopOnlineCalibration();
            }
        }

        /// <summary>
        /// <see cref="IPmLINMonitoringPlatform.Connect"/>
        /// </summary>
        void PmLINMonitoring.Connect()
        {
            // Void actions forward like the queries, but the forwarded call runs inside
            // StaInvokerDecoration, which holds the tool automation reentrancy lock for the whole
            // call.
            if (m_STAInvoker.InvokeRequired)
            {
                // Uses the void wrapper delegate type because Connect returns nothing.
                var function = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.PlatformManagement.Automation.IPmLINMonitoringPlatform.Connect");
                // The lock is taken on the calling side around m_STAInvoker.Call. It is therefore
                // held until the forwarded Connect completes.
                StaInvokerDecoration(() => m_STAInvoker.Call(function));
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    // Runs the base connection logic inside the automation scope. On this branch
                    // no reentrancy lock is taken here.
                    base.Connect();
                }
            }
        }

        /// <summary>
        /// <see cref="IPmLINMonitoringPlatform.Disconnect"/>
        /// </summary>
        void PmLINMonitoring.Disconnect()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // Delegate bound by name to the explicit Disconnect implementation.
                var function = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.PlatformManagement.Automation.IPmLINMonitoringPlatform.Disconnect");
                // Holds the tool automation lock while the forwarded call runs.
                StaInvokerDecoration(() => m_STAInvoker.Call(function));
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    // The base class performs the actual disconnection.
                    base.Disconnect();
                }
            }
        }

        /// <summary>
        /// <see cref="IPmLINMonitoringPlatform.StartMeasurement"/>
        /// </summary>
        void PmLINMonitoring.StartMeasurement()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // Bound by the fully qualified name; renaming StartMeasurement requires changing
                // this string too.
                var function = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.PlatformManagement.Automation.IPmLINMonitoringPlatform.StartMeasurement");
                // As with Connect, the forwarded start is wrapped by the reentrancy lock.
                StaInvokerDecoration(() => m_STAInvoker.Call(function));
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    // The base class starts the measurement; the license check is done by
                    // overriding IsLicenseValidForMeasurement, not here.
                    base.StartMeasurement();
                }
            }
        }

        /// <summary>
        /// <see cref="IPmLINMonitoringPlatform.StartOnlineCalibration"/>
        /// </summary>
        void PmLINMonitoring.StartOnlineCalibration()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // Bound by name to the explicit StartOnlineCalibration implementation.
                var function = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.PlatformManagement.Automation.IPmLINMonitoringPlatform.StartOnlineCalibration");
                // Forwarded under the tool automation lock.
                StaInvokerDecoration(() => m_STAInvoker.Call(function));
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    // The base class performs the online transition;
                    // IsLicenseValidForOnlineTransition is the override this class supplies for
                    // it.
                    base.StartOnlineCalibration();
                }
            }
        }

        /// <summary>
        /// <see cref="IPmLINMonitoringPlatform.StopMeasurement"/>
        /// </summary>
        void PmLINMonitoring.StopMeasurement()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // Bound by name to the explicit StopMeasurement implementation.
                var function = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.PlatformManagement.Automation.IPmLINMonitoringPlatform.StopMeasurement");
                // Forwarded under the tool automation lock.
                StaInvokerDecoration(() => m_STAInvoker.Call(function));
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    // The base class stops the measurement.
                    base.StopMeasurement();
                }
            }
        }

        /// <summary>
        /// <see cref="IPmLINMonitoringPlatform.StopOnlineCalibration"/>
        /// </summary>
        void PmLINMonitoring.StopOnlineCalibration()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // Bound by name to the explicit StopOnlineCalibration implementation.
                var function = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.PlatformManagement.Automation.IPmLINMonitoringPlatform.StopOnlineCalibration");
                // Forwarded under the tool automation lock.
                StaInvokerDecoration(() => m_STAInvoker.Call(function));
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    // The base class ends online calibration.
                    base.StopOnlineCalibration();
                }
            }
        }
        #endregion

        #region | Status properties |
        
        /// <summary>
        /// Property getters use the same forwarding pattern. The delegate name is the compiler's
        /// accessor name get_X, prefixed with the interface's full name.
        /// </summary>
        object PmLINMonitoring.ActiveVariableDescription
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // "get_ActiveVariableDescription" names the getter of this explicit property.
                    // A setter added later would need its own set_ name.
                    var function = (STAInvoker.STACallWrapper<object>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<object>), this, "torneTec.PlatformManagement.Automation.IPmLINMonitoringPlatform.get_ActiveVariableDescription");
                    return m_STAInvoker.Call(function);
                }

                using (new AutomationFlag(true))
                {
                    // Reads the class's own ActiveVariableDescription member; the explicit
                    // implementation does not call itself here.
                    return ActiveVariableDescription;
                }
            }
        }

        PlatformCalibrationState PmLINMonitoring.CalibrationState
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Bound to the explicit getter by its accessor name.
                    var function = (STAInvoker.STACallWrapper<PlatformCalibrationState>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<PlatformCalibrationState>), this, "torneTec.PlatformManagement.Automation.IPmLINMonitoringPlatform.get_CalibrationState");
                    return m_STAInvoker.Call(function);
                }

                using (new AutomationFlag(true))
                {
                    // Reads the class's CalibrationState member inside the automation scope.
                    return CalibrationState;
                }
            }
        }

        torneTec.PlatformManagement.Automation.Capabilities PmLINMonitoring.Capabilities
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Bound to the explicit getter by its accessor name.
                    var function = (STAInvoker.STACallWrapper<torneTec.PlatformManagement.Automation.Capabilities>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<torneTec.PlatformManagement.Automation.Capabilities>), this, "torneTec.PlatformManagement.Automation.IPmLINMonitoringPlatform.get_Capabilities");
                    return m_STAInvoker.Call(function);
                }

                using (new AutomationFlag(true))
                {
                    // Inside the class, this resolves to the public new Capabilities above, so
                    // automation always receives the fixed IsAssignable capability value and never
                    // the base one.
                    return Capabilities;
                }
            }
        }

        ConnectionState PmLINMonitoring.ConnectionState
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Bound to the explicit getter by its accessor name.
                    var function = (STAInvoker.STACallWrapper<ConnectionState>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<ConnectionState>), this, "torneTec.PlatformManagement.Automation.IPmLINMonitoringPlatform.get_ConnectionState");
                    return m_STAInvoker.Call(function);
                }

                using (new AutomationFlag(true))
                {
                    // Read directly from the base class.
                    return base.ConnectionState;
                }
            }
        }

        string PmLINMonitoring.DisplayName
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Bound to the explicit getter by its accessor name.
                    var function = (STAInvoker.STACallWrapper<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<string>), this, "torneTec.PlatformManagement.Automation.IPmLINMonitoringPlatform.get_DisplayName");
                    return m_STAInvoker.Call(function);
                }

                using (new AutomationFlag(true))
                {
                    // Reads the class's DisplayName member.
                    return DisplayName;
                }
            }
        }

        IPmLINGeneralSettings PmLINMonitoring.GeneralSettings
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Bound to the explicit getter by its accessor name.
                    var function = (STAInvoker.STACallWrapper<IPmLINGeneralSettings>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IPmLINGeneralSettings>), this, "torneTec.PlatformManagement.Automation.IPmLINMonitoringPlatform.get_GeneralSettings");
                    return m_STAInvoker.Call(function);
                }

                using (new AutomationFlag(true))
                {
                    // Returns the same linGeneralSettings instance that the grid shows.
                    return GeneralSettings;
                }
            }
        }

        IPmInheritanceSettings PmLINMonitoring.InheritanceSettings
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Bound to the explicit getter by its accessor name.
                    var function = (STAInvoker.STACallWrapper<IPmInheritanceSettings>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IPmInheritanceSettings>), this, "torneTec.PlatformManagement.Automation.IPmLINMonitoringPlatform.get_InheritanceSettings");
                    return m_STAInvoker.Call(function);
                }

                using (new AutomationFlag(true))
                {
                    // The inheritance settings come from the base class.
                    // InterfaceSearchAttributesEnabled reads these same settings.
                    return base.InheritanceSettings;
                }
            }
        }


        IPmLINInterfaceSelection PmLINMonitoring.InterfaceSelection
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Bound to the explicit getter by its accessor name.
                    var function = (STAInvoker.STACallWrapper<IPmLINInterfaceSelection>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IPmLINInterfaceSelection>), this, "torneTec.PlatformManagement.Automation.IPmLINMonitoringPlatform.get_InterfaceSelection");
                    return m_STAInvoker.Call(function);
                }

                using (new AutomationFlag(true))
                {
                    // Goes through the public InterfaceSelection property, so every automation
                    // read also refreshes the available channels.
                    return InterfaceSelection;
                }
            }
        }

        bool PmLINMonitoring.IsAssignable
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Bound to the explicit getter by its accessor name.
                    var function = (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<bool>), this, "torneTec.PlatformManagement.Automation.IPmLINMonitoringPlatform.get_IsAssignable");
                    return m_STAInvoker.Call(function);
                }

                using (new AutomationFlag(true))
                {
                    // Read from the base class.
                    return base.IsAssignable;
                }
            }
        }

        IPmLINSettings PmLINMonitoring.LINSettings
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Bound to the explicit getter by its accessor name.
                    var function = (STAInvoker.STACallWrapper<IPmLINSettings>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IPmLINSettings>), this, "torneTec.PlatformManagement.Automation.IPmLINMonitoringPlatform.get_LINSettings");
                    return m_STAInvoker.Call(function);
                }

                using (new AutomationFlag(true))
                {
                    // Returns the shared linSettings instance.
                    return LINSettings;
                }
            }
        }

        MeasurementState PmLINMonitoring.MeasurementState
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Bound to the explicit getter by its accessor name.
                    var function = (STAInvoker.STACallWrapper<MeasurementState>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<MeasurementState>), this, "torneTec.PlatformManagement.Automation.IPmLINMonitoringPlatform.get_MeasurementState");
                    return m_STAInvoker.Call(function);
                }

                using (new AutomationFlag(true))
                {
                    // Read from the base class.
                    return base.MeasurementState;
                }
            }
        }

        string PmLINMonitoring.Name
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Bound to the explicit getter by its accessor name.
                    var function = (STAInvoker.STACallWrapper<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<string>), this, "torneTec.PlatformManagement.Automation.IPmLINMonitoringPlatform.get_Name");
                    return m_STAInvoker.Call(function);
                }

                using (new AutomationFlag(true))
                {
                    // Read from the base class.
                    return base.Name;
                }
            }
        }

        PlugState PmLINMonitoring.PlugState
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Bound to the explicit getter by its accessor name.
                    var function = (STAInvoker.STACallWrapper<PlugState>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<PlugState>), this, "torneTec.PlatformManagement.Automation.IPmLINMonitoringPlatform.get_PlugState");
                    return m_STAInvoker.Call(function);
                }

                using (new AutomationFlag(true))
                {
                    // Read from the base class.
                    return base.PlugState;
                }
            }
        }

        PlatformProposedCalibrationState PmLINMonitoring.ProposedCalibrationState
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Bound to the explicit getter by its accessor name.
                    var function = (STAInvoker.STACallWrapper<PlatformProposedCalibrationState>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<PlatformProposedCalibrationState>), this, "torneTec.PlatformManagement.Automation.IPmLINMonitoringPlatform.get_ProposedCalibrationState");
                    return m_STAInvoker.Call(function);
                }

                using (new AutomationFlag(true))
                {
                    // Read from the base class.
                    return base.ProposedCalibrationState;
                }
            }
        }

        PlatformType PmLINMonitoring.Type
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Bound to the explicit getter by its accessor name.
                    var function = (STAInvoker.STACallWrapper<PlatformType>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<PlatformType>), this, "torneTec.PlatformManagement.Automation.IPmLINMonitoringPlatform.get_Type");
                    return m_STAInvoker.Call(function);
                }

                using (new AutomationFlag(true))
                {
                    // Read from the base Type member, not from TypeInternal.
                    return base.Type;
                }
            }
        }

        string PmLINMonitoring.UniqueName
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Bound to the explicit getter by its accessor name.
                    var function = (STAInvoker.STACallWrapper<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<string>), this, "torneTec.PlatformManagement.Automation.IPmLINMonitoringPlatform.get_UniqueName");
                    return m_STAInvoker.Call(function);
                }

                using (new AutomationFlag(true))
                {
                    // Reads the class's UniqueName member.
                    return UniqueName;
                }
            }
        }

        object PmLINMonitoring.VariableDescriptions
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Bound to the explicit getter by its accessor name.
                    var function = (STAInvoker.STACallWrapper<object>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<object>), this, "torneTec.PlatformManagement.Automation.IPmLINMonitoringPlatform.get_VariableDescriptions");
                    return m_STAInvoker.Call(function);
                }

                using (new AutomationFlag(true))
                {
                    // Reads the class's VariableDescriptions member inside the automation scope.
                    return VariableDescriptions;
                }
            }
        }

        #endregion

        #region | Port |

        /// <summary>
        /// <see cref="InheritanceDeviceExtensionBase.IsLicenseValidForOnlineTransition"/>
        /// </summary>
        public override bool IsLicenseValidForOnlineTransition
        {
            // Asked again on every read, so a change to the feature state shows up without
            // recreating the platform.
            get { return ControlDeskPlatform.ControlDeskPlatform.IsFeatureEnabled("PlatformManagement.BusDeviceStartOnline"); }
        }

        /// <summary>
        /// <see cref="InheritanceDeviceExtensionBase.IsLicenseValidForMeasurement"/>
        /// </summary>
        public override bool IsLicenseValidForMeasurement
        {
            // Checked separately from the online transition, so measurement and online calibration
            // can be enabled independently.
            get { return ControlDeskPlatform.ControlDeskPlatform.IsFeatureEnabled("PlatformManagement.BusDeviceStartMeasurement"); }
        }
        #endregion
        #endregion    
        
        #region | IPlatformCalibration |

        #region | Events |
        /// <summary>
        /// Workaround to restore the reentrance classification of the code made
        /// thread safe through STA invocation.
        /// </summary>
        private void StaInvokerDecoration(Action action)
        {
            // The lock is disposed when the action returns or throws, so an exception from a
            // forwarded call still releases it.
            using (ReentrancyLock.GetToolautomationLock())
            {
                action();
            }
        }

        /// <summary>
        /// <see cref="IPlatformCalibration.PlatformOnlineCalibrationStarted"/>
        /// </summary>
        public event EventHandler<EventArgs> PlatformOnlineCalibrationStarted;

        /// <summary>
        /// <see cref="IPlatformCalibration.PlatformOnlineCalibrationStarting"/>
        /// </summary>
        public event EventHandler<EventArgs> PlatformOnlineCalibrationStarting;

        /// <summary>
        /// <see cref="IPlatformCalibration.PlatformOnlineCalibrationStartingFailed"/>
        /// </summary>
        public event EventHandler<EventArgs> PlatformOnlineCalibrationStartingFailed;

        /// <summary>
        /// <see cref="IPlatformCalibration.PlatformOnlineCalibrationStopped"/>
        /// </summary>
        public event EventHandler<EventArgs> PlatformOnlineCalibrationStopped; 

        /// <summary>
        /// <see cref="IPlatformCalibration.OnPlatformOnlineCalibrationStarted"/>
        /// </summary>
        public int OnPlatformOnlineCalibrationStarted()
        {
            // Returns whatever FireEvent reports for this event. The same holds for every On...
            // method below that calls FireEvent.
            return FireEvent(PlatformOnlineCalibrationStarted);
        }

        /// <summary>
        /// <see cref="IPlatformCalibration.OnPlatformOnlineCalibrationStarting"/>
        /// </summary>
        public int OnPlatformOnlineCalibrationStarting()
        {
            // Raised when online calibration begins to start.
            return FireEvent(PlatformOnlineCalibrationStarting);
        }

        /// <summary>
        /// <see cref="IPlatformCalibration.OnPlatformOnlineCalibrationStartingFailed"/>
        /// </summary>
        public int OnPlatformOnlineCalibrationStartingFailed()
        {
            // Raised when starting online calibration has failed.
            return FireEvent(PlatformOnlineCalibrationStartingFailed);
        }

        /// <summary>
        /// <see cref="IPlatformCalibration.OnPlatformOnlineCalibrationStopped"/>
        /// </summary>
        public int OnPlatformOnlineCalibrationStopped()
        {
            // Raised after online calibration has stopped.
            return FireEvent(PlatformOnlineCalibrationStopped);
        }
        #endregion
        #endregion

        #region | IConnectionEvents |
        #region | Events |
        /// <summary>
        /// <see cref="IConnectionEvents.PlatformConnected"/>
        /// </summary>
        public event EventHandler<EventArgs> PlatformConnected;
        /// <summary>
        /// <see cref="IConnectionEvents.PlatformDisconnected"/>
        /// </summary>
        public event EventHandler<EventArgs> PlatformDisconnected;
        /// <summary>
        /// <see cref="IConnectionEvents.PlatformPlugged"/>
        /// </summary>
        public event EventHandler<EventArgs> PlatformPlugged;
        /// <summary>
        /// <see cref="IConnectionEvents.PlatformUnplugged"/>
        /// </summary>
        public event EventHandler<EventArgs> PlatformUnplugged;

        /// <summary>
        /// <see cref="IConnectionEvents.OnPlatformConnected"/>
        /// </summary>
        public int OnPlatformConnected()
        {
            // Raised after the platform has connected.
            return FireEvent(PlatformConnected);
        }

        /// <summary>
        /// <see cref="IConnectionEvents.OnPlatformDisconnected"/>
        /// </summary>
        public int OnPlatformDisconnected()
        {
            // Raised after the platform has disconnected.
            return FireEvent(PlatformDisconnected);
        }

        /// <summary>
        /// <see cref="IConnectionEvents.OnPlatformPlugged"/>
        /// </summary>
        public int OnPlatformPlugged()
        {
            // Raised when the platform is plugged.
            return FireEvent(PlatformPlugged);
        }

        /// <summary>
        /// <see cref="IConnectionEvents.OnPlatformUnplugged"/>
        /// </summary>
        public int OnPlatformUnplugged()
        {
            // Raised when the platform is unplugged.
            return FireEvent(PlatformUnplugged);
        }
        #endregion
        #endregion

        #region | IPlatformMeasurement |
        #region | Events |
        /// <summary>
        /// <see cref="IPlatformMeasurement.PlatformMeasurementStarted"/>
        /// </summary>
        public event EventHandler<EventArgs> PlatformMeasurementStarted;
        /// <summary>
        /// <see cref="IPlatformMeasurement.PlatformMeasurementDataLost"/>
        /// </summary>
        public event EventHandler<EventArgs> PlatformMeasurementDataLost;
        /// <summary>
        /// <see cref="IMeasurementEvents.PlatformMeasurementDataLossDetected"/>
        /// </summary>
        public event MeasurementEventHandler PlatformMeasurementDataLossDetected;
        /// <summary>
        /// <see cref="IPlatformMeasurement.PlatformMeasurementStarting"/>
        /// </summary>
        public event EventHandler<EventArgs> PlatformMeasurementStarting;
        /// <summary>
        /// <see cref="IPlatformMeasurement.PlatformMeasurementStartingFailed"/>
        /// </summary>
        public event EventHandler<EventArgs> PlatformMeasurementStartingFailed;
        /// <summary>
        /// <see cref="IPlatformMeasurement.PlatformMeasurementStopped"/>
        /// </summary>
        public event EventHandler<EventArgs> PlatformMeasurementStopped;

        /// <summary>
        /// <see cref="IPlatformMeasurement.OnPlatformMeasurementStarted"/>
        /// </summary>
        public int OnPlatformMeasurementStarted()
        {
            // Raised after measurement has started.
            return FireEvent(PlatformMeasurementStarted);
        }

        /// <summary>
        /// <see cref="IPlatformMeasurement.OnPlatformMeasurementStarting"/>
        /// </summary>
        public int OnPlatformMeasurementStarting()
        {
            // Raised when measurement begins to start.
            return FireEvent(PlatformMeasurementStarting);
        }

        /// <summary>
        /// <see cref="IPlatformMeasurement.OnPlatformMeasurementStartingFailed"/>
        /// </summary>
        public int OnPlatformMeasurementStartingFailed()
        {
            // Raised when starting the measurement has failed.
            return FireEvent(PlatformMeasurementStartingFailed);
        }

        /// <summary>
        /// <see cref="IPlatformMeasurement.OnPlatformMeasurementStopped"/>
        /// </summary>
        public int OnPlatformMeasurementStopped()
        {
            // Raised after measurement has stopped.
            return FireEvent(PlatformMeasurementStopped);
        }

        /// <summary>
        /// <see cref="IPlatformMeasurement.OnPlatformMeasurementDataLost"/>
        /// </summary>
        public int OnPlatformMeasurementDataLost()
        {
            // Raised through FireEvent. Unlike the overflow notification below, it carries no
            // timestamp.
            return FireEvent(PlatformMeasurementDataLost);
        }

        /// <summary>
        /// <see cref="IPlatformMeasurement.OnPlatformMeasurementBufferOverflowDetected"/>
        /// </summary>
        public int OnPlatformMeasurementBufferOverflowDetected(double timestamp)
        {
            // With no subscribers, nothing is raised and the method still returns 0.
            if (PlatformMeasurementDataLossDetected != null)
            {
                // Each subscriber is called one by one from the invocation list. An exception
                // thrown by one handler leaves the following handlers uncalled and propagates to
                // the caller.
                foreach (MeasurementEventHandler handler in PlatformMeasurementDataLossDetected.GetInvocationList())
                {
                    // Each handler receives its own MeasurementEventArgs carrying the same
                    // timestamp, rather than one shared instance.
                    handler(this, new MeasurementEventArgs(timestamp));
                }
            }
            // Always returns 0 once every handler has returned.
            return 0; 
        }
        #endregion
        #endregion

        #region | Info |
        /// <summary>
        /// <see cref="IPlatformManagement.GetInformation"/>
        /// </summary>
        public override bool HasInformation(ExtensionInformation information)
        {
            bool returnValue;
            // This platform itself answers the extended connection mode values query. Every other
            // information kind is left to the base class.
            if (information == ExtensionInformation.ConnectionModeValuesExtended)
            {
                returnValue = true; 
            }
            else
            {
                // Any other query gets the base class's answer.
                returnValue = base.HasInformation(information);
            }
            return returnValue;

        }

        /// <summary>
        /// <see cref="IPlatformManagement.GetInformation"/>
        /// </summary>
        public override object GetInformation(ExtensionInformation information)
        {
            object returnValue;
            // Must stay in step with HasInformation, which reports this same key as available.
            if (information == ExtensionInformation.ConnectionModeValuesExtended)
            {
                // The value handed back is the boxed boolean true, not a list of modes.
                returnValue = true;
            }
            else
            {
                // Every other information kind is answered by the base class.
                returnValue = base.GetInformation(information);
            }
            return returnValue;
        }
        #endregion

        #region | IL code implementation |
        /// <summary>
        /// <see cref="IBaseDeviceExtension.Create"/>
        /// </summary>
        public override bool Create(object featureManager, object configuration)
        {
            // The DAQ processor is set up only after the base reports success. On failure the base
            // result is returned and no handles are allocated.
            var returnValue = base.Create(featureManager, configuration);

            if (returnValue)
            {
                // Both arguments are fields set before Create runs: the wrapper in the constructor
                // and the provider at field initialisation.
                CreateDaqProcessor(messageHandlerWrapper, provider);
            }

            return returnValue;
        }

        /// <summary>
        /// Can only be called when ControlDesk has created the device.
        /// </summary>
        /// <param name="messageHandlerWrapper">Is used to catch error and warning messages and to forward that messages to the message logger.</param>
        /// <param name="variableDescriptionProvider">Is used to get ATOM models to establish correspondences of the target data to LIN variable descriptions.</param>
        private void CreateDaqProcessor(IMessageHandlerWrapper messageHandlerWrapper, IVariableDescriptionProvider variableDescriptionProvider)
        {
            // A Normal GC handle keeps the managed object alive and gives a pointer-sized token
            // for it. It does not pin the object.
            var handleForMessageHandlerWrapper = GCHandle.Alloc(messageHandlerWrapper, GCHandleType.Normal);
            var handleForVariableDescriptionProvider = GCHandle.Alloc(variableDescriptionProvider, GCHandleType.Normal);

            try
            {
                // If the device does not implement IDaqProcessorCreator, no processor is created
                // and the finally block still frees both handles.
                if (Device is IDaqProcessorCreator daqProcessorCreator)
                {
                    // GCHandle.ToIntPtr converts each handle into an IntPtr. These values are
                    // valid only until the finally block frees the handles, so they can be used
                    // only during this call.
                    daqProcessorCreator.CreateDaqProcessor(GCHandle.ToIntPtr(handleForMessageHandlerWrapper), GCHandle.ToIntPtr(handleForVariableDescriptionProvider));
                }
            }
            finally
            {
                // Freed on both the normal and the exception path. Freeing an unallocated handle
                // would throw, but both were allocated before the try block.
                handleForMessageHandlerWrapper.Free();
                handleForVariableDescriptionProvider.Free();
            }
        }

        /// <summary>
        /// Repeated Dispose calls return early. Only an explicit dispose clears the managed wrapper
        /// reference, and the base cleanup runs in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (Disposed)
            {
                return;
            }

            if (disposing)
            {
                // Drops the reference to the wrapper so this object no longer holds it. The
                // message handler wrapper object itself is not disposed here.
                messageHandlerWrapper = null;
            }

            // Runs after the local cleanup, so the base class releases its own resources last.
            base.Dispose(disposing);
        }

        protected override System.Collections.Generic.IEnumerable<IRasterProvider> GetRasterProvider(IVDVariableDescription legacyVariableDescription)
        {
            // Converts the legacy description handed in by the base class into the modern root
            // description used by the bus model.
            var rootVariableDescription = legacyVarDescFacade.GetModernForLegacy(legacyVariableDescription);
            // A new raster provider is built for each call, based on that root description.
            var rasterProvider = VariableFrameworkBusModel.Raster.VariableDescriptionProviderFactory.CreateRasterProvider(rootVariableDescription);

            // Overwrites the state of the shared provider given to the DAQ processor in Create.
            // After several calls, only the most recent description and raster provider remain
            // set.
            provider.VariableDescription = rootVariableDescription;
            provider.RasterProvider = rasterProvider;

            // Returns two providers: the bus model raster provider first, then an on-change
            // provider built over the root description's container.
            return new IRasterProvider[] { rasterProvider, new OnChangeRasterProvider(rootVariableDescription.Container) };
        }

        public override bool SupportVariableDescription(IVariableDescriptionContainer variableDescriptionContainer)
        {
            // Uses a new facade instead of the legacyVarDescFacade field, wrapping the container
            // as a legacy description for the file-system checks.
            IVDVariableDescription vd = new LegacyVarDescFacade().AddVariableDescription(variableDescriptionContainer);

            var fsDataAccess = new FSDataAccess();

            // Both checks must pass. The && stops early, so the bus type is checked only when the
            // importer supports Fibex and AUTOSAR for this description.
            return fsDataAccess.Lin.ImporterSupportsFibexAndAutosar(vd)
                && fsDataAccess.Lin.ClusterIsOfCorrectBusType(vd);
        }
        #endregion
    }
}
