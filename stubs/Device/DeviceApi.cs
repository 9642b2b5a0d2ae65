// Stands in for the meeting-room presentation device: its https endpoints (settings.json, login,
// logout, the ELS device list) and its websocket /api/wipc, which it keeps open and logs.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Device
{
    public class DeviceApi
    {
        const string SessionCookie = "NortxeSession";
        const string SubProtocol = "lanterex-wipc";

        readonly DeviceOptions options;
        readonly ConcurrentDictionary<string, bool> tokens = new ConcurrentDictionary<string, bool>();

        public DeviceApi(DeviceOptions options)
        {
            this.options = options;
        }

        public void Map(WebApplication app)
        {
            app.MapGet("/www/public/.settings/settings.json", () => Results.Text(Settings().ToJsonString(), "application/json"));
            app.MapPost("/api/login", Login);
            app.MapPost("/api/logout", Logout);
            app.MapGet("/api/els/resource/els/server/devices", ElsDevices);
            app.Map("/api/wipc", Wipc);
        }

        /// <summary>
        /// The keys the app's FirmwareSettings reads.
        /// </summary>
        JsonObject Settings()
        {
            return new JsonObject
            {
                ["/avc/access"] = new JsonObject { ["mode"] = options.FwAccessMode, ["current_mode"] = options.FwCurrentMode },
                ["/avc/confirm_code"] = new JsonObject { ["mode"] = options.ConfirmMode },
                ["/avc/connections/approved_count"] = options.UserCount,
                ["/network/interfaces/eth0"] = new JsonObject { ["ip_address"] = options.Ip, ["mac_address"] = options.Mac },
                ["/network/interfaces/eth1"] = new JsonObject { ["ip_address"] = options.IpB, ["mac_address"] = options.MacB },
                ["/unit/name"] = options.HostName,
                ["/unit/version"] = new JsonObject { ["filesystems/running"] = options.Firmware },
                ["/els/server"] = new JsonObject
                {
                    ["name"] = options.ElsHost,
                    ["client_properties"] = new JsonObject { ["plus_display"] = options.PlusDisplay },
                },
                ["/avc/client_settings"] = new JsonObject { ["mask_ip_addr"] = options.MaskIp },
                ["/standby_screen"] = new JsonObject { ["presentation_mode"] = options.StandbyMode },
            };
        }

        /// <summary>
        /// True for a Basic authorization with the --password (under any user name: the app logs in
        /// under its role's name), or any request when no password is set.
        /// </summary>
        bool HasCredentials(HttpRequest request)
        {
            if (!options.ChecksCredentials)
            {
                return true;
            }
            var header = request.Headers.Authorization.ToString();
            if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            try
            {
                var pair = Encoding.Latin1.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
                return pair.Substring(pair.IndexOf(':') + 1) == options.Password;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        bool HasSession(HttpRequest request)
        {
            return request.Cookies.TryGetValue(SessionCookie, out var token) && tokens.ContainsKey(token);
        }

        /// <summary>
        /// A new session token, set as the session cookie and given as the body.
        /// </summary>
        IResult Login(HttpContext context)
        {
            if (!HasCredentials(context.Request))
            {
                context.Response.Headers.WWWAuthenticate = "Basic realm=\"" + options.HostName + "\"";
                return Results.Unauthorized();
            }
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            tokens[token] = true;
            context.Response.Headers.SetCookie = SessionCookie + "=" + token + "; Path=/; Secure; HttpOnly";
            return Results.Text(token);
        }

        /// <summary>
        /// Ends the session of the session cookie.
        /// </summary>
        IResult Logout(HttpContext context)
        {
            if (context.Request.Cookies.TryGetValue(SessionCookie, out var token))
            {
                tokens.TryRemove(token, out _);
            }
            return Results.Text(string.Empty);
        }

        /// <summary>
        /// This device as the one entry of the ELS server's list; filtered by code, it is listed
        /// only for --els-pin.
        /// </summary>
        IResult ElsDevices(HttpContext context)
        {
            var devices = new JsonArray();
            var query = context.Request.Query;
            var filtered = query["filter_by"] == "code";
            if (!filtered || query["filter_by_value"] == options.ElsPin)
            {
                devices.Add(new JsonObject
                {
                    ["hostname"] = options.HostName,
                    ["ip_addr_a"] = options.Ip,
                    ["ip_addr_b"] = options.IpB,
                    ["mac_addr_a"] = options.Mac,
                    ["mac_addr_b"] = options.MacB,
                    ["lan_a_up"] = true,
                    ["lan_b_up"] = options.IpB != "0.0.0.0",
                });
            }
            return Results.Text(new JsonObject { ["devices"] = devices }.ToJsonString(), "application/json");
        }

        /// <summary>
        /// Accepts the websocket for a session cookie or credentials (any client when no
        /// credentials are set), then prints each message it receives until the client closes.
        /// </summary>
        async Task Wipc(HttpContext context)
        {
            if (!context.WebSockets.IsWebSocketRequest)
            {
                context.Response.StatusCode = StatusCodes.Status400BadRequest;
                return;
            }
            if (!HasSession(context.Request) && !HasCredentials(context.Request))
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return;
            }
            var protocol = context.WebSockets.WebSocketRequestedProtocols.Contains(SubProtocol) ? SubProtocol : null;
            using (var socket = await context.WebSockets.AcceptWebSocketAsync(protocol))
            {
                var peer = context.Connection.RemoteIpAddress + ":" + context.Connection.RemotePort;
                Console.WriteLine($"wipc {peer}: open (subprotocol {protocol ?? "none"})");
                var buffer = new byte[8192];
                var message = new MemoryStream();
                var stopping = context.RequestAborted;
                try
                {
                    while (true)
                    {
                        var result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), stopping);
                        if (result.MessageType == WebSocketMessageType.Close)
                        {
                            await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                            break;
                        }
                        message.Write(buffer, 0, result.Count);
                        if (result.EndOfMessage)
                        {
                            var text = result.MessageType == WebSocketMessageType.Text
                                ? Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length)
                                : $"({message.Length} binary bytes)";
                            Console.WriteLine($"wipc {peer} <- {text}");
                            message.SetLength(0);
                        }
                    }
                }
                catch (Exception e) when (e is WebSocketException || e is OperationCanceledException)
                {
                    Console.WriteLine($"wipc {peer}: {e.Message}");
                }
                Console.WriteLine($"wipc {peer}: closed");
            }
        }
    }
}
