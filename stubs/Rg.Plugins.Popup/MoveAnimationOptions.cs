// Stand-in for Rg.Plugins.Popup: the side a MoveAnimation brings its popup in from and takes it
// out to.
namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Top,
        Right
    }
}
