/*
 * Checks LanvoTroSettings together with PreferenceManager. Saving under an identifier writes a
 * JSON file without IsLoggedIn, and loading it back restores the other values. Change events fire
 * only when a value actually changes, and LastLoggedInUser keeps the last non-null user. Each test
 * points the static PreferenceManager.LibraryPath at a fresh temporary directory and restores the
 * previous path in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using LanvoTro.UI;
using LanvoTro.UI.Models;
using Xunit;

namespace LanvoTro.Tests.App
{
    [Collection(AppCollection.NAME)]
    public class SettingsTests : IDisposable
    {
        private readonly string m_Dir = Directory.CreateTempSubdirectory("lanvotro-pref").FullName;
        /// <summary>
        /// This field is read during field initialization, before the constructor replaces the
        /// path, so Dispose can put the earlier path back.
        /// </summary>
        private readonly string m_LibraryPath = PreferenceManager.LibraryPath;

        public SettingsTests()
        {
            PreferenceManager.LibraryPath = m_Dir;
        }

        public void Dispose()
        {
            PreferenceManager.LibraryPath = m_LibraryPath;
            Directory.Delete(m_Dir, true);
        }

        [Fact]
        public void Settings_saved_under_a_custom_identifier_load_back_without_IsLoggedIn()
        {
            var id = Guid.NewGuid();
            var prefs = new PreferenceManager();
            // IsLoggedIn is set to true here so the test can show that it is not persisted.
            prefs.SaveItemPreference(new LanvoTroSettings { DeviceId = id, LoggedInUser = "qa/jsmith", RefreshToken = "rt", IsLoggedIn = true }, "dev1");

            // "dev1" is "ZGV2MQ==" in base64; '=' becomes '_'.
            var file = Path.Combine(m_Dir, "pref", "device", "LanvoTro.UI.Models.LanvoTroSettings-ZGV2MQ__.json");
            // The raw file is checked, not just the loaded object, so the test proves the property
            // is never written.
            Assert.DoesNotContain("IsLoggedIn", File.ReadAllText(file));

            var loaded = prefs.GetItemPreference<LanvoTroSettings>("dev1");
            Assert.Equal(id, loaded.DeviceId);
            Assert.Equal("qa/jsmith", loaded.LoggedInUser);
            Assert.Equal("rt", loaded.RefreshToken);
            Assert.False(loaded.IsLoggedIn);
            // Loading with no identifier does not see the "dev1" save, so the result has
            // Guid.Empty as its DeviceId.
            Assert.Equal(Guid.Empty, prefs.GetItemPreference<LanvoTroSettings>().DeviceId);
        }

        [Fact]
        public async Task LastLoggedInUser_follows_LoggedInUser_and_each_change_is_announced()
        {
            var settings = new LanvoTroSettings();
            var changed = new List<string>();
            settings.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            settings.LoggedInUser = "qa/jsmith";
            settings.LoggedInUser = null;
            settings.RefreshToken = "rt";
            settings.RefreshToken = "rt";
            settings.IsLoggedIn = true;

            // Five assignments produce only four events, because assigning the same "rt" again
            // announces nothing. LastLoggedInUser changes too but does not appear in the list.
            Assert.Equal(new[] { "LoggedInUser", "LoggedInUser", "RefreshToken", "IsLoggedIn" }, changed);
            Assert.Equal("qa/jsmith", settings.LastLoggedInUser);

            var prefs = new PreferenceManager();
            await prefs.SaveItemPreferenceTask(settings);
            var loaded = await prefs.GetItemPreferenceTask<LanvoTroSettings>();
            // The null LoggedInUser comes back as null, while LastLoggedInUser survives the
            // save-and-load round trip.
            Assert.Null(loaded.LoggedInUser);
            Assert.Equal("qa/jsmith", loaded.LastLoggedInUser);
        }
    }
}
