using torneTec.Common.Automation;
using torneTec.PlatformManagement.Automation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Automation = torneTec.PlatformManagement.Automation;


namespace torneTec.PlatformObjects.LIN
{
    /// <summary>
    /// Implements the class IPmLINChannels
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(PlatformManagement.Automation.IPmLINChannels))]
    [Guid("074F24DE-2E59-494D-BAE2-C9B14AC1C3FB")]
    public class PmLINChannels : 
        Controls.InterfaceSelectionControl.BaseImplementation.ReadOnlyAutomationList<PmLINChannel>,
        PlatformManagement.Automation.IPmLINChannels
    {
        /// <summary>
        /// Collection of PmLINChannel objects.
        /// </summary>
        private List<PmLINChannel> channelCollection;

        /// <summary>
        /// Automation STA invoker
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();
        /// <summary>
        /// Creates a new PmLINChannels instance
        /// </summary>
        public PmLINChannels()
        {
            // The list starts empty, so Count is 0 and every lookup fails until channels are added
            // through AddChannel or InsertChannel.
            channelCollection = new List<PmLINChannel>();
        }

        #region ReadOnlyAutomationList

        /// <summary>
        /// Provides the internal list that will be wrapped.
        /// </summary>
        protected override IReadOnlyList<PmLINChannel> internalList
        {
            get
            {
                // The base list wraps this same instance, so channels added or removed later show
                // up in every read made through the base class.
                return channelCollection;
            }
        }

        #endregion

        /// <summary>
        /// Adds a channel to the collection of channels.
        /// </summary>
        /// <param name="channel">The channel to be added.</param>
        public void AddChannel(PmLINChannel channel)
        {
            // Duplicates are not rejected. If two channels share a ControllerIdentifier, the
            // lookups by identifier only ever return the first one.
            channelCollection.Add(channel);
        }

        /// <summary>
        /// Adds a channel to the collection of channels.
        /// </summary>
        /// <param name="channel">The channel to be added.</param>
        /// <param name="index">Index</param>
        public void InsertChannel(PmLINChannel channel, int index)
        {
            // An index of -1 or one at or past Count does not throw. The channel is appended
            // instead, so with 3 channels, inserting at 3 or at 7 both land at position 3.
            if ((0 <= index) && (channelCollection.Count > index))
            {
                channelCollection.Insert(index, channel);
            }
            else
            {
                AddChannel(channel);
            }
        }

        /// <summary>
        /// Gets the index of the channel within channelCollection by channel identifier.
        /// </summary>
        /// <param name="channelIdentifier">The channel identifier</param>
        /// <param name="index">The index of the channel.</param>
        /// <returns>True if channelIdentifier is valid, false otherwise.</returns>
        private bool GetIndexByChannelIdentifier(string channelIdentifier, ref int index)
        {
            bool result = false;
            // The index is reset to -1 first, so a caller that ignores the return value never
            // reads a stale position.
            index = -1;

            for (int i = 0; i < channelCollection.Count; i++)
            {
                // This is an ordinal, case-sensitive comparison with no trimming, so "1" and " 1"
                // are different identifiers. A null identifier matches only a channel whose
                // identifier is also null.
                if (channelIdentifier == channelCollection[i].ControllerIdentifier)
                {
                    result = true;
                    index = i;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the index of the channel within channelCollection by channel index.
        /// </summary>
        /// <param name="channelIndex">The channel index</param>
        /// <param name="index">The index of the channel.</param>
        /// <returns>True if channelIndex is valid, false otherwise.</returns>
        private bool GetIndexByChannelIndex(int channelIndex, ref int index)
        {
            bool result = false;
            index = -1;

            for (int i = 0; i < channelCollection.Count; i++)
            {
                // ControllerIndex is -1 for any non-numeric identifier, so asking for index -1
                // returns the first channel with a non-numeric identifier, if there is one.
                if (channelIndex == channelCollection[i].ControllerIndex)
                {
                    result = true;
                    index = i;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the PmLINChannel for a given channel identifier
        /// </summary>
        /// <param name="channelIdentifier">Channel identifier</param>
        /// <returns>The requested PmLINChannel or null, if there is no channel for the channelIdentifier.</returns>
        public PmLINChannel GetChannel(String channelIdentifier)
        {
            int index = 0;
            if (GetIndexByChannelIdentifier(channelIdentifier, ref index))
            {
                return channelCollection[index];
            }
            // Unlike ItemByControllerIdentifier, a miss here returns null instead of throwing, so
            // callers must check the result.
            return null;
        }

        /// <summary>
        /// Deletes the channel that has the given identifier.
        /// </summary>
        /// <param name="channelIdentifier">The channel identifier.</param>
        public void DeleteChannel(String channelIdentifier)
        {
            int index = 0;
            if (GetIndexByChannelIdentifier(channelIdentifier, ref index))
            {
                // Only the first matching channel is removed. Later duplicates with the same
                // identifier stay in the list.
                channelCollection.RemoveAt(index);
            }
        }

        /// <summary>
        /// Gets the PmLINChannel for a given Index.
        /// </summary>
        /// <param name="index">Index</param>
        /// <returns>The requested PmLINChannel.</returns>
        /// <exception cref="System.ArgumentException">index is invalid.</exception>
        public PmLINChannel Item(System.Object index)
        {
            int idx;
            // throws an ArgumentException if index is not a numeric value.
            // throws an OverflowException if index is too big or too small.
            try
            {
                // Convert.ChangeType accepts any IConvertible, so the string "2" gives index 2 and
                // the double 1.6 rounds to 2. A non-numeric string throws FormatException, which
                // passes through unchanged, just like OverflowException.
                idx = (int)Convert.ChangeType(index, typeof(int));
            }
            catch (InvalidCastException)
            {
                // Only InvalidCastException, for example from a null index or a type without
                // IConvertible, becomes an ArgumentException.
                throw new ArgumentException();
            }

            // The index is a position in the list, not the channel's ControllerIndex. To look a
            // channel up by its configured number, use ItemByControllerIndex.
            if ((0 <= idx) && (channelCollection.Count > idx))
            {
                return channelCollection[idx];
            }
            else
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Gets the PmLINChannel for a given configured channel identifier.
        /// </summary>
        /// <param name="channelIdentifier">The configured channel identifier.</param>
        /// <returns>The requested PmLINChannel if found, else an ArgumentException is thrown.</returns>
        public PmLINChannel ItemByControllerIdentifier(string channelIdentifier)
        {
            int index = 0;
            if (GetIndexByChannelIdentifier(channelIdentifier, ref index))
            {
                return channelCollection[index];
            }
            else
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Gets the PmLINChannel for a given configured channel index.
        /// </summary>
        /// <param name="channelIndex">The configured channel index.</param>
        /// <returns>The requested PmLINChannel if found, else an ArgumentException is thrown.</returns>
        public PmLINChannel ItemByControllerIndex(int channelIndex)
        {
            int index = 0;
            if (GetIndexByChannelIndex(channelIndex, ref index))
            {
                return channelCollection[index];
            }
            else
            {
                throw new ArgumentException();
            }
        }

        #region IPmLINChannels implementation

        /// <summary>
        /// Gets the number of PmLINChannel objects in the collection.
        /// </summary>
        int Automation.IPmLINChannels.Count
        {
            // COM callers can arrive on any thread. When InvokeRequired is set, the same explicit
            // member is called again on the STA thread, so the work below only ever runs on that
            // thread.
            get
            {
                // problem with needing the message loop running.
                if (m_STAInvoker.InvokeRequired)
                {
                    // Delegate to perform the work in the STA thread.
                    STAInvoker.STACallWrapper<int> del = delegate ()
                    {
                        return ((Automation.IPmLINChannels)this).Count;
                    };
                    // Invoke the work on the STA thread if necessary.
                    return m_STAInvoker.Call(del);
                }
                else
                {
                    // The AutomationFlag stays set for the duration of the read, so anything that
                    // checks AutomationFlag.IsAutomated during this call treats it as an
                    // automation request.
                    using (new AutomationFlag(true))
                    {
                        return this.Count;
                    }
                }
            }
        }

        /// <summary>
        /// Gets an enumerator object that supports iteration through the collection.
        /// </summary>
        /// <returns>An IEnumerator object.</returns>
        IEnumerator Automation.IPmLINChannels.GetEnumerator()
        {
            // problem with needing the message loop running.
            if (m_STAInvoker.InvokeRequired)
            {
                // Delegate to perform the work in the STA thread.
                STAInvoker.STACallWrapper<IEnumerator> del = delegate ()
                {
                    return ((Automation.IPmLINChannels)this).GetEnumerator();
                };
                // Invoke the work on the STA thread if necessary.
                return m_STAInvoker.Call(del);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    // The enumerator is created while the flag is set, but it is iterated only
                    // after the using block has already cleared the flag.
                    return this.GetEnumerator();
                }
            }
        }

        /// <summary>
        /// Gets a LIN interface channel object based on its name or zero-based index.
        /// </summary>
        /// <param name="Index">The name or zero-based index of the LIN interface channel
        /// object that is to be retrieved.</param>
        /// <returns>A LIN interface channel object.</returns>
        Automation.IPmLINChannel Automation.IPmLINChannels.Item(object Index)
        {
            // problem with needing the message loop running.
            if (m_STAInvoker.InvokeRequired)
            {
                // Delegate to perform the work in the STA thread.
                STAInvoker.STACallWrapper<Automation.IPmLINChannel, object>
                    del = delegate (object index)
                    {
                        // This re-entry goes through the interface, not the class method, so on
                        // the STA thread it takes the else branch and sets the AutomationFlag.
                        return ((Automation.IPmLINChannels)this).Item(index);
                    };
                // Invoke the work on the STA thread if necessary.
                return m_STAInvoker.Call(del, Index);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    // Despite the interface summary, a name is not looked up here. A non-numeric
                    // string throws, because Item converts its argument to an int.
                    return this.Item(Index);
                }
            }
        }

        /// <summary>
        /// Gets the PmLINChannel interface object for a given configured channel identifier.
        /// </summary>
        /// <param name="ControllerIdentifier">The configured channel identifier.</param>
        /// <returns>The requested PmLINChannel interface object.</returns>
        Automation.IPmLINChannel Automation.IPmLINChannels.ItemByControllerIdentifier(string ControllerIdentifier)
        {
            // problem with needing the message loop running.
            if (m_STAInvoker.InvokeRequired)
            {
                // Delegate to perform the work in the STA thread.
                STAInvoker.STACallWrapper<Automation.IPmLINChannel, string>
                    del = delegate (string controllerIdentifier)
                    {
                        return ((Automation.IPmLINChannels)this).ItemByControllerIdentifier(controllerIdentifier);
                    };
                // Invoke the work on the STA thread if necessary.
                return m_STAInvoker.Call(del, ControllerIdentifier);
            }
            else
            {
                // A lookup miss throws ArgumentException while the flag is set. The using block
                // still disposes the flag as the exception leaves.
                using (new AutomationFlag(true))
                {
                    return this.ItemByControllerIdentifier(ControllerIdentifier);
                }
            }
        }

        /// <summary>
        /// Gets the PmLINChannel interface object for a given configured channel index.
        /// </summary>
        /// <param name="ControllerIndex">The configured channel index.</param>
        /// <returns>The requested PmLINChannel interface object.</returns>
        IPmLINChannel Automation.IPmLINChannels.ItemByControllerIndex(int ControllerIndex)
        {
            // problem with needing the message loop running.
            if (m_STAInvoker.InvokeRequired)
            {
                // Delegate to perform the work in the STA thread.
                STAInvoker.STACallWrapper<Automation.IPmLINChannel, int>
                    del = delegate (int controllerIndex)
                    {
                        return ((Automation.IPmLINChannels)this).ItemByControllerIndex(controllerIndex);
                    };
                // Invoke the work on the STA thread if necessary.
                return m_STAInvoker.Call(del, ControllerIndex);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    return this.ItemByControllerIndex(ControllerIndex);
                }
            }
        }

        #endregion

    }
}
