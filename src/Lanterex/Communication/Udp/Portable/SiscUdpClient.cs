using Sharelink.Data.Abstractions.Enums;
using Sharelink.Plugin.Utility;
using static Sharelink.Data.Abstractions.Supported;
using Sockets.Plugin;
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
#if __ANDROID__  //Mainline
using Xamarin.Android.Net;
#else
using System.Net.NetworkInformation;
#endif
using Sockets.Plugin.Abstractions;
using System.Threading.Tasks;
using System.IO;
using Lanterex.Communication.Udp.Portable.Sisc;

#pragma warning disable 693

#pragma warning disable 693

namespace Lanterex.Communication.Udp.Portable
{
	#region Supported Class

	/// <summary>
	/// Overriden EventArgs class to process incoming UDP packets
	/// </summary>
	internal class UdpMessageEventArgs : EventArgs, IUdpMessageEventArgs
	{
		public UdpMessageEventArgs(UdpResponse response)
		{
			Response = response;
		}

		/// <summary>
		/// Gets the response from the UDP-enabled device
		/// </summary>
		/// <value>The response.</value>
		public Portable.UdpResponse Response { get; private set; }

		/// <summary>
		/// Prints all values of the message
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Response.IPAddress);
			sb.Append(", ");

			sb.Append(Response.MacAddress);
			sb.Append(", ");

			sb.Append(Response.PartNumber);
			sb.Append(", ");

			sb.Append(Response.Firmware);
			sb.Append(", ");

			sb.Append(Response.HostName);
			sb.Append(", ");

			sb.Append(Response.HasAdminPassword);

			return sb.ToString();
		}

	}

	/// <summary>
	/// Struct to hold the different message types of incoming and outgoing UDP packets
	/// </summary>
	internal struct EventQueueData
	{
		public EventQueueData(EventType t, object e)
		{
			_EventType = t;
			_data = e;
		}

		private EventType _EventType;

		/// <summary>
		/// Gets or sets type of the message to be sent/received.
		/// </summary>
		/// <value>The type of the event.</value>
		public EventType EventType
		{
			get { return _EventType; }
			set { _EventType = value; }
		}

		private object _data;

        /// <summary>
        /// Gets or sets contents of the message to be sent/received.
        /// </summary>
        /// <value>The data.</value>
		public object Data
		{
			get { return _data; }
			set { _data = value; }
		}
	}
	#endregion

	internal class SiscUdpClient : UdpClientBase
	{
		private const int DEFAULT_UDP_BROADCAST_PORT = 1231;
		private const int DEFAULT_UDP_RECEIVE_PORT = 1230;

		protected bool IsPaused { get; set; }

		public SiscUdpClient()
		{

		}

		private Sockets.Plugin.Abstractions.IUdpSocketReceiver UdpSocketReceiver { get; set; }

		/// <summary>
		/// Timer Thread to place a time-elapsed event request the queue,
		/// </summary>
		/// <param name="ct">Token to stop the broadcasting</param>
		protected override async void BroadcastingThreadProc(CancellationToken ct)
		{
			BroadcastMessage m = new BroadcastMessage();
			byte[] msg = m.GetBroadCast();

			while (IsBroadcasting)
            {
                if (ct.IsCancellationRequested)
                {
                    return;
                }
                if (IsPaused)
                {
					Thread.Sleep(new TimeSpan(Interlocked.Read(ref BroadcastInterval) * TimeSpan.TicksPerMillisecond));
                }
                else
                {
					try
					{
						var addresses = GetUnicastAddresses();
						foreach (var address in addresses)
						{
							if (address.CanBroadcast)
							{
                                await Task.Factory.StartNew(() =>
                                {
                                    UdpSocketReceiver.SendToAsync(msg, address.HostAddress, DEFAULT_UDP_BROADCAST_PORT);
                                });
							}
						}
                        var all = await GetAllConnectedInterfacesAsync();
                        foreach (var nic in all)
                        {
                            await Task.Factory.StartNew(() =>
                            {
                                UdpSocketReceiver?.SendToAsync(msg, nic.BroadcastAddress, DEFAULT_UDP_BROADCAST_PORT);
                            });
                        }

					}
					catch (Exception e)
					{
						CrossUtility.Current.DebugLogger.Error(e, "BroadcastingThreadProc");
						UnInitialize("BroadcastingThreadProc");

						break;
					}

					long i_ticks = Interlocked.Read(ref BroadcastInterval);
					Task.Delay(new TimeSpan(i_ticks * TimeSpan.TicksPerMillisecond))?.Wait();
					if (_eventQueue != null && _eventProcessingWaitHandle != null)
					{
						lock (_eventQueue)
						{
							_eventQueue.Enqueue(new EventQueueData(EventType.DataSent, null));
						}
						if (_eventProcessingWaitHandle != null)
						{
							_eventProcessingWaitHandle.Set();
						}
					}
                }

            }
		}

		private string PrintResponse(byte[] values)
		{
			StringBuilder sb = new StringBuilder();
			using (MemoryStream ms = new MemoryStream(values))
			{
				// the amount of bytes to read at a time
				byte[] chunk = new byte[16];
				// length of data returned by the read method
				int length = 0;

				while ((length = ms.Read(chunk, 0, chunk.Length)) > 0)
				{
					for (int i = 0; i <= length - 1; i++)
					{
						string test = String.Format("{0:X}", chunk[i]);

						if (test.Length == 1)
						{
							test = test.Insert(0, "0");
						}
						sb.Append(test);
						sb.Append(" ");

						if (i == 7)
						{
							sb.Append("   ");
						}
						else if (i == chunk.Length - 1)
						{
							sb.Append("\r\n");
						}

					}
				}
			}
			return sb.ToString();
		}

		protected override void ProcessUdpPacket(UdpDataContext context)
		{
			if (!IsBroadcasting)
			{
				return;
			}
			string ip = string.Empty;
			string m = string.Empty;
			byte[] responseData = context.Response.ByteData;

			try
			{
				string[] vals = Encoding.UTF8.GetString(responseData, 0, responseData.Count()).Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
				if (vals.Length <= 3)
				{
					return;
				}

				int[] index = responseData.Locate(new byte[1]);
				if (index.Length <= 2)
				{
					return;
				}

				byte[] arr = new byte[6];

				int index2 = index[2] + 1;
				int len = index2 + arr.Length;

				System.Array.Copy(responseData, index2, arr, 0, arr.Length);

				m = BitConverter.ToString(arr);

				ip = context.Response.RemoteAddress;

				int len2 = responseData.Length - len;
				byte[] r = new byte[len2];
				System.Array.Copy(responseData, len, r, 0, len2);

				string[] controlVals = Encoding.UTF8.GetString(r, 0, r.Length).Split(new string[] { "\r\n", "\r" }, StringSplitOptions.None);

				int passwordMode = 1;
				int confirmMode = 0;
				int connCount = 0;
				UdpResponse response = new UdpResponse(null);
				response.IPAddress = ip;
				response.MacAddress = m;
				response.PartNumber = vals[UdpResponse.Index.PartNumber];
				response.Firmware = vals[UdpResponse.Index.Firmware];
				response.HostName = vals[UdpResponse.Index.HostName];
				for (int i = 0; i < controlVals.Length; i++)
				{
					switch (i)
					{
						case UdpResponse.Index.PasswordMask:
							if (int.TryParse(controlVals[UdpResponse.Index.PasswordMask], out passwordMode))
							{
								response.PasswordMaskMode = passwordMode == 1 ? true : false;
							}
							break;
						case UdpResponse.Index.ConfirmMode:
							//Confirm Mode
							if (int.TryParse(controlVals[UdpResponse.Index.ConfirmMode], out confirmMode))
							{
								response.ConfirmMode = confirmMode.ToString();
							}
							break;
						case UdpResponse.Index.AccessMode:
							var lockModeString = controlVals[UdpResponse.Index.AccessMode];
							if (lockModeString.ToLower().Contains("e"))
							{
								continue;
							}
							response.AccessMode = lockModeString;
							break;
						case UdpResponse.Index.PresentationMode:
							int pm = -1;
							int.TryParse(controlVals[UdpResponse.Index.PresentationMode], out pm);
							switch (pm)
							{
								case (int)PresentationMode.ALL:
									response.PresentationMode = PresentationMode.ALL.ToString();
									break;
								case (int)PresentationMode.SPECIFIC:
									response.PresentationMode = PresentationMode.SPECIFIC.ToString();
									break;
								case (int)PresentationMode.NONE:
									response.PresentationMode = PresentationMode.NONE.ToString();
									break;
								default:
									response.PresentationMode = PresentationMode.ALL.ToString();
									break;
							}
							break;
						case UdpResponse.Index.Password:
							response.HasAdminPassword = controlVals[UdpResponse.Index.Password].IndexOf("****") >= 0 ? "Y" : "N";
							break;
						case UdpResponse.Index.ConnectionCount:
							//Connection count
							if (int.TryParse(controlVals[UdpResponse.Index.ConnectionCount], out connCount))
							{
								response.ConnectionCount = connCount.ToString();
							}
							break;
						case UdpResponse.Index.IP_B:
							if ((!string.IsNullOrEmpty(controlVals[UdpResponse.Index.IP_A])) && (!string.IsNullOrEmpty(controlVals[UdpResponse.Index.IP_B])))
							{
								string ipa = controlVals[UdpResponse.Index.IP_A].Split('/').FirstOrDefault();
								string ipb = controlVals[UdpResponse.Index.IP_B].Split('/').FirstOrDefault();

								if (string.Compare(response.PartNumber, Sharelink.Data.Abstractions.Supported.PartNumbers.ShareLinkPro_1000) == 0)
								{
									response.IPAddressA = ipa;
									response.MacAddressA = controlVals[UdpResponse.Index.MAC_A];
									response.IPAddressB = ipb;
									response.MacAddressB = controlVals[UdpResponse.Index.MAC_B];
								}
								else if (string.Compare(response.PartNumber, Sharelink.Data.Abstractions.Supported.PartNumbers.ShareLinkPro_500) == 0)
								{
									response.IPAddressA = ipa;
									response.MacAddressA = controlVals[UdpResponse.Index.MAC_A];
									response.IPAddressB = string.Empty;
									response.MacAddressB = string.Empty;
								}

								//check if not link local because control system can't navigate to link local throws hostnotfound exception
								if (!ipb.ToLower().Contains("e"))
								{
									//these check are for devices which are dual and has more than one IPs not to use those.
									if ((ipa == ip) && (!ipa.Equals("0.0.0.0")))
									{
										ip = ipa;
										response.IPAddress = ip;
										m = controlVals[UdpResponse.Index.MAC_A];
										response.MacAddress = m;
									}
									else if ((ipb == ip) && (!ipb.Equals("0.0.0.0")))
									{
										ip = ipb;
										response.IPAddress = ip;
										m = controlVals[UdpResponse.Index.MAC_B];
										response.MacAddress = m;
									}
								}
							}

							break;
					}

				}

				//Check whether the responding IP address is one of the configured unicast addresses
                response.IsUnicast = UnicastAddresses.Any(a => string.Compare(a.HostAddress, ip, true) == 0);
				ProcessFilters(response);
			}
#pragma warning disable 168
			catch (Exception e)
#pragma warning restore 168
			{
				CrossUtility.Current.DebugLogger.Trace(LogLevel.Error, string.Format("GARBAGE WAS RECEIVED FROM DEVICE '{0}'\r\n\r\n{1}", ip ,e.Message));
				
			}
		}

		protected override void UnInitialize(string callingMethod)
		{
			Stop();

			base.UnInitialize(callingMethod);
			if (UdpSocketReceiver != null)
			{
				UdpSocketReceiver.Dispose();
				UdpSocketReceiver = null;
			}
		}

		public override void Dispose()
        {
            base.Dispose();
            UnInitialize("Dispose()");
        }


        public override void Pause ()
        {
			IsPaused = true;
        }

		public override void Resume ()
		{
			IsPaused = false;
		}

		public override int BroadcastPort
		{
			get { return DEFAULT_UDP_BROADCAST_PORT; }
		}

		public override int ReceivePort
		{
			get { return DEFAULT_UDP_RECEIVE_PORT; }
		}

		protected override async Task<bool> Initialize()
		{
            if (!await base.Initialize())
            {
                return false;
            }
			try
			{
				if (UdpSocketReceiver != null)
				{
					UdpSocketReceiver.Dispose();
					UdpSocketReceiver = null;
				}
				UdpSocketReceiver = CrossUdpSocketReceiver.CreateInstance();
				UdpSocketReceiver.MessageReceived += OnMessageReceived;
				await UdpSocketReceiver.StartListeningAsync(DEFAULT_UDP_RECEIVE_PORT);

			}
			catch (Exception e)
			{
				CrossUtility.Current.DebugLogger.Error(e, "Initialize");
				return false;
			}
			Start();
			return true;
		}


		/// <summary>
		/// Processes incoming UDP packet
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">UdpReceiveResult type object containing the received data as well as the remote host address that has sent them</param>
		private void OnMessageReceived(object sender, Sockets.Plugin.Abstractions.UdpSocketMessageReceivedEventArgs e)
		{
			if (!IsBroadcasting)
			{
				return;
			}
            if ((_eventQueue != null))
            {
                lock (_eventQueue)
                {
                    _eventQueue.Enqueue(new EventQueueData(EventType.DataReceived, new UdpDataContext(e)));
                }
            }
            //Introduced for resolving the response from the device with the short connection string sent
            //in beginning of the session.
            if (_eventProcessingWaitHandle == null)
            {
                _eventProcessingWaitHandle = new AutoResetEvent(false);
            }

            if (_eventProcessingWaitHandle != null)
            {
                _eventProcessingWaitHandle.Set();
            }
		}
	}
}
