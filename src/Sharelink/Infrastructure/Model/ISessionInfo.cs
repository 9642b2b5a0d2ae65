namespace Sharelink.Infrastructure.Model
{
    /// <summary>
    /// The session's connections, keyed by connection id.
    /// </summary>
    public interface ISessionInfo : IInfo<ISessionConnection>
    {
    }
}
