using System;

namespace Sharelink.Data.Abstractions.Extensions
{
	/// <summary>
	/// Bit-flag helpers for [Flags] enums such as DiscoveryRelationshipFlags and AccessMode. Each
	/// returns a new value; the enum it is called on is not changed.
	/// </summary>
	public static class EnumExtensions
	{
		/// <summary>
		/// True when every bit of flag is set in value.
		/// </summary>
		public static bool Has<T>(this T value, T flag) where T : struct, Enum
		{
			long bits = Convert.ToInt64(flag);
			return (Convert.ToInt64(value) & bits) == bits;
		}

		/// <summary>
		/// The value with the bits of flag set.
		/// </summary>
		public static T Add<T>(this T value, T flag) where T : struct, Enum
		{
			return (T)Enum.ToObject(typeof(T), Convert.ToInt64(value) | Convert.ToInt64(flag));
		}

		/// <summary>
		/// The value with the bits of flag cleared.
		/// </summary>
		public static T Remove<T>(this T value, T flag) where T : struct, Enum
		{
			return (T)Enum.ToObject(typeof(T), Convert.ToInt64(value) & ~Convert.ToInt64(flag));
		}
	}
}
