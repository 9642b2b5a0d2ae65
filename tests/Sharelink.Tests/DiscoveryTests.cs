using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Lanterex.Communication.Udp;
using Lanterex.Communication.Udp.Portable;
using Sharelink.App.Infrastructure;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Services;
using Sharelink.Infrastructure.Model;
using Sharelink.Infrastructure.Model.Validation;
using Xunit;

namespace Sharelink.Tests
{
    /// <summary>
    /// Runs only inside a network namespace of its own (README): the discovery client binds the
    /// SISC ports 1230/1231 and the settings server listens on 127.0.0.1.
    /// </summary>
    public class DiscoveryTests
    {
        private static byte[] Ascii(string text) => Encoding.ASCII.GetBytes(text);

        /// <summary>
        /// A SISC reply: part number, firmware and host name ending in NUL, six MAC bytes, then the
        /// answers to the queries, one a line.
        /// </summary>
        private static byte[] Reply(string partNumber, string hostName)
        {
            // The three texts are each ended by NUL, then come six raw MAC bytes, then the answers
            // in query order joined by CRLF, with no line break after the last.
            return Ascii(partNumber + "\0" + "1.5.0.20\0" + hostName + "\0")
                .Concat(new byte[] { 0x00, 0x05, 0xA6, 0x12, 0x34, 0x56 })
                .Concat(Ascii("0\r\n3*2\r\n****\r\n00:05:A6:12:34:56\r\n00:05:A6:12:34:57\r\n127.0.0.1/8\r\n0.0.0.0/0\r\n3\r\n4\r\n1"))
                .ToArray();
        }

        [Fact]
        public async Task The_broadcast_request_is_answered_and_only_supported_part_numbers_are_reported()
        {
            // This socket receives what the client sends to port 1231 on loopback, and it answers
            // from that port.
            var device = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1231));
            // Reports are raised off the test thread, so a blocking collection lets the test wait
            // for each one with a timeout.
            var reported = new BlockingCollection<UdpResponse>();
            var client = Factory.Client.Create(MessageProtocolType.SisC);
            try
            {
                // As the discovery service sets it up (Locator, DiscoveryViewModelBase).
                client.PartNumberFilter = Supported.PartNumbers.All;
                client.UdpMessageReceived += (s, e) => reported.Add(e.Response);
                await client.SetUnicastAddresses(new List<IUnicastAddress> { new UnicastAddress("00:05:A6:12:34:56", "127.0.0.1") });
                Assert.True(await client.Connect());

                var receive = device.ReceiveAsync();
                // WhenAny against a 5-second delay bounds the wait. If the delay wins, Assert.Same
                // fails instead of the test hanging.
                Assert.Same(receive, await Task.WhenAny(receive, Task.Delay(5000)));
                var request = receive.Result;
                // This is the whole request, byte for byte: an 8-byte header, 13 spaces, then the
                // queries, each led by ESC and ended by CR.
                var expected = new byte[] { 0x55, 0x44, 0x50, 0x43, 0xFF, 0xFF, 0xFF, 0xFF }
                    .Concat(Enumerable.Repeat((byte)0x20, 13))
                    .Concat(Ascii("\u001bBC\r\u001bMPINC\r\u001bMSHAR\r\u001bCA\r\u001b1CH\r\u001b2CH\r\u001b1CiSG\r\u001b2CiSG\r\u001bKSHAR\r\u001bPSHAR\r\u001bIAPPC\r"))
                    .ToArray();
                Assert.Equal(expected, request.Buffer);

                // The unsupported part number is sent first. Only the second reply may be
                // reported, which the final TryTake with 300 ms confirms.
                await device.SendAsync(Reply("60-9999-01", "OTHER-1"), request.RemoteEndPoint);
                await device.SendAsync(Reply(Supported.PartNumbers.ShareLinkPro_1100, "ROOM-1"), request.RemoteEndPoint);

                Assert.True(reported.TryTake(out var response, 5000));
                // This is the value of Supported.PartNumbers.ShareLinkPro_1100 sent above.
                Assert.Equal("60-1943-01", response.PartNumber);
                Assert.Equal("1.5.0.20", response.Firmware);
                Assert.Equal("ROOM-1", response.HostName);
                Assert.Equal("127.0.0.1", response.IPAddress);
                Assert.Equal("00:05:A6:12:34:56", response.MacAddress);
                Assert.Equal("UnauthenticatedUser", response.AccessMode);
                Assert.Equal("Y", response.HasAdminPassword);
                Assert.Equal("3", response.ConnectionCount);
                Assert.True(response.PasswordMaskMode);
                Assert.True(response.IsUnicast);
                Assert.False(reported.TryTake(out _, 300));
            }
            finally
            {
                // Both are disposed in finally so that the ports are free for the next test even
                // when an assert fails.
                client.Dispose();
                device.Dispose();
            }
        }

        [Fact]
        public async Task Firmware_settings_are_read_from_the_device_settings_file_over_https()
        {
            using var rsa = RSA.Create(2048);
            var certificateRequest = new CertificateRequest("CN=127.0.0.1", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using var selfSigned = certificateRequest.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
            // Reloading the exported PFX gives a certificate whose private key
            // AuthenticateAsServerAsync can use.
            using var certificate = X509CertificateLoader.LoadPkcs12(selfSigned.Export(X509ContentType.Pfx), null);
            // Port 0 lets the system pick a free port, which is read back on the next lines.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            const string json = "{\"/avc/access\":{\"mode\":\"runtime\",\"current_mode\":\"moderated\"},"
                + "\"/avc/confirm_code\":{\"mode\":\"els_pin\"},\"/avc/connections/approved_count\":3,"
                + "\"/network/interfaces/eth0\":{\"ip_address\":\"127.0.0.1\",\"mac_address\":\"00:05:A6:12:34:56\"},"
                + "\"/unit/name\":\"ROOM+1\",\"/unit/version\":{\"filesystems/running\":\"1.5.0.20\"},"
                + "\"/els/server\":{\"enable\":true,\"name\":\"els-host-1\"}}";
            // Serves exactly one connection: it does the TLS handshake, keeps the request line,
            // skips the headers, and answers with Content-Length and Connection: close. It returns
            // the request line so the path can be asserted.
            var served = Task.Run(async () =>
            {
                using var tcp = await listener.AcceptTcpClientAsync();
                using var tls = new SslStream(tcp.GetStream());
                await tls.AuthenticateAsServerAsync(certificate);
                var reader = new StreamReader(tls, Encoding.ASCII);
                var requestLine = await reader.ReadLineAsync();
                // A blank line ends the headers. A null at the end of the stream also ends the
                // loop.
                while (!string.IsNullOrEmpty(await reader.ReadLineAsync()))
                {
                }
                var body = Encoding.UTF8.GetBytes(json);
                await tls.WriteAsync(Ascii($"HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n"));
                await tls.WriteAsync(body);
                await tls.FlushAsync();
                return requestLine;
            });
            // GetJsonSettings stores the ELS server name into Settings (asserted below). The old
            // value is saved here and put back in finally.
            var elsHostname = Settings.Current.ElsHostname;
            try
            {
                // The call can only succeed if the client accepts this self-signed certificate for
                // the connection.
                var settings = await new FirmwareSettingsHttpClient(10000).GetJsonSettings("127.0.0.1:" + port);

                Assert.Equal("GET /www/public/.settings/settings.json HTTP/1.1", await served);
                Assert.NotNull(settings);
                // The body is UTF-8: a plus sign stays as it is.
                Assert.Equal("ROOM+1", settings.UnitName);
                Assert.Equal(3, settings.ApprovedCount);
                Assert.Equal("runtime", settings.FWAccessModeSettings.Mode);
                Assert.Equal("moderated", settings.FWAccessModeSettings.CurrentMode);
                Assert.Equal("00:05:A6:12:34:56", settings.NetworkInterface0.MacAddress);
                Assert.Equal(new Version(1, 5, 0, 20), settings.UnitVersion.FirmwareVersion);
                // A version of three groups is read as it is.
                Assert.Equal(new Version(1, 6, 0), new UnitVersion { FileSystemsRunning = "1.6.0" }.FirmwareVersion);
                // A PIN-confirmed (ELS) device names its ELS server, which the app keeps.
                Assert.Equal("els-host-1", Settings.Current.ElsHostname);
            }
            finally
            {
                Settings.Current.ElsHostname = elsHostname;
                listener.Stop();
            }
        }

        [Fact]
        public async Task A_manually_added_device_must_be_an_IPv4_or_IPv6_address_or_a_host_name_whose_lookup_gives_its_address()
        {
            var rule = new IPv4OrIPv6OrHostnameRule();
            foreach (var good in new[] { "127.0.0.1", "192.168.1.254", "fe80::1", "2001:db8::5", "ROOM-1", "sharelink" })
            {
                Assert.True(rule.Validate(good, CultureInfo.InvariantCulture), good);
            }
            foreach (var bad in new[] { "", "0.1.2.3", "10.0.0.256", "10.0.0", "10..0.1", "1room", "room-", "-room", "room_1", "room.local", new string('a', 64) })
            {
                Assert.False(rule.Validate(bad, CultureInfo.InvariantCulture), bad);
            }

            // The address probed (ConnectDeviceService.IsConnectable): IPv4 form only for an IPv4 one.
            var network = Sharelink.Plugin.Utility.CrossUtility.Current.Network;
            // An IPv4-mapped IPv6 address comes back in dotted IPv4 form, while a plain IPv6
            // address is returned unchanged.
            Assert.Equal("127.0.0.1", await network.GetHostAddressAsync("::ffff:127.0.0.1"));
            Assert.Equal("::1", await network.GetHostAddressAsync("::1"));
        }
    }
}
