/*
 * Entry subclass that picks an OpenSans font family from the requested font attributes, offers a
 * MaxLength bindable property defaulting to 16, and lets outside code raise FocusChanged with the
 * new focus state.
 */
using System;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls {
	public class FocusChangedEventArgs : EventArgs {
		public bool IsFocused { get; set; }
	}
	public class BorderlessEntry : Entry {
		public BorderlessEntry() {
		}

		public event FocusChangedEventHandler FocusChanged;

		/// <summary>
		/// Does nothing when there are no FocusChanged handlers.
		/// </summary>
		public void RaiseFocusChanged(bool isFocused) {
			if (FocusChanged != null)
				FocusChanged(this, new FocusChangedEventArgs { IsFocused = isFocused });
		}

		public static readonly BindableProperty MaxLengthProperty =
			BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(BorderlessPicker), 16);

		public BorderlessEntry(FontAttributes attribuutes) {
			FontAttributes = attribuutes;
			// Italic selects the italic family and Bold the semibold one; anything else, including
			// Bold combined with Italic, falls through to regular.
			if (attribuutes == FontAttributes.Italic)
				FontFamily = "OpenSans-Italic";
			else
				FontFamily = attribuutes == FontAttributes.Bold ? "OpenSans-SemiBold" : "OpenSans-Regular";
		}

		public int MaxLength {
			get { return (int)GetValue(MaxLengthProperty); }
			set { SetValue(MaxLengthProperty, value); }
		}
	}
}
