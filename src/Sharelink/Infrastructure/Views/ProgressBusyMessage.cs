/*
 * A plain holder for one settable Text string, with no behavior.
 */
namespace Sharelink.Infrastructure.Views
{
    public class ProgressBusyMessage
    {
        public string Text { get; set; }
    }
}
