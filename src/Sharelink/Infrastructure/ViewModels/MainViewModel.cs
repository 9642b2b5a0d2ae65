/*
 * An empty view model derived from ViewModelBase, adding no members of its own.
 */
using Sharelink.Data.Abstractions.Services;
using Sharelink.Plugin.Abstractions;

namespace Sharelink.Infrastructure.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        public MainViewModel()
        {
        }
    }
}
