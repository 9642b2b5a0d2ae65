using System;
using Sharelink.Plugin.Abstractions;

namespace Sharelink.Plugin
{
	/// <summary>
	/// Android implementation of IDisplay, from the application's display metrics.
	/// </summary>
	public class DisplayImplementation : IDisplay
	{
		/// <summary>
		/// The shorter side in pixels divided by the density, e.g. 1080 x 1920 at density 3 gives
		/// 360.
		/// </summary>
		public int SmallerScreenDimensionInDip
		{
			get
			{
				var metrics = Android.App.Application.Context.Resources.DisplayMetrics;
				return (int)(Math.Min(metrics.WidthPixels, metrics.HeightPixels) / metrics.Density);
			}
		}
	}
}
