using System.Threading.Tasks;
using Sharelink.Data.Abstractions;

namespace Sharelink.Plugin.Abstractions
{
    /// <summary>
    /// Local notifications: a participant waiting for the moderator's approval, with accept and
    /// decline actions, or a plain title and body.
    /// </summary>
    public interface ILocalNotifications
    {
        Task<bool> ShowPendingUserNotification(int cnnectionId, double timeInterval, LocalNotification notification);

        Task<bool> ShowSimpleNotification(int id, double timeInterval, string title, string body);

        void Cancel(string id);
    }
}
