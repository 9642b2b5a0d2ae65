using System;
using Sharelink.Plugin.Abstractions;

namespace Sharelink.Plugin
{
	/// <summary>
	/// Cross platform local notifications
	/// </summary>
	public static class CrossNotify
	{
		/// <summary>
		/// Created on first use, since the notifier needs the current activity to set up its
		/// channel.
		/// </summary>
		static Lazy<ILocalNotifications> implementation = new Lazy<ILocalNotifications>(() => new LocalNotifierImplementation(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

		/// <summary>
		/// Current plugin implementation to use
		/// </summary>
		public static ILocalNotifications Current
		{
			get { return implementation.Value; }
		}
	}
}
