// Stand-in for Rg.Plugins.Popup: popup animations. Nothing is drawn, so an animation keeps its
// settings and its steps complete at once.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Animations
{
    /// <summary>What PopupNavigation runs when a page with this animation is shown or closed.</summary>
    public interface IPopupAnimation
    {
        Task Appearing(View content, PopupPage page);

        Task Disappearing(View content, PopupPage page);
    }

    /// <summary>Moves the popup's content in from one side and out to another.</summary>
    public class MoveAnimation : IPopupAnimation
    {
        public MoveAnimation(MoveAnimationOptions positionIn, MoveAnimationOptions positionOut)
        {
            PositionIn = positionIn;
            PositionOut = positionOut;
        }

        public MoveAnimationOptions PositionIn { get; set; }

        public MoveAnimationOptions PositionOut { get; set; }

        public Task Appearing(View content, PopupPage page)
        {
            return Task.CompletedTask;
        }

        public Task Disappearing(View content, PopupPage page)
        {
            return Task.CompletedTask;
        }
    }
}
