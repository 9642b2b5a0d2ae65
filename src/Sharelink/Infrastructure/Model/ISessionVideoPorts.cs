/*
 * Video port: a session port that carries gain, x/y/z coordinates, a window handler, a mute flag,
 * width, height and title.
 */
namespace Sharelink.Infrastructure.Model
{
    public interface ISessionVideoPorts : ISessionPort, ISessionIdentity
    {
        int gain { get; set; }
        int xCordinates { get; set; }
        int yCordinates { get; set; }
        int zCordinates { get; set; }
        int xWindowHandler { get; set; }
        bool MuteFlag { get; set; }
        int width { get; set; }
        int height { get; set; }
        string title { get; set; }
    }
}
