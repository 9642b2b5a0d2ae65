using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
#if __IOS__	//Mainline
using Foundation;
#endif

#if __ANDROID__ || __IOS__	//Mainline
using Xamarin.Android.Net;
#else
using System.Net.NetworkInformation;
#endif

using Sockets.Plugin.Abstractions;
using Sockets.Plugin;
using Sharelink.Data.Abstractions.Services;
using Sharelink.Plugin.Utility;
using static Sharelink.Data.Abstractions.Supported;
using Newtonsoft.Json;
#pragma warning disable 693

namespace Lanterex.Communication.Udp.Portable
{
    internal abstract class UdpClientBase : IUdpClient, IDisposable
    {
        #region Implementations


        private const long DEFAULT_UDP_BROADCAST_INTERVAL = 3000;
        private const long MIN_UDP_BROADCAST_INTERVAL = 3000;
        private const long MAX_UDP_BROADCAST_INTERVAL = 10000;


		internal long BroadcastInterval = DEFAULT_UDP_BROADCAST_INTERVAL;

        protected IList<IUnicastAddress> UnicastAddresses = new List<IUnicastAddress>();
        protected UdpClientBase()
        {
            BroadcastInterval = DEFAULT_UDP_BROADCAST_INTERVAL;
            InstructionFilter = EventInstructionFilter.None;
        }

		~UdpClientBase()
		{
			Dispose(false);
		}

		private EventHandler<IUdpMessageEventArgs> _udpMessageReceived;
        public event EventHandler BroadcastRequestSent
        {
            add { _broadcastRequestSent += value; }
            remove { _broadcastRequestSent -= value; }
        }
		

        private EventHandler _broadcastRequestSent;

        public event EventHandler<IUdpMessageEventArgs> UdpMessageReceived
		{
			add { _udpMessageReceived += value; }
			remove { _udpMessageReceived -= value; }
		}
		protected void OnUdpMessageReceived(object sender, IUdpMessageEventArgs e)
		{
			var handler = _udpMessageReceived;


			handler?.Invoke(sender, e);
		}

        protected void OnBroadcastRequestSent(object sender, EventArgs e)
        {
            var handler = _broadcastRequestSent;
            handler?.Invoke(sender, e);
        }

        /// <summary>
        /// Selected network
        /// </summary>
        /// <value>The selected interface.</value>
        protected IUnicastNetworkInformation SelectedNetwork { get; private set; }
        
        /// <summary>
        /// To identify whether filtering is needed for incoming UDP packets
        /// </summary>
        protected EventInstructionFilter InstructionFilter { get; set; }


		private List<string> _DeviceFilter;

		protected AutoResetEvent _eventProcessingWaitHandle;

		protected Queue<EventQueueData> _eventQueue;

        protected CancellationTokenSource B_cts { get; set; }
        protected CancellationTokenSource R_cts { get; set; }

        protected virtual async Task<bool> Initialize()
        {
            _eventProcessingWaitHandle = new AutoResetEvent(false);
            _eventQueue = new Queue<EventQueueData>();

            R_cts = new CancellationTokenSource();
            B_cts = new CancellationTokenSource();
            await Task.Delay(1);
            return true;
        }

        protected virtual void SendEventThreadProc(CancellationToken ct)
        {
            int count = 0;
            while (_eventProcessingWaitHandle.WaitOne())
            {
                if (ct.IsCancellationRequested)
                {
                    return;
                }
                _eventProcessingWaitHandle.Reset();
                lock (_eventQueue)
                {
                    count = _eventQueue.Count;
                }

                while (count > 0)
                {
                    EventQueueData data = new EventQueueData(EventType.None, null);
                    EventType type = EventType.None;
                    lock (_eventQueue)
                    {
                        if (_eventQueue.Count > 0)
                        {
                            data = _eventQueue.Dequeue();
                            type = data.EventType;
                            count = _eventQueue.Count;
                        }
                    }

                    if (type == EventType.DataReceived)
                    {
                        UdpDataContext udpSocketMessageReceivedEventArgs = (UdpDataContext)data.Data;
                        ProcessUdpPacket(udpSocketMessageReceivedEventArgs);
                    }
                    else if (type == EventType.DataSent)
                    {
                        OnBroadcastRequestSent(this, EventArgs.Empty);
                    }

                    if (ct.IsCancellationRequested)
                    {
                        return;
                    }
                }
            }
        }

		/// <summary>
		/// Sets the non-link local IP addresses for the client to receive Unicast messages
		/// </summary>
		/// <param name="addresses">Addresses.</param>
		public async Task SetUnicastAddresses(IList<IUnicastAddress> addresses)
        {
            IList<IUnicastAddress> results = new List<IUnicastAddress>(addresses.Count);
            foreach (var address in addresses)
            {
                try
                {
					address.HostAddress = 	await CrossUtility.Current.Network.GetHostAddressAsync(address.HostAddress);
                }
                catch (Exception)
                {
                    continue; 
                }
                finally
                {

                    results.Add(address);
                }

            }
            lock (UnicastAddresses)
            {
                UnicastAddresses = new List<IUnicastAddress>(addresses);
            }
            await Task.Delay(1);//Provide a var so that the calling code can await it
        }

		/// <summary>
		/// Returnes the list of Unicast addresses to interact with the specific UDP device
		/// </summary>
		/// <returns>The unicast addresses.</returns>
		public IList<IUnicastAddress> GetUnicastAddresses()
        {
			lock (UnicastAddresses)
			{
				return new List<IUnicastAddress>(UnicastAddresses);
			}
        }

        protected virtual void UnInitialize(string callingMethod)
        {
            try
            {
                if (R_cts != null)
                {
                    R_cts.Cancel();
                    R_cts.Dispose();
                    R_cts = null;
                }
            }
            catch { }

            try
            {
                if (B_cts != null)
                  {
                    B_cts.Cancel();
                    B_cts.Dispose();
                    B_cts = null;
                }
            }
            catch { }
          
            try
            {
                if (_eventQueue != null)
                {
                    lock (_eventQueue)
                    {
                        _eventQueue.Clear();
                    }
                }
            }
            catch { }

            try
            {
                if (_eventProcessingWaitHandle != null)
                {
                    _eventProcessingWaitHandle.Set();
                    _eventProcessingWaitHandle.Dispose();
                }
            }
            catch { }
            finally
            {
                _eventProcessingWaitHandle = null;
            }
        }

		protected virtual void Start()
		{
            try
            {
				if (IsBroadcasting)
				{
					return;
				}

				IsBroadcasting = true;
				if (R_cts != null)
				{
					Task.Factory.StartNew(() =>
					{
						SendEventThreadProc(R_cts.Token);
					});
				}
				if (B_cts != null)
				{
					Task.Factory.StartNew(() =>
					{
						BroadcastingThreadProc(B_cts.Token);
					});
				}
            }
			catch (Exception e)
			{
                CrossUtility.Current.DebugLogger.Error(e, "Start");
			}

		}

        protected abstract void ProcessUdpPacket(UdpDataContext context);


		protected virtual void Stop()
		{

			try
			{
				IsBroadcasting = false;
			}
			catch (Exception e)
			{
                CrossUtility.Current.DebugLogger.Error(e, "Stop");
			}
		}

        protected async Task<IEnumerable<ICommsInterface>> GetAllConnectedInterfacesAsync()
        {
            IEnumerable<ICommsInterface> validInterfaces = null;
            var native = CrossCommsInterface.Current;
            try
            {
                var nativeInterfaces = await native.GetAllInterfacesAsync();
                validInterfaces = nativeInterfaces.Where(ci => ci.IsUsable && !ci.IsLoopback && ci.BroadcastAddress != null
                                                        && !string.IsNullOrEmpty(ci.BroadcastAddress)).AsEnumerable();
            }
            catch (Exception e)
            {
                CrossUtility.Current.DebugLogger.Error(e, "GetAllConnectedInterfacesAsync");
            }
            return validInterfaces;
        }

        protected async Task<ICommsInterface> GetBroadcastAddress()
        {
            var available = (await CrossCommsInterface.Current.GetAllInterfacesAsync())
                  .Where(a => ((!string.IsNullOrEmpty(a.BroadcastAddress))
                                && (!string.IsNullOrEmpty(a.IpAddress))
                                && a.BroadcastAddress.EndsWith("255")))
                  .Select(a => new { a }).FirstOrDefault(ci => ci.a.IsUsable);

            return (available != null) ? available.a : null;

        }

        protected void ProcessFilters(UdpResponse response)
        {
            try
            {
				IUdpMessageEventArgs args = new UdpMessageEventArgs(response);

				if (InstructionFilter == EventInstructionFilter.PartNumber)
				{
					if (HasPartNumberMatch(response.PartNumber))
					{
						OnUdpMessageReceived(this, args);
					}
				}
				else
				{
					OnUdpMessageReceived(this, args);
				}

            }
            catch (Exception e)
            {
                CrossUtility.Current.DebugLogger.Error(e, "ProcessFilters");
            }
        }
		bool HasPartNumberMatch(string partNumber)
		{
            return Sharelink.Data.Abstractions.Supported.PartNumbers.IsValid(partNumber);
		}

		
		bool HasMatch(string name)
		{
			if (_DeviceFilter == null)
			{
				return false;
			}
			if (_DeviceFilter.Count == 0)
			{
				return false;
			}
			if (string.IsNullOrEmpty(name))
			{
				return false;
			}
			return _DeviceFilter.Any(f => string.Compare(f, name, StringComparison.OrdinalIgnoreCase) == 0);

		}

		public void SetBroadcastInterval(long value)
		{
			Interlocked.Exchange(ref BroadcastInterval, value);
		}

		IEnumerable<string> _PartNumberFilte;

		public IEnumerable<string> PartNumberFilter
		{
			get
			{
				if (_PartNumberFilte == null)
				{
					_PartNumberFilte = new List<string>(0).AsEnumerable();
				}
				return _PartNumberFilte;
			}
			set
			{
				_PartNumberFilte = value;
				if (value == null)
				{
					InstructionFilter = EventInstructionFilter.None;
					_DeviceFilter = new List<string>();
					return;
				}
				if(value.Count() == 0)
				{
					InstructionFilter = EventInstructionFilter.None;
					_DeviceFilter = new List<string>();
					return;
				}
				_DeviceFilter = new List<string>(value);
				InstructionFilter = EventInstructionFilter.PartNumber;
			}
		}
        protected abstract void BroadcastingThreadProc(CancellationToken ct);

        public abstract void Pause();

        public abstract void Resume();

        public abstract int BroadcastPort { get; }

        public abstract int ReceivePort { get; }


        public bool IsBroadcasting { get; protected set; }

        public async Task<bool> Connect()
        {
            if (this.IsBroadcasting)
            {
                return true;
            }
          return  await this.Initialize();
        }

        public void Disconnect()
        {
            this.Dispose(true);
        }

		private void Dispose(bool disposing)
		{
			if (!disposing)
			{
				return;
			}
			UnInitialize("Dispose()");
		}

		public virtual void Dispose()
		{
			Dispose(true);
		}

		public virtual void UpdateFilter(IEnumerable<string> partNumbers)
		{
			if ( partNumbers == null)
			{
				InstructionFilter = EventInstructionFilter.None;
				_DeviceFilter = new List<string>();
				return;
			}
			if (partNumbers.Count() == 0)
			{
				InstructionFilter = EventInstructionFilter.None;
				_DeviceFilter = new List<string>();
				return;
			}
			_DeviceFilter = new List<string>(partNumbers);
			InstructionFilter = EventInstructionFilter.PartNumber;
		}
        #endregion
    }
}
