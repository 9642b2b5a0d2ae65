/*
 * Section heading built around a single label from SharelinkApp.Labels and styled with the
 * SectionLabelTextStyle resource. Whenever Text changes, it is copied into that label, in upper
 * case on iOS.
 */
using System;
using Lanterex.Forms;
using Lanterex.Platform;
using Sharelink.Infrastructure;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    public class LabelSection : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(LabelSection), string.Empty);

        Label Section;

        public string Text
        {
            get => (string) GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public LabelSection()
        {
            // The padding is 16 on the left, top and right and 1 at the bottom on every platform.
            Padding = CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS ? new Thickness(16, 16, 16, 1) : new Thickness(16, 16, 16, 1);

            Section = SharelinkApp.Labels.GetLabel(string.Empty);

            Section.Style = (Style)Application.Current.Resources["SectionLabelTextStyle"];

            // Text still holds its empty default here, so this copy is not upper-cased. Later
            // assignments go through OnPropertyChanged.
            Section.Text = Text;

            Content = Section;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == TextProperty.PropertyName)
            {
                // A null Text stays null through the ?. call rather than throwing.
                Section.Text = CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS ? Text?.ToUpperInvariant() : Text;
            }
        }
    }
}
