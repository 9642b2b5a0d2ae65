/*
 * Checks two plugin helpers: the firmware compatibility rule measured against the app's own
 * version, and the mapping of websocket connect-failure messages to ConnectStatus values that
 * decide what the user is shown.
 */
using System;
using Lanterex.Platform.Abstractions;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.Websocket;
using Sharelink.Plugin.Utility;
using Sharelink.Plugin.WebSocket;
using Xunit;
using PlatformUtility = Lanterex.Platform.Utility.CrossUtility;

namespace Sharelink.Tests
{
    public class PluginsTests
    {
        [Fact]
        public void FirmwareIsCompatibleWhileItsMajorIsNotAboveTheAppsMajor()
        {
            // Built from the app's running version, so the test holds whatever it is: the same
            // major with any minor passes, and the next major fails.
            var app = Version.Parse(PlatformUtility.Current.Version.CurrentVersion);

            Assert.True(CheckCompatibleFirmWare.IsCompatible($"{app.Major}.99.7"));
            Assert.False(CheckCompatibleFirmWare.IsCompatible($"{app.Major + 1}.0"));
        }

        [Fact]
        public void BlankOrUnreadableFirmwareIsNotCompatible()
        {
            Assert.False(CheckCompatibleFirmWare.IsCompatible(null));
            Assert.False(CheckCompatibleFirmWare.IsCompatible(" "));
            // Text that does not parse as a version, such as one with a leading v, is refused.
            Assert.False(CheckCompatibleFirmWare.IsCompatible("v1.0"));
        }

        /// <summary>
        /// The wrapper asks for a password on PasswordRequired and Unauthorized and reports
        /// every other status as an error, so the status each connect failure maps to decides
        /// what the user sees.
        /// </summary>
        [Theory]
        [InlineData("Expected HTTP 101 response but was '401 Unauthorized'", ConnectStatus.PasswordRequired)]
        [InlineData("Expected HTTP 101 response but was '404 Not Found'", ConnectStatus.NotFound)]
        [InlineData("Unable to resolve host \"sharelink\"", ConnectStatus.DNSLookupFailure)]
        [InlineData("[1] Invalid credentials", ConnectStatus.Unauthorized)]
        [InlineData("Connection refused", ConnectStatus.Error)]
        public void ConnectFailuresAreReportedWithTheirStatus(string message, ConnectStatus expected)
        {
            // Sets an app resource with an empty key only when none is set yet, leaving one set by
            // an earlier test in place.
            if (PlatformUtility.Current.AppResourceFunc == null)
            {
                PlatformUtility.Current.AppResourceFunc = () => new AppResource(new byte[0], string.Empty);
            }
            var socket = new WebSocketImplementation();
            WebSocketMessage reported = null;
            socket.Error += (sender, e) => reported = e;

            // Raises the error directly with no connection, so only the mapping of the message is
            // under test.
            socket.RaiseError(message);

            // The status comes from the message text and the message itself is handed on
            // unchanged.
            Assert.Equal(expected, reported.SocketStatus);
            Assert.Equal(message, reported.Message);
        }
    }
}
