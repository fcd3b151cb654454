// Stand-in for the host's inheritance-aware device extension base (torneTec.PlatformObjects.Common.Inheritance): creation, connection, measurement and variable descriptions.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Provider;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using torneTec.ControlDesk.Devices.LIN;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.LegacyVarDescInterfaces;
using torneTec.LegacyVarDescWrapper;
using torneTec.PlatformManagement.Automation;

namespace torneTec.PlatformObjects.Common.Inheritance
{
    public abstract class InheritanceDeviceExtensionBase : DeviceExtensionBase
    {
        private readonly List<object> variableDescriptions = new List<object>();

        protected InheritanceDeviceExtensionBase()
        {
            Name = GetType().Name;
        }

        [Browsable(false)]
        public string Name { get; set; }

        [Browsable(false)]
        public string DisplayName { get { return Name; } }

        [Browsable(false)]
        public string UniqueName { get { return Name; } }

        [Browsable(false)]
        public string PoDisplayName { get { return DisplayName; } }

        [Browsable(false)]
        public bool IsAssignable { get { return true; } }

        [Browsable(false)]
        public PlugState PlugState { get { return PlugState.Plugged; } }

        [Browsable(false)]
        public PlatformType Type { get { return PlatformType.BusPlatform; } }

        [Browsable(false)]
        public MeasurementState MeasurementState { get; private set; }

        [Browsable(false)]
        public PlatformCalibrationState CalibrationState { get; private set; }

        [Browsable(false)]
        public PlatformProposedCalibrationState ProposedCalibrationState
        {
            get { return (PlatformProposedCalibrationState)CalibrationState; }
        }

        [Browsable(false)]
        public object ActiveVariableDescription { get; private set; }

        [Browsable(false)]
        public object VariableDescriptions { get { return variableDescriptions.ToArray(); } }

        /// <summary>The raster providers kept for the measurement.</summary>
        [Browsable(false)]
        public IList<IRasterProvider> RasterProviders { get; private set; }

        [Browsable(false)]
        public IPmInheritanceSettings InheritanceSettings
        {
            get { return new PmInheritanceSettings(this); }
        }

        protected abstract Guid GetDeviceGuid();

        public abstract PfmPlatformType ProvidedPlatformType { get; }

        protected abstract int GetSubModuleNumber();

        public abstract string IPAddressPropertyName { get; }

        public abstract int OnSingleDevicePropertyChanged(string devicePropertyName);

        public abstract int OnMultipleDevicePropertiesChanged(ref string[] devicePropertyNames);

        public abstract bool IsLicenseValidForOnlineTransition { get; }

        public abstract bool IsLicenseValidForMeasurement { get; }

        protected abstract IEnumerable<IRasterProvider> GetRasterProvider(IVDVariableDescription legacyVariableDescription);

        public abstract bool SupportVariableDescription(IVariableDescriptionContainer variableDescriptionContainer);

        /// <summary>The base class provides no wizard pages of its own.</summary>
        public virtual object[] ProvideWizardPages(WizardPurpose purpose, int commandID)
        {
            return new object[0];
        }

        public virtual string TypeInternal
        {
            get { return ProvidedPlatformType.ToString(); }
        }

        public virtual string ActiveVariableDescriptionInternal
        {
            get { return ActiveVariableDescription == null ? string.Empty : ActiveVariableDescription.ToString(); }
        }

        public virtual bool HasInformation(ExtensionInformation information)
        {
            return false;
        }

        public virtual object GetInformation(ExtensionInformation information)
        {
            return null;
        }

        /// <summary>Takes the LIN device as configuration; anything else is refused.</summary>
        public virtual bool Create(object featureManager, object configuration)
        {
            LinDevice device = configuration as LinDevice;
            if (device == null)
            {
                return false;
            }
            Device = device;
            return true;
        }

        /// <summary>The host's step that assigns a variable description to the platform.</summary>
        public bool AddVariableDescription(IVariableDescriptionContainer container)
        {
            if (!SupportVariableDescription(container))
            {
                return false;
            }
            IVDVariableDescription legacyVariableDescription = new LegacyVarDescFacade().AddVariableDescription(container);
            variableDescriptions.Add(legacyVariableDescription);
            ActiveVariableDescription = legacyVariableDescription;
            RasterProviders = GetRasterProvider(legacyVariableDescription).ToList();
            return true;
        }

        public void Connect()
        {
            ConnectionState = ConnectionState.Connected;
            IConnectionEvents events = this as IConnectionEvents;
            if (events != null)
            {
                events.OnPlatformConnected();
            }
        }

        public void Disconnect()
        {
            ConnectionState = ConnectionState.Disconnected;
            IConnectionEvents events = this as IConnectionEvents;
            if (events != null)
            {
                events.OnPlatformDisconnected();
            }
        }

        public bool CanStartMeasurement()
        {
            return ConnectionState == ConnectionState.Connected && MeasurementState == MeasurementState.Stopped && IsLicenseValidForMeasurement;
        }

        public bool CanStopMeasurement()
        {
            return MeasurementState == MeasurementState.Running;
        }

        public bool CanStartOnlineCalibration()
        {
            return ConnectionState == ConnectionState.Connected && CalibrationState == PlatformCalibrationState.Offline && IsLicenseValidForOnlineTransition;
        }

        public bool CanStopOnlineCalibration()
        {
            return CalibrationState == PlatformCalibrationState.Online;
        }

        public void StartMeasurement()
        {
            if (!CanStartMeasurement())
            {
                throw new InvalidOperationException("The measurement cannot be started.");
            }
            MeasurementState = MeasurementState.Running;
        }

        public void StopMeasurement()
        {
            if (!CanStopMeasurement())
            {
                throw new InvalidOperationException("No measurement is running.");
            }
            MeasurementState = MeasurementState.Stopped;
        }

        public void StartOnlineCalibration()
        {
            if (!CanStartOnlineCalibration())
            {
                throw new InvalidOperationException("Online calibration cannot be started.");
            }
            CalibrationState = PlatformCalibrationState.Online;
        }

        public void StopOnlineCalibration()
        {
            if (!CanStopOnlineCalibration())
            {
                throw new InvalidOperationException("Online calibration is not running.");
            }
            CalibrationState = PlatformCalibrationState.Offline;
        }

        /// <summary>Invokes the handler, if any, and returns 0.</summary>
        public int FireEvent(EventHandler<EventArgs> handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            return 0;
        }
    }

    /// <summary>The inheritance settings read from the device properties.</summary>
    public class PmInheritanceSettings : IPmInheritanceSettings
    {
        private readonly DeviceExtensionBase platform;

        public PmInheritanceSettings(DeviceExtensionBase platform)
        {
            this.platform = platform;
        }

        public bool InheritanceEnabled { get { return IsOn("InheritanceEnabled"); } }

        public bool IPAddressEnabled { get { return IsOn("IPAddressEnabled"); } }

        private bool IsOn(string propertyName)
        {
            object value;
            return platform.GetDevicePropertyValue(propertyName, out value) && value is int && (int)value != 0;
        }
    }

    public static class InheritanceHelpers
    {
        /// <summary>The stand-in host has no inherited addresses to add.</summary>
        public static void AddIPaddressesForBAM(DeviceExtensionBase platform)
        {
        }
    }
}
