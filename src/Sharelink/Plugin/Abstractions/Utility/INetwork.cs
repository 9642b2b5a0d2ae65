using System.Threading.Tasks;

namespace Sharelink.Plugin.Abstractions.Utility
{
    /// <summary>
    /// Network helpers of the app.
    /// </summary>
    public interface INetwork
    {
        IIP IP { get; }

        string CreateMacAddress();

        /// <summary>
        /// The host's address as text, or the host name itself when it cannot be resolved.
        /// </summary>
        Task<string> GetHostAddressAsync(string hostName);
    }
}
