/*
 * Contract with a single method that sends a toast message string.
 */
namespace Sharelink.Data.Abstractions
{
    public interface IToast
    {
        void SendToast(string message);
    }
}
