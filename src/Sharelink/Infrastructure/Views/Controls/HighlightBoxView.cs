/*
 * GradientBoxView subtype that adds no members or behavior of its own.
 */
namespace Sharelink.Infrastructure.Views.Controls
{
    public class HighlightBoxView : GradientBoxView
    {
        public HighlightBoxView()
        {
        }
    }
}
