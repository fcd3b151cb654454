using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformObjects.Controls.InterfaceSelectionControl;
using torneTec.PlatformObjects.Controls.InterfaceSelectionControl.BaseImplementation;

namespace torneTec.PlatformObjects.LIN
{
    /// <summary>
    /// Represents the collection of interfaces for a specific interface vendor
    /// </summary>
    [Guid("FF2A505A-1C1E-474A-A9E1-0D350620A747")]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IPmLINInterfaces))]
    public class PmLINInterfaces : ReadOnlyAutomationList<PmLINInterface>, IPmLINInterfaces
    {
        /// <summary>
        /// Each collection instance has its own invoker, used to redirect automation calls onto the
        /// STA thread.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        #region Implementation of interface IPmLINInterfaces

        int IPmLINInterfaces.Count
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The method name string must match the explicit implementation exactly. A
                    // mismatch only shows up when CreateDelegate throws at run time.
                    STAInvoker.STACallWrapper<int> wrapper = (STAInvoker.STACallWrapper<int>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<int>), this, "torneTec.PlatformManagement.Automation.IPmLINInterfaces.get_Count");
                    return m_STAInvoker.Call<int>(wrapper);
                }

                using (new AutomationFlag(true))
                {
                    return Count;
                }
            }
        }

        bool IPmLINInterfaces.Contains(string SerialNumber)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<bool, string> wrapper = (STAInvoker.STACallWrapper<bool, string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<bool, string>), this, "torneTec.PlatformManagement.Automation.IPmLINInterfaces.Contains");
                // The argument is passed unchanged to the re-invoked member on the STA thread.
                return m_STAInvoker.Call<bool, string>(wrapper, SerialNumber);
            }

            using (new AutomationFlag(true))
            {
                // Automation lookups match by serial number, not by interface name.
                return Contains(SerialNumber);
            }
        }

        IEnumerator IPmLINInterfaces.GetEnumerator()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IEnumerator> wrapper = (STAInvoker.STACallWrapper<IEnumerator>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IEnumerator>), this, "torneTec.PlatformManagement.Automation.IPmLINInterfaces.GetEnumerator");
                return m_STAInvoker.Call<IEnumerator>(wrapper);
            }

            using (new AutomationFlag(true))
            {
                // The enumerator is created while the flag is raised, but it is consumed after the
                // flag is released.
                return GetEnumerator();
            }
        }

        IPmLINInterface IPmLINInterfaces.Item(object Index)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IPmLINInterface, object> wrapper = (STAInvoker.STACallWrapper<IPmLINInterface, object>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IPmLINInterface, object>), this, "torneTec.PlatformManagement.Automation.IPmLINInterfaces.Item");
                return m_STAInvoker.Call<IPmLINInterface, object>(wrapper, Index);
            }

            using (new AutomationFlag(true))
            {
                return Item(Index);
            }
        }

        #endregion

        /// <summary>
        /// List order is the order exposed to automation by index and enumeration.
        /// </summary>
        private List<PmLINInterface> interfaceCollection;

        /// <summary>
        /// Initializes a new instance of the <see cref="PmLINInterfaces"/> class.
        /// </summary>
        public PmLINInterfaces()
        {
            interfaceCollection = new List<PmLINInterface>();
        }

        #region base overrides

        /// <summary>
        /// Gets a read-only list of the internally stored interfaces.
        /// </summary>
        protected override IReadOnlyList<PmLINInterface> internalList
        {
            get { return interfaceCollection; }
        }

        #endregion

        /// <summary>
        /// Adds the interface to the collection.
        /// </summary>
        /// <param name="interface">The interface that should be added.</param>
        public void AddInterface(PmLINInterface @interface)
        {
            interfaceCollection.Add(@interface);
        }

        /// <summary>
        /// Inserts the interface at the specified index.
        /// </summary>
        /// <param name="interface">The interface to be inserted.</param>
        /// <param name="index">The position where the interface shall be inserted ( 0 based ).</param>
        public void InsertInterface(PmLINInterface @interface, int index)
        {
            // A negative index, or one at or past Count, appends instead of throwing. For example,
            // inserting at 5 into 3 items places the interface at position 3.
            if (0 <= index && interfaceCollection.Count > index)
            {
                interfaceCollection.Insert(index, @interface);
            }
            else
            {
                AddInterface(@interface);
            }
        }

        #region Methods to identify interfaces

        /// <summary>
        /// Search for the interface with the given serial number and return its index or -1, if not found.
        /// </summary>
        /// <param name="serialNumber">The serial number of the interface.</param>
        /// <param name="index">Reference to return the interface index.</param>
        /// <returns>True if the interface was found.</returns>
        private bool GetIndexBySN(string serialNumber, ref int index)
        {
            // Only the search key is trimmed; stored serial numbers are compared as they are. The
            // comparison is case-sensitive, and a null key throws here.
            string sn = serialNumber.Trim();
            bool result = false;
            index = -1;

            // The first match wins, so with duplicate serial numbers the lookup, delete and
            // Contains all act on the earliest entry only.
            for (int i = 0; i < interfaceCollection.Count; i++)
            {
                string tmpSn = interfaceCollection[i].SerialNumber;

                if (sn == tmpSn)
                {
                    result = true;
                    index = i;
                    break;
                }
            };

            return result;
        }

        #endregion

        /// <summary>
        /// Returns the interface with the given serial number.
        /// </summary>
        /// <param name="serialNumber">The unique serial number of the interface that shall be returned.</param>
        /// <returns>The interface object.</returns>
        public PmLINInterface GetInterface(string serialNumber)
        {
            // The initial value is irrelevant because GetIndexBySN always overwrites it.
            int index = 0;

            if (GetIndexBySN(serialNumber, ref index))
            {
                return interfaceCollection[index];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Remove the specified Interface from the collection.
        /// </summary>
        /// <param name="serialNumber">The unique serial number of the interface that shall be removed.</param>
        public void DeleteInterface(string serialNumber)
        {
            int index = 0;

            // An unknown serial number is silently ignored; nothing is removed and no exception is
            // raised.
            if (GetIndexBySN(serialNumber, ref index))
            {
                interfaceCollection.RemoveAt(index);
            }
        }

        /// <summary>
        /// Checks whether the interface collection contains an interface with the given serial number.
        /// </summary>
        /// <param name="serialNumber">The serial number of the interface.</param>
        /// <returns>True if the interface was found.</returns>
        public bool Contains(string serialNumber)
        {
            int index = 0;
            return GetIndexBySN(serialNumber, ref index);
        }

        #region COM Access

        /// <summary>
        /// Implementation of COM access to the interface collection.
        /// </summary>
        /// <param name="index">May be an index ( 0 based ) or the identifier.</param>
        public PmLINInterface Item(object index)
        {
            // 0 based collection access
            if (TypeCode.String == Convert.GetTypeCode(index))
            {
                // A string argument is always treated as a serial number, never parsed as a
                // numeric index. Scripts passing "0" therefore get a serial lookup.
                string sIndex = (string)index;

                int arrayIndex = 0;

                if (GetIndexBySN(sIndex, ref arrayIndex) == true)
                {
                    return interfaceCollection[arrayIndex];
                }
                else
                {
                    // An unknown serial number throws instead of returning null, unlike
                    // GetInterface.
                    throw new ArgumentException();
                }
            }
            else
            {
                int intIndex;
                try
                {
                    // Non-string values are converted to int, so a double 1.6 selects index 2. A
                    // null index raises InvalidCastException here and ends up as
                    // ArgumentException.
                    intIndex = (int)Convert.ChangeType(index, typeof(int));
                }
                catch (InvalidCastException)
                {
                    throw new System.ArgumentException();
                }

                // Out-of-range numeric indices throw, in contrast to InsertInterface, which
                // appends.
                if ((0 <= intIndex) && (interfaceCollection.Count > intIndex))
                {
                    return interfaceCollection[intIndex];
                }
                else
                {
                    throw new ArgumentException();
                }
            }
        }

        #endregion
    }
}
