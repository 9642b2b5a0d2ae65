/*
 * Chooses the view used to show a tab item, based on the item's MediaTabOptionId: share, view and
 * device map to TabShareView, TabPresentationView and TabDeviceInfoView. Each DataTemplate is
 * created on first request and then reused. Each template builds a new view instance whenever it
 * is applied.
 */
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Infrastructure.ViewModels;
using System;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    internal class TabOptionTemplateSelector : DataTemplateSelector
    {
        DataTemplate shareContentTemplate;
        DataTemplate viewPresentationTemplate;
        DataTemplate deviceInfoTemplate;

        public DataTemplate ShareContentTemplate
        {
            get
            {
                if (shareContentTemplate == null)
                {
                    shareContentTemplate = new DataTemplate(() =>
                    {
                        return new TabShareView();
                    });
                }
                return shareContentTemplate;
            }
        }
        public DataTemplate ViewPresentationTemplate
        {
            get
            {
                if (viewPresentationTemplate == null)
                {
                    viewPresentationTemplate = new DataTemplate(() =>
                    {
                        return new TabPresentationView();
                    });
                }
                return viewPresentationTemplate;
            }
        }

        public DataTemplate DeviceInfoTemplate
        {
            get
            {
                if (deviceInfoTemplate == null)
                {
                    deviceInfoTemplate = new DataTemplate(() =>
                    {
                        return new TabDeviceInfoView();
                    });
                }
                return deviceInfoTemplate;
            }
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The item must be a MediaOptionTabViewModel; for any other item the cast gives null
            // and reading MediaTabOptionId throws.
            switch ((item as MediaOptionTabViewModel).MediaTabOptionId)
            {
                case MediaTabOptionType.Share:
                    return ShareContentTemplate;
                case MediaTabOptionType.View:
                    return ViewPresentationTemplate;
                case MediaTabOptionType.Device:
                    return DeviceInfoTemplate;
            }
            // Any tab type not matched above, including Manage, reaches this line and throws
            // NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
