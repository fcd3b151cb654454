using torneTec.PlatformManagement.Automation;
using torneTec.Common.Automation;
using System;
using System.Runtime.InteropServices;
using Automation = torneTec.PlatformManagement.Automation;

namespace torneTec.PlatformObjects.LIN
{
    /// <summary>
    /// Implements the class IPmLINChecksumConfiguration
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(PlatformManagement.Automation.IPmLINChecksumConfiguration))]
    [Guid("38FFCBB7-A13E-4631-AACB-53B1E4A10D46")]
    [Visualization.PropertyGrid.LocalizableDisplayName("IDS_DISPLAY_NAME_Property_LINSettings_ChecksumConfiguration", "torneTec.PlatformObjects.LIN.Properties.LinResources", "torneTec.Platform.LINDeviceExtension")]
    public class PmLINChecksumConfiguration :
        PlatformManagement.Automation.IPmLINChecksumConfiguration,
        Visualization.PropertyGrid.IPropertyGridBaseList
    {
        /// <summary>
        /// Collection of PmLINFrameChecksumConfiguration objects.
        /// </summary>
        private System.Collections.Generic.List<PmLINFrameChecksumConfiguration> frameChecksumConfigurationCollection;
        /// <summary>
        /// Automation STA invoker
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();
        /// <summary>
        /// Creates a new PmLINChecksumConfiguration instance
        /// </summary>
        public PmLINChecksumConfiguration()
        {
            // The collection starts empty, and frames are added only through
            // AddFrameChecksumConfiguration.
            frameChecksumConfigurationCollection = new System.Collections.Generic.List<PmLINFrameChecksumConfiguration>();
        }

        #region IPmLINChecksumConfiguration implementation

        /// <summary>
        /// Gets the number of PmLINFrameChecksumConfiguration objects in the collection.
        /// </summary>
        int Automation.IPmLINChecksumConfiguration.Count
        {
            get
            {
                // problem with needing the message loop running.
                if (m_STAInvoker.InvokeRequired)
                {
                    // Delegate to perform the work in the STA thread.
                    STAInvoker.STACallWrapper<int> del = delegate ()
                    {
                        return ((Automation.IPmLINChecksumConfiguration)this).Count;
                    };
                    // Invoke the work on the STA thread if necessary.
                    return m_STAInvoker.Call(del);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return this.Count;
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether a frame checksum configuration with the given frame name exists.
        /// </summary>
        /// <param name="FrameName">Frame name</param>
        /// <returns>True if <paramref name="FrameName"/> is found within the collection, False otherwise.</returns>
        bool Automation.IPmLINChecksumConfiguration.Contains(string FrameName)
        {
            // problem with needing the message loop running.
            if (m_STAInvoker.InvokeRequired)
            {
                // Delegate to perform the work in the STA thread.
                STAInvoker.STACallWrapper<bool, string>
                    del = delegate (string frameName)
                    {
                        return ((Automation.IPmLINChecksumConfiguration)this).Contains(frameName);
                    };
                // Invoke the work on the STA thread if necessary.
                return m_STAInvoker.Call(del, FrameName);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    return this.Contains(FrameName);
                }
            }
        }

        /// <summary>
        /// Gets an enumerator object that supports iteration through the collection.
        /// </summary>
        /// <returns>An IEnumerator object.</returns>
        System.Collections.IEnumerator Automation.IPmLINChecksumConfiguration.GetEnumerator()
        {
            // problem with needing the message loop running.
            if (m_STAInvoker.InvokeRequired)
            {
                // Delegate to perform the work in the STA thread.
                STAInvoker.STACallWrapper<System.Collections.IEnumerator> del = delegate ()
                {
                    return ((Automation.IPmLINChecksumConfiguration)this).GetEnumerator();
                };
                // Invoke the work on the STA thread if necessary.
                return m_STAInvoker.Call(del);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    return this.GetEnumerator();
                }
            }
        }

        /// <summary>
        /// Gets a frame checksum configuration based on its name or zero-based index.
        /// </summary>
        /// <param name="Index">The name or zero-based index of the frame checksum
        /// configuration that is to be retrieved.</param>
        /// <returns>The requested IPmLINFrameChecksumConfiguration object</returns>
        Automation.IPmLINFrameChecksumConfiguration Automation.IPmLINChecksumConfiguration.Item(object Index)
        {
            // problem with needing the message loop running.
            if (m_STAInvoker.InvokeRequired)
            {
                // Delegate to perform the work in the STA thread.
                STAInvoker.STACallWrapper<Automation.IPmLINFrameChecksumConfiguration, object>
                    del = delegate (object index)
                    {
                        return ((Automation.IPmLINChecksumConfiguration)this).Item(index);
                    };
                // Invoke the work on the STA thread if necessary.
                return m_STAInvoker.Call(del, Index);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    return this.Item(Index);
                }
            }
        }

        #endregion

        #region public methods
        /// <summary>
        /// Adds a frame checksum configuration to the collection of frame checksum
        /// configurations.
        /// </summary>
        /// <param name="frameChecksumConfiguration">The configuration to be added.</param>
        public void AddFrameChecksumConfiguration(PmLINFrameChecksumConfiguration frameChecksumConfiguration)
        {
            // Neither the frame ID nor the frame name is checked for duplicates. Lookups return
            // the first match in the order frames were added.
            frameChecksumConfigurationCollection.Add(frameChecksumConfiguration);
        }

        /// <summary>
        /// Gets the index of the frame checksum configuration within the collection by
        /// frame ID.
        /// </summary>
        /// <param name="frameID">A valid frame ID.</param>
        /// <param name="index">The index of the configuration that corresponds to
        /// frameID</param>
        /// <returns>True if frameID is a valid frame ID, false otherwise.</returns>
        private bool GetIndexByID(int frameID, ref int index)
        {
            bool result = false;
            index = -1;

            for (int i = 0; i < frameChecksumConfigurationCollection.Count; i++)
            {
                // Matching is by FrameIdentifier value, not by position. An ID that is not in the
                // list gives false and index -1.
                if (frameID == frameChecksumConfigurationCollection[i].FrameIdentifier)
                {
                    result = true;
                    index = i;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Finds the index of the frame checksum configuration whose name corresponds to frameName.
        /// </summary>
        /// <param name="frameName">A valid name.</param>
        /// <param name="index">The index of the configuration that corresponds to
        /// name.</param>
        /// <returns>True if name is a valid name, otherwise false.</returns>
        private bool GetIndexByName(string frameName, ref int index)
        {
            // The search name is trimmed and lowercased, but the stored names are only lowercased.
            // So " Frame1 " finds "frame1", while a stored "Frame1 " can never match. A null
            // frameName throws NullReferenceException.
            string sName = frameName.Trim().ToLowerInvariant();
            bool result = false;
            index = -1;
            for (int i = 0; i < frameChecksumConfigurationCollection.Count; i++)
            {
                string sTempName = frameChecksumConfigurationCollection[i].FrameName.ToLowerInvariant();
                if (sName == sTempName)
                {
                    result = true;
                    index = i;
                    break;
                }
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Gets the PmFrameChecksumConfiguration for a given frame ID
        /// </summary>
        /// <param name="frameID">A valid frame ID.</param>
        /// <returns>The requested FrameCSConfiguration or null.</returns>
        public PmLINFrameChecksumConfiguration GetFrameChecksumConfiguration(int frameID)
        {
            int index = 0;
            if (GetIndexByID(frameID, ref index))
            {
                return frameChecksumConfigurationCollection[index];
            }
            // A missing ID returns null, while Item throws. Choose the method according to which
            // failure the caller expects.
            return null;
        }

        /// <summary>
        /// Deletes the FrameCSConfiguration that has the given frame ID.
        /// </summary>
        /// <param name="frameID">The frame ID.</param>
        public void DeleteFrameChecksumConfiguration(int frameID)
        {
            int index = 0;
            if (GetIndexByID(frameID, ref index))
            {
                // Only the first configuration with this ID is removed.
                frameChecksumConfigurationCollection.RemoveAt(index);
            }
        }

        #region Listable
        /// <summary>
        /// Provides the number of objects in the collection
        /// </summary>
        public int Count
        {
            get
            {
                return this.frameChecksumConfigurationCollection.Count;
            }
        }

        /// <summary>
        /// Provides an enumerator object that supports iteration through the collection.
        /// </summary>
        /// <returns>An IEnumerator object</returns>
        public System.Collections.IEnumerator GetEnumerator()
        {
            // The list enumerator is wrapped before it is handed out through COM. Changing the
            // list while a client is still iterating makes the next step throw
            // InvalidOperationException.
            return new Common.Types.Automation.GenericEnumeratorWrapper((System.Collections.IEnumerator)this.frameChecksumConfigurationCollection.GetEnumerator());
        }
        #endregion

        /// <summary>
        /// Gets the PmLINFrameChecksumConfiguration for a given frame name.
        /// </summary>
        /// <param name="frameName">Frame name.</param>
        /// <returns>True if name is found within the collection, False otherwise.</returns>
        public bool Contains(string frameName)
        {
            int index = 0;
            return GetIndexByName(frameName, ref index);
        }

        /// <summary>
        /// Provides access to a PmLINFrameChecksumConfiguration object in the collection.
        /// </summary>
        /// <param name="index">Frame name or zero-based index to the item that is to be
        /// retrieved.</param>
        /// <returns>The requested PmFrameChecksumConfiguration object.</returns>
        /// <exception cref="System.ArgumentException">index is invalid.</exception>
        public PmLINFrameChecksumConfiguration Item(object index)
        {
            // Strings are always treated as names, even numeric ones, so "2" looks for a frame
            // named "2" and not for position 2.
            if (System.TypeCode.String == Convert.GetTypeCode(index))
            {
                // index is the name of an object.
                string frameName = (string)index;
                int arrayIndex = 0;

                if (GetIndexByName(frameName, ref arrayIndex))
                {
                    return this.frameChecksumConfigurationCollection[arrayIndex];
                }

                throw new ArgumentException();
            }
            else
            {
                // index is the zero-based index of an object.
                int idx;
                // throws an ArgumentException if Index is not a numeric value.
                // throws an OverflowException if Index is too big or too small.
                try
                {
                    // Non-string values are converted to an int position, so 1.6 becomes 2. A null
                    // index converts to 0 and returns the first item, or throws when the list is
                    // empty.
                    idx = (int)Convert.ChangeType(index, typeof(int));
                }
                catch (InvalidCastException)
                {
                    throw new ArgumentException();
                }

                if ((0 <= idx) && (this.frameChecksumConfigurationCollection.Count > idx))
                {
                    return this.frameChecksumConfigurationCollection[idx];
                }
                else
                {
                    throw new ArgumentException();
                }
            }
        }

        /// <summary>
        /// Gets the number of PmLINFrameChecksumConfiguration objects in the collection.
        /// </summary>
        int Visualization.PropertyGrid.IPropertyGridBaseList.Count
        {
            get
            {
                return this.Count;
            }
        }

        /// <summary>
        /// Provides access to an object in the collection.
        /// </summary>
        /// <param name="index">Zero-based index</param>
        /// <returns>The item the given index refers to.</returns>
        object Visualization.PropertyGrid.IPropertyGridBaseList.Item(int index)
        {
            // The int is boxed so it takes the numeric branch of Item, and the property grid
            // always addresses items by position.
            return this.Item((Object)index);
        }

        /// <summary>
        /// Provides the type of all objects stored within the list.
        /// </summary>        
        Type Visualization.PropertyGrid.IPropertyGridBaseList.ListItemType
        {
            get
            {
                return typeof(PmLINFrameChecksumConfiguration);
            }
        }
    }
}
