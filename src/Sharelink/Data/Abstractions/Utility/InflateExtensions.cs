using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Sharelink.Data.Abstractions.Utility
{
	/// <summary>
	/// Fills an object from name/value text, as a discovery reply arrives (CreateDiscoveredDevice).
	/// </summary>
	public static class InflateExtensions
	{
		/// <summary>
		/// Sets each writable property named by a key to that key's value, converted from invariant
		/// text to the property's type. Keys that name no writable property are skipped, and so are
		/// empty values for properties that are not strings.
		/// </summary>
		public static void Inflate(this object target, IDictionary<string, string> values, Func<PropertyInfo[]> properties)
		{
			foreach (PropertyInfo property in properties())
			{
				string text;
				if (!property.CanWrite || property.GetIndexParameters().Length > 0 || !values.TryGetValue(property.Name, out text))
				{
					continue;
				}

				if (property.PropertyType == typeof(string))
				{
					property.SetValue(target, text);
				}
				else if (!string.IsNullOrEmpty(text))
				{
					property.SetValue(target, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(text));
				}
			}
		}
	}
}
