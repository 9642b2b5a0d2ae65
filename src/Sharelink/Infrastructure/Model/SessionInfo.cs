/*
 * Id-keyed store of session connections, with no members beyond Info's.
 */
using Newtonsoft.Json;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Plugin.Utility;

namespace Sharelink.Infrastructure.Model
{
    public class SessionInfo : Info<ISessionConnection>, ISessionInfo
    {
    }
}
