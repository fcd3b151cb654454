// Stand-in for the host's generic interface selection model (torneTec.PlatformObjects.Controls.InterfaceSelectionControl.BaseImplementation).
using System.Collections;
using System.Collections.Generic;
using torneTec.InterfaceDefinitions.CDNGPlatformManagement.HardwareInterface;

namespace torneTec.PlatformObjects.Controls.InterfaceSelectionControl.BaseImplementation
{
    /// <summary>A read-only list over the list a subclass provides.</summary>
    public abstract class ReadOnlyAutomationList<T> : IReadOnlyList<T>
    {
        protected abstract IReadOnlyList<T> internalList { get; }

        public int Count { get { return internalList.Count; } }

        public T this[int index] { get { return internalList[index]; } }

        public IEnumerator<T> GetEnumerator()
        {
            return internalList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class InterfaceSelectionColumn
    {
        public InterfaceSelectionColumn(string caption, string propertyName)
        {
            Caption = caption;
            PropertyName = propertyName;
        }

        public string Caption { get; private set; }

        public string PropertyName { get; private set; }
    }

    /// <summary>The root of an interface selection: vendors, interfaces and channels.</summary>
    public abstract class InterfaceSelectionRoot
    {
        public abstract bool AutomaticAssignment { get; set; }
        protected abstract IReadOnlyList<InterfaceSelectionColumn> Columns { get; }
        protected abstract IReadOnlyList<InterfaceSelectionVendor> ChildVendors { get; }
        public abstract ProtocolType Protocol { get; }
        protected abstract InterfaceSelectionChannel SelectedInterfaceChannel { get; }
        protected abstract InterfaceSelectionOfflineConfiguration SelectedOfflineConfiguration { get; }
        protected abstract void UpdateAvailableInterfaces(params string[] searchAttributes);
        protected abstract bool RemoteInterfacesEnabled { get; }
        protected abstract bool RemoteInterfacesSupported { get; }

        // What the host's selection page reads.
        internal IReadOnlyList<InterfaceSelectionVendor> Vendors { get { return ChildVendors; } }
        internal InterfaceSelectionChannel SelectedChannel { get { return SelectedInterfaceChannel; } }
        internal void Refresh() { UpdateAvailableInterfaces(); }
    }

    public abstract class InterfaceSelectionVendor
    {
        public abstract string Name { get; }
        public abstract InterfaceSelectionRoot ParentInterfaceSelection { get; }
        protected abstract IReadOnlyList<InterfaceSelectionInterface> ChildInterfaces { get; }

        internal IReadOnlyList<InterfaceSelectionInterface> Interfaces { get { return ChildInterfaces; } }
    }

    public abstract class InterfaceSelectionVendorWithOfflineConfiguration : InterfaceSelectionVendor
    {
        protected abstract InterfaceSelectionOfflineConfiguration VendorOfflineConfiguration { get; }
    }

    public abstract class InterfaceSelectionInterface
    {
        public abstract string Name { get; }
        public abstract string SerialNumber { get; }
        protected abstract IReadOnlyList<InterfaceSelectionChannel> ChildChannels { get; }
        protected abstract InterfaceSelectionVendor ParentVendor { get; }

        internal IReadOnlyList<InterfaceSelectionChannel> Channels { get { return ChildChannels; } }
    }

    public abstract class InterfaceSelectionChannel
    {
        public abstract void Select();
        public abstract string DisplayName { get; }
        protected abstract InterfaceSelectionInterface ParentInterface { get; }
    }

    public abstract class InterfaceSelectionOfflineConfiguration
    {
        public abstract string UserIdentifier { get; }
        public abstract string ControllerIdentifier { get; }
        public abstract void Select(string userIdentifier, string channelIdentifier);
        public abstract InterfaceSelectionVendor ParentVendor { get; }
    }
}
