// Stand-in for the host's device extension base class (torneTec.PlatformObjects): device properties, connection state and grid refresh.
using System;
using System.ComponentModel;
using torneTec.ControlDesk.Devices.LIN;
using torneTec.PlatformManagement.Automation;

namespace torneTec.PlatformObjects
{
    /// <summary>Base of every device extension the host loads.</summary>
    public abstract class DeviceExtensionBase : IDisposable
    {
        private const string ForConnectSuffix = "__ForConnect";

        /// <summary>The device that Create was given.</summary>
        [Browsable(false)]
        public object Device { get; protected set; }

        [Browsable(false)]
        public ConnectionState ConnectionState { get; protected set; }

        [Browsable(false)]
        public bool Disposed { get; private set; }

        /// <summary>Writes a device error code to the message log.</summary>
        public void HandleStack(int returnCode)
        {
            Console.Error.WriteLine("Device error code {0}", returnCode);
        }

        public bool GetDevicePropertyValue(string propertyName, out object value)
        {
            value = null;
            LinDevice device = Device as LinDevice;
            return device != null && device.TryGetProperty(propertyName, out value);
        }

        /// <summary>Writes a device property; the value the next connect uses is written too.</summary>
        public bool SetDevicePropertyValue(string propertyName, object value)
        {
            LinDevice device = Device as LinDevice;
            if (device == null || !device.TrySetProperty(propertyName, value))
            {
                return false;
            }
            device.TrySetProperty(propertyName + ForConnectSuffix, value);
            return true;
        }

        public void CheckDeviceStateDisconnected()
        {
            if (ConnectionState != ConnectionState.Disconnected)
            {
                throw new InvalidOperationException("The platform must be disconnected for this change.");
            }
        }

        /// <summary>Refreshes the property grid's view of the sender.</summary>
        public void Update(object sender, string propertyName)
        {
            TypeDescriptor.Refresh(sender);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            Disposed = true;
        }
    }
}
