using System;
using System.Runtime.InteropServices;

using torneTec.Common.Automation;
using torneTec.PlatformManagement.Automation;



namespace torneTec.PlatformObjects.LIN
{
	/// <summary>
	/// Describes the LIN channel, to which the device is connected to, independently of the concrete interface hardware in a platform.
	/// </summary>
	[ComVisible(true)]
	[ComDefaultInterface(typeof(IPmLINSelectedChannel))]
	[Guid("C590E06D-7F08-4CD7-9326-100ADE07F86D")]
	public class PmLINSelectedChannel : IPmLINSelectedChannel
	{
        #region IPmLINSelectedChannel Members
        IPmLINChannel IPmLINSelectedChannel.Channel
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Same re-entry pattern as in PmLINOfflineConfiguration, and the string must
                    // match the explicit getter's full name.
                    STAInvoker.STACallWrapper<IPmLINChannel> delegateCall = (STAInvoker.STACallWrapper<IPmLINChannel>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IPmLINChannel>), this, "torneTec.PlatformManagement.Automation.IPmLINSelectedChannel.get_Channel");
                    return m_STAInvoker.Call<IPmLINChannel>(delegateCall);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return Channel;
                    }
                }
            }
        }

        IPmLINOfflineConfiguration IPmLINSelectedChannel.OfflineConfiguration
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Same re-entry pattern, and the string must match the explicit getter's full
                    // name.
                    STAInvoker.STACallWrapper<IPmLINOfflineConfiguration> delegateCall = (STAInvoker.STACallWrapper<IPmLINOfflineConfiguration>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IPmLINOfflineConfiguration>), this, "torneTec.PlatformManagement.Automation.IPmLINSelectedChannel.get_OfflineConfiguration");
                    return m_STAInvoker.Call<IPmLINOfflineConfiguration>(delegateCall);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return OfflineConfiguration;
                    }
                }
            }
        }

        private STAInvoker m_STAInvoker = new STAInvoker();
        #endregion

	    #region Members

		readonly PmLINInterfaceSelection	linInterfaceSelection;
		PmLINChannel						channel;
		PmLINOfflineConfiguration			offlineConfiguration;
		#endregion

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <remarks>
		/// Note, the constructor is not intended to be used by clients.
		/// </remarks>
		/// <param name="linInterfaceSelection"></param>
		public PmLINSelectedChannel(PmLINInterfaceSelection linInterfaceSelection)
		{
			this.linInterfaceSelection	= linInterfaceSelection;
			this.channel				= null;
			this.offlineConfiguration	= null;
		}

		/// <summary>
		/// Rebuilds both cached results from the stored selection on every call, so at most one of
		/// them is non-null afterwards. A failed read throws a COMException before the cache is
		/// cleared.
		/// </summary>
		private void Update()
        {
			DeviceExtensionBase platform = linInterfaceSelection.GetPlatform();
			if (platform == null)
                throw new NullReferenceException();

            LINSelectedChannelIdentity selectedChannelIdentity;
			if (!linInterfaceSelection.ReadSelectedChannel(out selectedChannelIdentity))
                throw new COMException(torneTec.PlatformObjects.Common.Resources.CommonResources.IDS_EXCEPT_PROP_READ_ERROR);

            // Cleared first so a stale result never survives. When the device is connected and
            // assignment is automatic, both stay null.
            channel = null;
            offlineConfiguration = null;

			if (
			    (ConnectionState.eCONNECTION_CONNECTED != platform.ConnectionState)
				|| !selectedChannelIdentity.AutomaticAssignment
				)
			{
				// An offline selection gives the offline configuration, connected or not.
				if (selectedChannelIdentity.OfflineConfiguration)
				{
					// Try to get offline configuration from interface selection
					PmLINInterfaceVendor vendor = linInterfaceSelection.GetVendor(selectedChannelIdentity.Channel.VendorName);
					if (vendor != null)
						offlineConfiguration = vendor.GetOfflineConfiguration();

                    // Fail over to select configuration from selected channel pseudo
					if (offlineConfiguration == null)
					{
						// Restore offline configuration
						vendor = new PmLINInterfaceVendor(linInterfaceSelection, selectedChannelIdentity.Channel.VendorName);
						offlineConfiguration = vendor.GetOfflineConfiguration();
						offlineConfiguration.SetUserIdentifier(selectedChannelIdentity.Channel.InterfaceSerialNumber);
						offlineConfiguration.SetChannelIdentifier(selectedChannelIdentity.Channel.ChannelIdentifier);
					}
				}
				else
				{
					PmLINInterfaceVendor   vendor    = linInterfaceSelection.GetVendor(selectedChannelIdentity.Channel.VendorName);
					PmLINInterface       linInterface;
					PmLINChannel       linChannel;

					if (vendor != null)
					{
						linInterface = vendor.GetInterface(selectedChannelIdentity.Channel.InterfaceSerialNumber);
						if (linInterface != null)
						{
							linChannel = linInterface.GetChannel(selectedChannelIdentity.Channel.ChannelIdentifier);
							if (linChannel != null)
								channel = linChannel;
						}
					}


					// If vendor, interface or channel lookup fails, a channel is recreated from
					// the stored identity with zero capabilities, so Channel is not null on this
					// path.
					if (channel == null)
					{
	                    // Fail over to select channel from selected channel pseudo
						// Restore channel
						vendor				   = new PmLINInterfaceVendor(linInterfaceSelection, selectedChannelIdentity.Channel.VendorName);
						linInterface		   = vendor.AddInterface(selectedChannelIdentity.Channel.InterfaceName, selectedChannelIdentity.Channel.InterfaceSerialNumber);
						linChannel		       = linInterface.AddChannel(selectedChannelIdentity.Channel.ChannelIdentifier, 0u);
	                    this.channel = linChannel;
					}
				}
			}
		}

		/// <summary>
		/// Returns the LIN channel, to which the device is connected, independently of the concrete interface hardware in a platform.
		/// </summary>
		public PmLINChannel Channel
		{
            get 
            {
                // Update runs on each read, so every access re-reads the stored selection and may
                // throw.
                this.Update();
                return channel; 
            }
		}

		/// <summary>
		/// Returns the offline configuration for the LIN channel, to which the device is connected, independently of the concrete interface hardware in a platform.
		/// </summary>
		public PmLINOfflineConfiguration OfflineConfiguration
		{
            get 
            {
                // Update runs on each read. The result is null unless the stored selection is an
                // offline one.
                this.Update();
                return offlineConfiguration; 
            }
		}
	}
}
