namespace Lanterex.Platform.Abstractions
{
    /// <summary>
    /// The platform's name for the common view-model state.
    /// </summary>
    public interface IViewModelBase : Sharelink.Data.Abstractions.ViewModels.IViewModelBase
    {
    }
}
