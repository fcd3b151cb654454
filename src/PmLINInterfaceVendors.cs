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
    /// LIN interface vendor collection that is stored for the interface selection.
    /// </summary>
    [Guid("619C9FD0-0972-489B-9E26-87D9037D6A42")]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IPmLINInterfaceVendors))]
    public class PmLINInterfaceVendors : ReadOnlyAutomationList<PmLINInterfaceVendor>, IPmLINInterfaceVendors
    {
        /// <summary>
        /// Each collection instance has its own invoker for STA marshalling of automation calls.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        #region Implementation of interface IPmLINInterfaceVendors

        int IPmLINInterfaceVendors.Count
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The method name string must match the explicit implementation, or
                    // CreateDelegate fails at run time.
                    STAInvoker.STACallWrapper<int> wrapper = (STAInvoker.STACallWrapper<int>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<int>), this, "torneTec.PlatformManagement.Automation.IPmLINInterfaceVendors.get_Count");
                    return m_STAInvoker.Call<int>(wrapper);
                }

                using (new AutomationFlag(true))
                {
                    return Count;
                }
            }
        }

        bool IPmLINInterfaceVendors.Contains(string Vendor)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<bool, string> wrapper = (STAInvoker.STACallWrapper<bool, string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<bool, string>), this, "torneTec.PlatformManagement.Automation.IPmLINInterfaceVendors.Contains");
                return m_STAInvoker.Call<bool, string>(wrapper, Vendor);
            }

            using (new AutomationFlag(true))
            {
                // Uses the same lenient name matching as GetIndexByName, so a prefix can report
                // true.
                return Contains(Vendor);
            }
        }

        IEnumerator IPmLINInterfaceVendors.GetEnumerator()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IEnumerator> wrapper = (STAInvoker.STACallWrapper<IEnumerator>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IEnumerator>), this, "torneTec.PlatformManagement.Automation.IPmLINInterfaceVendors.GetEnumerator");
                return m_STAInvoker.Call<IEnumerator>(wrapper);
            }

            using (new AutomationFlag(true))
            {
                return GetEnumerator();
            }
        }

        IPmLINInterfaceVendor IPmLINInterfaceVendors.Item(object Index)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IPmLINInterfaceVendor, object> wrapper = (STAInvoker.STACallWrapper<IPmLINInterfaceVendor, object>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IPmLINInterfaceVendor, object>), this, "torneTec.PlatformManagement.Automation.IPmLINInterfaceVendors.Item");
                return m_STAInvoker.Call<IPmLINInterfaceVendor, object>(wrapper, Index);
            }

            using (new AutomationFlag(true))
            {
                return Item(Index);
            }
        }

        #endregion

        /// <summary>
        /// List order matters. Name matching returns the first hit, so an earlier vendor can shadow
        /// a later one whose name it prefixes.
        /// </summary>
        private List<PmLINInterfaceVendor> vendorCollection;

        /// <summary>
        /// Initializes a new instance of the <see cref="PmLINInterfaceVendors"/> class.
        /// </summary>
        public PmLINInterfaceVendors()
        {
            vendorCollection = new List<PmLINInterfaceVendor>();
        }

        #region base overrides

        /// <summary>
        /// Gets a read-only list of the internally stored interface vendors.
        /// </summary>
        protected override IReadOnlyList<PmLINInterfaceVendor> internalList
        {
            get { return vendorCollection; }
        }

        #endregion

        /// <summary>
        /// Adds the vendor to the collection.
        /// </summary>
        /// <param name="vendor">The vendor that should be added.</param>
        public void AddVendor(PmLINInterfaceVendor vendor)
        {
            vendorCollection.Add(vendor);
        }

        /// <summary>
        /// Inserts the vendor at the specified index.
        /// </summary>
        /// <param name="vendor">The vendor to be inserted.</param>
        /// <param name="index">The position where the vendor shall be inserted ( 0 based ).</param>
        public void InsertVendor(PmLINInterfaceVendor vendor, int index)
        {
            // A negative index, or one at or past Count, appends instead of throwing.
            if (0 <= index && vendorCollection.Count > index)
            {
                vendorCollection.Insert(index, vendor);
            }
            else
            {
                AddVendor(vendor);
            }
        }

        #region Methods to identify vendors

        /// <summary>
        /// Finds a vendor by name, ignoring case and surrounding whitespace in the key. A null key
        /// throws.
        /// </summary>
        private bool GetIndexByName(string vendorName, ref int index)
        {
            string name = vendorName.Trim().ToLowerInvariant();
            bool result = false;
            index = -1;

            for (int i = 0; i < vendorCollection.Count; i++)
            {
                string tmpName = vendorCollection[i].Name.ToLowerInvariant();

                // Matches exactly, or as a leading word: "acme" matches "Acme Tools" but not
                // "AcmeTools". An empty or whitespace key matches only a vendor whose name starts
                // with a space.
                if ((name == tmpName) || (tmpName.StartsWith(name + " ")))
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
        /// Returns the vendor with the given name.
        /// </summary>
        /// <param name="vendorName">The name of the vendor.</param>
        /// <returns>The vendor.</returns>
        public PmLINInterfaceVendor GetVendor(string vendorName)
        {
            int index = 0;

            // Returns null when no vendor matches; Item throws in the same case.
            if (GetIndexByName(vendorName, ref index))
            {
                return vendorCollection[index];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Remove the specified vendor from the collection.
        /// </summary>
        /// <param name="vendorName">The name of the vendor that shall be removed.</param>
        public void DeleteVendor(string vendorName)
        {
            int index = 0;

            // An unknown name is silently ignored. Because of prefix matching, a short name may
            // remove a longer-named vendor.
            if (GetIndexByName(vendorName, ref index))
            {
                vendorCollection.RemoveAt(index);
            }
        }

        /// <summary>
        /// Checks whether the vendor collection contains a vendor with the given name.
        /// </summary>
        /// <param name="vendorName">The name of the LIN interface vendor.</param>
        /// <returns>True if the vendor was found.</returns>
        public bool Contains(string vendorName)
        {
            int index = 0;
            return GetIndexByName(vendorName, ref index);
        }

        #region COM Access

        /// <summary>
        /// Implementation of COM access to the vendor collection.
        /// </summary>
        /// <param name="index">May be an index ( 0 based ) or the name.</param>
        public PmLINInterfaceVendor Item(object index)
        {
            // 0 based collection access
            if (TypeCode.String == Convert.GetTypeCode(index))
            {
                // String arguments are always treated as names, never parsed as numeric indices.
                string sIndex = (string)index;

                int arrayIndex = 0;

                if (GetIndexByName(sIndex, ref arrayIndex) == true)
                {
                    return vendorCollection[arrayIndex];
                }
                else
                {
                    throw new ArgumentException();
                }
            }
            else
            {
                int intIndex;
                try
                {
                    // Non-string values are converted to int, so a double 1.6 selects index 2. A
                    // null index raises InvalidCastException and is rethrown as ArgumentException.
                    intIndex = (int)Convert.ChangeType(index, typeof(int));
                }
                catch (InvalidCastException)
                {
                    throw new System.ArgumentException();
                }

                // Out-of-range numeric indices throw ArgumentException instead of clamping.
                if ((0 <= intIndex) && (vendorCollection.Count > intIndex))
                {
                    return vendorCollection[intIndex];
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
