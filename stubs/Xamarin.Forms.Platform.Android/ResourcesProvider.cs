// Stand-in for Xamarin.Forms.Platform.Android: the ISystemResourcesProvider that Forms.Init
// registers; it gives the Device.Styles label styles with Android's named font sizes.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    sealed class ResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            resources[Device.Styles.TitleStyleKey] = LabelStyle(NamedSize.Title);
            resources[Device.Styles.SubtitleStyleKey] = LabelStyle(NamedSize.Subtitle);
            resources[Device.Styles.BodyStyleKey] = LabelStyle(NamedSize.Body);
            resources[Device.Styles.CaptionStyleKey] = LabelStyle(NamedSize.Caption);
            resources[Device.Styles.ListItemTextStyleKey] = LabelStyle(NamedSize.Default);
            resources[Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(NamedSize.Small);
            return resources;
        }

        static Style LabelStyle(NamedSize size)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) });
            return style;
        }
    }
}
