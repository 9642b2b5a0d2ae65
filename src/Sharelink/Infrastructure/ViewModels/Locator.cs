/*
 * A lazily created, process-wide Locator registers the app's services and view models in a shared
 * dependency container and hands them back through properties. Init registers the element
 * services, the discovery service and its view model, the connect-device service and a login view
 * model factory, and the resolving properties depend on that registration having run. The session
 * data parent is not registered: it is created on demand, kept on the instance, and released by
 * DisposeDataParent. The connect-device service is made per instance and serves both as the
 * registered instance and as a fallback when resolution yields null.
 */
using Lanterex.IOC;
using Sharelink.Data.Abstractions.Services;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.Model;
using Sharelink.Infrastructure.Services;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Plugin.Abstractions;
using Sharelink.Plugin.Utility;
using System;
namespace Sharelink.Infrastructure.ViewModels
{
    public class Locator
    {
        /// <summary>
        /// One lock object guards singleton creation, the one-time initialization flag and the lazy
        /// creation of the data parent.
        /// </summary>
        static object s_lock = new object();
        private static Locator current = null;
        /// <summary>
        /// Resolved once when the type is first used; ConnectDeviceService checks it for null
        /// before touching Resolver.
        /// </summary>
        static IDependencyContainer Container = Resolver.Resolve<IDependencyContainer>();
        /// <summary>
        /// Created eagerly so the same instance can be registered in initialize and returned as the
        /// fallback in ConnectDeviceService.
        /// </summary>
        IConnectDeviceService connectDeviceService = new ConnectDeviceService();
        /// <summary>
        /// Static, so registration runs at most once per process even if more than one Locator
        /// exists.
        /// </summary>
        private static bool isInitialized { get; set; }

        protected Locator()
        {
        }

        public static Locator Current
        {
            get
            {
                // The outer check skips the lock once the instance exists; the inner check stops
                // two threads that both saw null from each creating one.
                if (current == null)
                {
                    lock (s_lock)
                    {
                        if (current == null)
                        {
                            current = new Locator();
                        }
                    }
                }
                return current;
            }
        }

        public bool IsXamarinFormsAppLoading { get; set; }

        public bool IsMock => IsMockStatic;
        /// <summary>
        /// The backing flag is static, so SetMock on any instance changes IsMock for all of them.
        /// </summary>
        private static bool IsMockStatic { get; set; }

        public void SetMock(bool value)
        {
            IsMockStatic = value;
        }

        public void Init()
        {
            initialize();
        }

        private void initialize()
        {
            // The flag is set under the lock but registration runs outside it, so a second caller
            // returns at once, even while the first is still registering.
            lock (s_lock)
            {
                if (isInitialized)
                    return;

                isInitialized = true;
            }

            IElsService elsService = new ElsService();
            // Each registration lambda captures an instance created here, so resolving the type
            // yields that same object.
            Container.Register(t => elsService);

            IElsConnectService elsConnectService = new ElsConnectService();
            Container.Register(t => elsConnectService);

            IDiscoveryService discovery = new DiscoveryService();
            // The filter is set before the view model is built, so discovery starts out accepting
            // all supported part numbers.
            discovery.UpdateFilter(Data.Abstractions.Supported.PartNumbers.All);
            IDiscoveryViewModel discoveryViewModel = CrossUtility.Current.CreateDiscoveryViewModel(discovery);
            Container.Register(t => discovery);
            Container.Register(t => this.connectDeviceService);
            Container.Register(t => discoveryViewModel);
            // Unlike the registrations above, this factory builds a new LoginViewModel each time
            // it is invoked.
            Container.Register<ILoginViewModel>(t => new LoginViewModel());
        }

        IDataParent _dataParent;

        /// <summary>
        /// Clears the field after disposing, so the next SessionParent read creates a fresh parent;
        /// a second call does nothing.
        /// </summary>
        public void DisposeDataParent()
        {
            if (this._dataParent != null)
            {
                this._dataParent.Dispose();
                this._dataParent = null;
            }
        }

        public IElsService ElsService
        {
            get
            {
                return Resolver.Resolve<IElsService>();
            }
        }


        public IElsConnectService ElsConnectService
        {
            get
            {
                return Resolver.Resolve<IElsConnectService>();
            }
        }

        public IDiscoveryViewModel Discovery
        {
            get
            {
                return Resolver.Resolve<IDiscoveryViewModel>();
            }
        }

        public IConnectDeviceService ConnectDeviceService
        {
            get
            {
                // With no container, the local instance is returned without calling Resolver at
                // all.
                if (Container == null && this.connectDeviceService != null)
                {
                    return this.connectDeviceService;
                }
                var service = Resolver.Resolve<IConnectDeviceService>();
                // Falls back to the local instance when nothing is resolved.
                if (service == null)
                {
                    service = this.connectDeviceService;
                }
                return service;
            }
        }

        public IDiscoveryService DiscoveryService
        {
            get
            {
                return Resolver.Resolve<IDiscoveryService>();
            }
        }

        public IDataParent SessionParent
        {
            get
            {
                // The lock makes concurrent first reads share one DataParent instead of each
                // creating its own.
                lock (s_lock)
                {
                    if (this._dataParent == null)
                    {
                        this._dataParent = new DataParent();
                    }
                }
                return this._dataParent;
            }
        }
        public ILoginViewModel Login
        {
            get
            {
                return Resolver.Resolve<ILoginViewModel>();
            }
        }

        /// <summary>
        /// Returns a new view model on every call; it is not taken from the container.
        /// </summary>
        public IConnectableDeviceViewModel GetManualDeviceViewModel()
        {
            return new AddManualDeviceViewModel(true);
        }
    }
}
