/*
 * Chooses the template for each content row: EndTemplate for the last item of any group,
 * NormalTemplate otherwise.
 */
using System.Linq;
using Xamarin.Forms;
using Sharelink.Data.Abstractions.ViewModels;

namespace Sharelink.Infrastructure.Views
{
    class ManageContentItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate NormalTemplate { get; set; }
        public DataTemplate EndTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var imodel = item as IManageContentViewModel;

            // Requires a grouped-list view model as the container's binding context. Items are
            // matched by reference against each group's last item.
            foreach (var group in (container.BindingContext as IManageContentGroupedListViewModel).ContentsGrouped)
            {
                if (imodel == group.LastOrDefault())
                {
                    return EndTemplate;
                }
            }

            return NormalTemplate;
        }
    }
}
