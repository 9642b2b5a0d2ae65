/*
 * Holds a three-colour gradient (start, end and border) as bindable properties, so bindings and
 * styles can set or watch each colour. Outside code gets instances only through the two static
 * Create factories. These forward to protected constructors: one takes Color values directly, and
 * the other parses hex strings with Color.FromHex. Until a colour is assigned, it keeps its
 * registered default.
 */
using System;
using Xamarin.Forms;

namespace Lanterex.Forms.Controls
{
	public class Gradient : BindableObject
	{
		public static readonly BindableProperty StartColorProperty =
			BindableProperty.Create(propertyName: nameof(StartColor),
									returnType: typeof(Color),
									declaringType: typeof(Gradient),
									defaultValue: Color.FromHex("#3381D6"),
									defaultBindingMode: BindingMode.TwoWay,
									propertyChanged: (bindable, oldValue, newValue) =>
			                        {
										var gradient = bindable as Gradient;
										if (newValue is null)
										    return;
									});

		public static readonly BindableProperty EndColorProperty =
			BindableProperty.Create(propertyName: nameof(EndColor),
									returnType: typeof(Color),
									declaringType: typeof(Gradient),
									defaultValue: Color.FromHex("#0062CC"),
									defaultBindingMode: BindingMode.TwoWay,
									propertyChanged: (bindable, oldValue, newValue) =>
			                        {
										var gradient = bindable as Gradient;
										if (newValue is null)
										    return;
									});

		public static readonly BindableProperty BorderColorProperty =
			BindableProperty.Create(propertyName: nameof(BorderColor),
									returnType: typeof(Color),
									declaringType: typeof(Gradient),
									defaultValue: Color.FromHex("#0058B8"),
									defaultBindingMode: BindingMode.TwoWay,
									propertyChanged: (bindable, oldValue, newValue) =>
			                        {
										var gradient = bindable as Gradient;
										if (newValue is null)
										    return;
									});

		/// <summary>
		/// Kept private so that outside code cannot make a Gradient from defaults alone. Derived
		/// types must chain to one of the protected constructors.
		/// </summary>
		private Gradient()
		{
		}

		public static Gradient Create(Color start, Color end, Color border)
		{
			return new Gradient(start, end, border);
		}

		public static Gradient Create(string start, string end, string border)
		{
			return new Gradient(start, end, border);
		}

		/// <summary>
		/// Each colour is assigned through its property setter, so it goes through SetValue and
		/// fires the registered change callback and any binding updates.
		/// </summary>
		protected Gradient(Color start, Color end, Color border)
		{
			StartColor = start;
			EndColor = end;
			BorderColor = border;
		}

		protected Gradient(string start, string end, string border)
		{
			// All three strings must be non-empty. If any is null or empty, construction stops
			// with an exception before any colour is assigned.
			if (string.IsNullOrEmpty(start) || string.IsNullOrEmpty(end) || string.IsNullOrEmpty(border))
			{
				throw new ArgumentNullException("'start', 'end', and 'border' colors must be set together.");
			}
			StartColor = Color.FromHex(start);
			EndColor = Color.FromHex(end);
			BorderColor = Color.FromHex(border);
		}

		/// <summary>
		/// Reads and writes go through the BindableObject value store rather than a backing field.
		/// A value applied by a binding or style is therefore what this getter returns.
		/// </summary>
		public Color StartColor
		{
			get { return (Color)GetValue(StartColorProperty); }
			set { SetValue(StartColorProperty, value); }
		}

		public Color EndColor
		{
			get { return (Color)GetValue(EndColorProperty); }
			set { SetValue(EndColorProperty, value); }
		}

		public Color BorderColor
		{
			get { return (Color)GetValue(BorderColorProperty); }
			set { SetValue(BorderColorProperty, value); }
		}
	}
}
