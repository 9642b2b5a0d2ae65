/*
 * Checks two parts of the data layer: which device part numbers Supported.PartNumbers accepts,
 * including the empty and null cases, and whether values set on Settings.Current reach the
 * settings file and are read back unchanged by the platform layer's separate Settings class.
 */
using System.IO;
using Sharelink.Data.Abstractions;
using Xunit;

namespace Sharelink.Tests
{
    public class DataAbstractionsTests
    {
        [Theory]
        [InlineData("60-1943-01", true)]
        [InlineData("60-1679-02", true)]
        [InlineData("60-1877-01", true)]
        [InlineData("60-1234-01", false)]
        [InlineData("", false)]
        [InlineData(null, false)]
        public void Only_the_device_families_part_numbers_are_supported(string partNumber, bool expected)
        {
            Assert.Equal(expected, Supported.PartNumbers.IsValid(partNumber));
        }

        [Fact]
        public void Settings_are_written_to_the_settings_file_and_read_back_under_the_same_keys()
        {
            var settings = Settings.Current;
            settings.UserName = "Ann";
            settings.FirstRun = false;
            settings.AllDevices = "[{\"HostName\":\"room-1\"}]";

            // The file must already exist just after the setters run, with no separate save step
            // called.
            Assert.True(File.Exists(TestEnvironment.SettingsPath));
            // The platform layer's older settings class reads the same persisted keys.
            var older = new Lanterex.Data.Abstractions.Settings();
            Assert.Equal("Ann", older.UserName);
            Assert.False(older.FirstRun);
            Assert.Equal("[{\"HostName\":\"room-1\"}]", older.AllDevices);
        }
    }
}
