/*
 * Holds one vendor's offline LIN interface choice, a user identifier plus a channel identifier
 * that do not depend on connected hardware, and exposes it both to .NET callers and through the
 * COM interface. The explicit interface members only forward to the public members: when
 * m_STAInvoker reports InvokeRequired, they hand a delegate to themselves to the invoker;
 * otherwise they run the public member inside an AutomationFlag scope. Select validates and trims
 * its input, requires a disconnected platform, writes an identity marked as offline through the
 * owning interface selection, and only then stores the new values. The string representations show
 * a numeric channel identifier as "LIN n".
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using torneTec.Common.Automation;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformObjects.Controls.InterfaceSelectionControl.BaseImplementation;


using torneTec.PlatformObjects.LIN.Properties;

namespace torneTec.PlatformObjects.LIN
{
	/// <summary>
	/// Describes the configuration for one LIN interface. The configuration is independent from the concrete LIN interface hardware, which is connected to the computer.
	/// </summary>
	[ComVisible(true)]
	[ComDefaultInterface(typeof(IPmLINOfflineConfiguration))]
	[Guid("42D89174-6114-4B13-9C96-6C5FFE524944")]
	public class PmLINOfflineConfiguration : InterfaceSelectionOfflineConfiguration, IPmLINOfflineConfiguration
	{
        #region IPmLINOfflineConfiguration Members

        string IPmLINOfflineConfiguration.ControllerIdentifier
        {
            get
            {
                // The delegate is bound by name to this same explicit getter, so running it
                // through m_STAInvoker re-enters the getter. The name string must match the
                // interface's full name, or Delegate.CreateDelegate throws ArgumentException at
                // runtime.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<String> delegateCall = (STAInvoker.STACallWrapper<String>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<String>), this, "torneTec.PlatformManagement.Automation.IPmLINOfflineConfiguration.get_ControllerIdentifier");
                    return m_STAInvoker.Call<String>(delegateCall);
                }
                else
                {
                    // The AutomationFlag scope marks the inner call as automated. Select reads
                    // AutomationFlag.IsAutomated to decide whether to refresh the property grid.
                    using (new AutomationFlag(true))
                    {
                        return ControllerIdentifier;
                    }
                }
            }
        }

        int IPmLINOfflineConfiguration.ControllerIndex
        {
            get
            {
                // Same marshalling pattern as ControllerIdentifier, with the int-typed wrapper.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> delegateCall = (STAInvoker.STACallWrapper<int>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<int>), this, "torneTec.PlatformManagement.Automation.IPmLINOfflineConfiguration.get_ControllerIndex");
                    return m_STAInvoker.Call<int>(delegateCall);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return ControllerIndex;
                    }
                }
            }
        }
        
        string IPmLINOfflineConfiguration.UserIdentifier
        {
            get
            {
                // Same marshalling pattern, returning the trimmed user identifier that Select last
                // stored.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<String> delegateCall = (STAInvoker.STACallWrapper<String>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<String>), this, "torneTec.PlatformManagement.Automation.IPmLINOfflineConfiguration.get_UserIdentifier");
                    return m_STAInvoker.Call<String>(delegateCall);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return UserIdentifier;
                    }
                }
            }
        }
        
        IPmLINInterfaceVendor IPmLINOfflineConfiguration.Vendor
        {
            get 
            {
                // Same marshalling pattern; the public Vendor returns the vendor fixed at
                // construction.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IPmLINInterfaceVendor> delegateCall = (STAInvoker.STACallWrapper<IPmLINInterfaceVendor>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IPmLINInterfaceVendor>), this, "torneTec.PlatformManagement.Automation.IPmLINOfflineConfiguration.get_Vendor");
                    return m_STAInvoker.Call<IPmLINInterfaceVendor>(delegateCall);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return Vendor;
                    }
                }
            }        
        }

        void IPmLINOfflineConfiguration.Select(String UserIdentifier, String ControllerIdentifier)
        {
            // Void variant: the two string arguments are passed to the invoker along with the
            // delegate.
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid<String, String> delegateCall = (STAInvoker.STACallWrapperVoid<String, String>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<String, String>), this, "torneTec.PlatformManagement.Automation.IPmLINOfflineConfiguration.Select");
                m_STAInvoker.Call<String, String>(delegateCall, UserIdentifier, ControllerIdentifier);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    // Reads an AppDomain data slot expected to hold a two-element array of a bool
                    // and a message. The call is refused only when element 0 is false and element
                    // 1 is a string, which becomes the InvalidOperationException message. A
                    // missing slot, another length, true, or a non-string message all fall through
                    // to Select.
                    object[] configurationAllowed = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
                    if ((configurationAllowed != null) && (configurationAllowed.Length == 2) && (configurationAllowed[0] is bool && !(bool)configurationAllowed[0]))
                    {
                        string errorMessage = configurationAllowed[1] as string;
                        if (errorMessage != null)
                        {
                            throw new InvalidOperationException(errorMessage);
                        }
                    }
                    // Both arguments are this method's parameters, which hide the properties of
                    // the same name. The call runs the public override below.
                    Select(UserIdentifier, ControllerIdentifier);
                }
            }
        }

        /// <summary>
        /// One invoker per instance, shared by every explicit interface member.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();
        #endregion

	    #region Members

		/// <summary>
		/// vendor and linInterfaceSelection are fixed at construction. userIdentifier and
		/// channelIdentifier start empty and change through Select or the two setters.
		/// </summary>
		readonly PmLINInterfaceVendor	vendor;
		String							userIdentifier;

		readonly PmLINInterfaceSelection linInterfaceSelection;
		String channelIdentifier;
		#endregion

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <remarks>
		/// The constructor is not intended to be used by clients.
		/// </remarks>
		/// <param name="linInterfaceSelection"></param>
		/// <param name="vendor"></param>
		public PmLINOfflineConfiguration(PmLINInterfaceSelection linInterfaceSelection, PmLINInterfaceVendor vendor)
		{
			this.linInterfaceSelection = linInterfaceSelection;
			this.vendor                = vendor;
			this.userIdentifier        = String.Empty;
			this.channelIdentifier     = String.Empty;
		}

		/// <summary>
		/// Returns the <see cref="PmLINInterfaceVendor"/> object, to which the <see cref="PmLINOfflineConfiguration"/> object belongs.
		/// </summary>
		/// <returns></returns>
		public PmLINInterfaceVendor GetVendor()
		{
			return vendor;
		}

		/// <summary>
		/// Assigns the field as given, without the trimming, disconnect check or selection write
		/// that Select performs. Used to restore values read back from a stored selection.
		/// </summary>
		public void SetUserIdentifier(string interfaceUserIdentifier)
		{
			userIdentifier = interfaceUserIdentifier;
		}

		public void SetChannelIdentifier(string channelIdentifier)
		{
			this.channelIdentifier = channelIdentifier;
		}

		#region InterfaceSelection

		#region Additional API
        /// <summary>
        /// Returns vendor specific string representation.
        /// </summary>
        /// <param name="vendorName"></param>
        /// <param name="userIdentifier"></param>
        /// <param name="channelIdentifier"></param>
        /// <returns></returns>
		public static String GetStringRepresentation(String vendorName, String userIdentifier, String channelIdentifier)
		{
			// With no channel, the bare node text is returned, and vendor and user are ignored.
			if (String.IsNullOrEmpty(channelIdentifier))
				return LinResources.IDS_LINInterfaceSelectionControl_OfflineConfigurationNodeText;

			String channelIdentifierDisplay = channelIdentifier;

			int channelIndex;
			// Int32.TryParse accepts leading zeros and surrounding spaces, so "03" becomes "LIN
			// 3". A non-numeric identifier such as "A" is shown unchanged.
			if (Int32.TryParse(channelIdentifier, out channelIndex))
				channelIdentifierDisplay = String.Format("LIN {0}", channelIndex);

			if (String.IsNullOrEmpty(userIdentifier))
				return String.Format("{0} ({1}, {2})", LinResources.IDS_LINInterfaceSelectionControl_OfflineConfigurationNodeText, vendorName, channelIdentifierDisplay);

			// For example, vendor "V", user "U" and channel "2" give the node text followed by
			// "(V, U, LIN 2)".
			return String.Format("{0} ({1}, {2}, {3})", LinResources.IDS_LINInterfaceSelectionControl_OfflineConfigurationNodeText, vendorName, userIdentifier, channelIdentifierDisplay);
		}

		#endregion

		#region IInterfaceSelectionOfflineConfiguration Members

		#region BaseImplementation
		/// <summary>
		/// Returns default user and vendor specific string representation.
		/// </summary>
		/// <param name="userIdentifier"></param>
		/// <param name="channelIdentifier"></param>
		/// <returns></returns>
		public static String GetStringRepresentation(String userIdentifier, String channelIdentifier)
		{
			// Follows the same rules as the three-argument overload, but without the vendor.
			// ToString uses this overload, so the vendor name never appears there.
			if (String.IsNullOrEmpty(channelIdentifier))
				return LinResources.IDS_LINInterfaceSelectionControl_OfflineConfigurationNodeText;

			String channelIdentifierDisplay = channelIdentifier;

			int channelIndex;
			if (Int32.TryParse(channelIdentifier, out channelIndex))
				channelIdentifierDisplay = String.Format("LIN {0}", channelIndex);

			if (String.IsNullOrEmpty(userIdentifier))
				return String.Format("{0} ({1})", LinResources.IDS_LINInterfaceSelectionControl_OfflineConfigurationNodeText, channelIdentifierDisplay);

			return String.Format("{0} ({1}, {2})", LinResources.IDS_LINInterfaceSelectionControl_OfflineConfigurationNodeText, userIdentifier, channelIdentifierDisplay);
		}
        #endregion

        #region Object

		/// <summary>
		/// Returns default user and vendor specific string representation.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return GetStringRepresentation(userIdentifier, channelIdentifier);
		}

		#endregion

		#endregion

		#endregion

		#region Additional API
        /// <summary>
        /// Returns the LIN interface vendor.
        /// </summary>
        public PmLINInterfaceVendor Vendor
        { 
            // Returns the same field as GetVendor.
            get { return vendor; } 
        }
        #endregion

        #region IPmLINOfflineConfiguration Members
        /// <summary>
        /// Returns a user defined name.
        /// </summary>
        public override string UserIdentifier
        {
            // Returns the trimmed value that Select last stored, or the value last set by
            // SetUserIdentifier.
            get { return userIdentifier;}
        }

        /// <summary>
        /// Returns the channel identifier.
        /// </summary>
        public override string ControllerIdentifier
        {
            // In this class the base member's controller identifier is the channel identifier.
            get { return channelIdentifier; }
        }

        /// <summary>
        /// Returns the numerical channel index, or -1 if the channel identifier is not a number.
        /// </summary>
        public int ControllerIndex
        {
            get 
            {
                // Parsed again on every read. For example, "5" gives 5, while "" or "A" gives -1.
                int index;
                if (!int.TryParse(channelIdentifier, out index))
                    index = -1;
                return index;
            }
        }

		/// <summary>
		/// Selects a specific <see cref="PmLINInterface"/> object.
		/// </summary>
		/// <param name="userIdentifier">The optional user identifier.</param>
		/// <param name="channelIdentifier">The unique key that identifies the channel. See remarks for details.</param>
		/// <remarks>
		/// If no channel identifier is supplied, an <see cref="ArgumentException"/> is thrown.
		/// </remarks>
        public override void Select(string userIdentifier, string channelIdentifier)
        {
			// The platform and its disconnected state are checked before the arguments, so a wrong
			// state is reported ahead of a missing channel.
			DeviceExtensionBase platform = linInterfaceSelection.GetPlatform();
            if (platform == null)
                throw new NullReferenceException();
            platform.CheckDeviceStateDisconnected();

            // Null becomes empty and whitespace is trimmed. A channel of "  " therefore ends up
            // empty and raises ArgumentException.
            String localUserIdentifier    = userIdentifier == null ? String.Empty : userIdentifier.Trim();
            String localChannelIdentifier = channelIdentifier == null ? String.Empty : channelIdentifier.Trim();

            if (String.IsNullOrEmpty(localChannelIdentifier))
                throw new ArgumentException();

            // AutomaticAssignment false together with OfflineConfiguration true marks the stored
            // selection as offline. The user identifier is kept in the InterfaceSerialNumber slot,
            // with an empty interface name and zero capabilities.
            LINSelectedChannelIdentity selectedChannelIdentity = default(LINSelectedChannelIdentity);
            // LIN object properties saved in selected channel pseudo
            selectedChannelIdentity.AutomaticAssignment = false;
            selectedChannelIdentity.OfflineConfiguration = true;
            selectedChannelIdentity.Channel.VendorName = vendor.Name;
            selectedChannelIdentity.Channel.InterfaceName = String.Empty;
            selectedChannelIdentity.Channel.ChannelIdentifier = localChannelIdentifier;
            selectedChannelIdentity.Channel.InterfaceSerialNumber = localUserIdentifier;
            selectedChannelIdentity.Channel.ChannelCapabilities = 0;

            // If the write fails, a COMException is thrown and both fields keep their previous
            // values.
            if (!linInterfaceSelection.WriteSelectedChannel(selectedChannelIdentity))
                throw new COMException(torneTec.PlatformObjects.Common.Resources.CommonResources.IDS_EXCEPT_PROP_WRITE_ERROR);

            // The fields take the new values only once the write has succeeded.
            this.userIdentifier = localUserIdentifier;
            this.channelIdentifier = localChannelIdentifier;

            // The refresh happens only for calls that came through the COM interface, where the
            // explicit member opened an AutomationFlag scope.
            if (AutomationFlag.IsAutomated)
                linInterfaceSelection.UpdateXGridProperty("InterfaceSelectionForPropertyGrid");
		}

        /// <summary>
        /// Returns the same object as Vendor, typed as the base vendor class that the shared
        /// selection code expects.
        /// </summary>
        public override InterfaceSelectionVendor ParentVendor
        {
            get { return this.Vendor; }
        }
		#endregion
	}
}
