/*
 * Audio port: a session port that adds a mute flag and a gain.
 */
namespace Sharelink.Infrastructure.Model
{
    public interface ISessionAudioPorts : ISessionPort, ISessionIdentity
    {
        bool MuteFlag { get; set; }
        int Gain { get; set; }
    }
}
