using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.Tools;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Bravinex.Tests.Common
{
    public class SettingsFileTests
    {
        [Fact]
        public void NewSettingsHaveEveryGroupWithItsDefaults()
        {
            var settings = new Settings();

            Assert.All(typeof(Settings).GetProperties(), p => Assert.NotNull(p.GetValue(settings)));
            Assert.Equal((TimeSpan.FromHours(8), TimeSpan.FromHours(16)), (settings.CalendarSettings.WorkingHoursStart, settings.CalendarSettings.WorkingHoursEnd));
            Assert.Equal((1, 5), (settings.GeneralSettings.InactivityTimeBeforeClosingConversation, settings.GeneralSettings.MaxFileInactiveTimeBeforeDeleteMinutes));
            Assert.Equal(DateTime.MaxValue, settings.LicenseSettings.EndOfLicense);
            Assert.Equal("Bravinex Communicator", settings.ClientSettings.IconName);
            Assert.Empty(settings.DataSourcesSettings.AcquirersParameters);
        }

        [Fact]
        public void SettingsSavedToXmlComeBackWithTheirValues()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "settings.xml");
            var serializer = new XMLSerializer<Settings>(path);
            var settings = new Settings();
            settings.ServerSettings.ServerHost = "127.0.0.1";
            settings.ServerSettings.MainPort = 8001;
            settings.DatabaseSettings.DbProvider = "PostgreSQL";
            settings.CalendarSettings.WorkingHoursStart = new TimeSpan(7, 30, 0);
            settings.SynchronizationSettings.SynchronizationTime = new TimeSpan(3, 0, 0);
            settings.ClientSettings.CurrentVersion = new Version(2, 1, 5);
            settings.LicenseSettings.CDParam = "key";
            settings.DataSourcesSettings.AcquirersParameters.Add(new DomainUserAcquirerParameters("OU=Users", "admin", "secret") { InstanceName = "AD" });
            settings.VideoSettings.CameraProfiles.Add(new VideoProfile { Name = "HD", Bitrate = 800, MinQuality = 40, IsActive = true });
            settings.VideoSettings.DefaultCameraProfile = settings.VideoSettings.CameraProfiles[0].Id;

            Assert.Null(serializer.Load());
            serializer.Save(settings);
            var loaded = serializer.Load();

            Assert.Equal(("127.0.0.1", 8001, true), (loaded.ServerSettings.ServerHost, loaded.ServerSettings.MainPort, loaded.DatabaseSettings.IsProviderPostgre()));
            Assert.Equal((new TimeSpan(7, 30, 0), TimeSpan.FromHours(16), new TimeSpan(3, 0, 0)), (loaded.CalendarSettings.WorkingHoursStart, loaded.CalendarSettings.WorkingHoursEnd, loaded.SynchronizationSettings.SynchronizationTime));
            Assert.Equal((new Version(2, 1, 5), "key"), (loaded.ClientSettings.CurrentVersion, loaded.LicenseSettings.CDParam));
            var source = Assert.IsType<DomainUserAcquirerParameters>(loaded.DataSourcesSettings.AcquirersParameters.Single());
            Assert.Equal((settings.DataSourcesSettings.AcquirersParameters[0].Id, "AD", "admin"), (source.Id, source.InstanceName, source.UserName));
            var profile = loaded.VideoSettings.GetProfile(settings.VideoSettings.DefaultCameraProfile);
            Assert.Equal(("HD", 800, 40, true), (profile.Name, profile.Bitrate, profile.MinQuality, profile.IsActive));

            File.WriteAllText(path, "not xml");
            Assert.Null(serializer.Load());
        }
    }
}
