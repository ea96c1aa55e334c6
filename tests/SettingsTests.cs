/*
 * Checks the static setting helpers. Saving returns true, a second save of the same key overwrites
 * it, and reading a key that was never saved gives default(T), here 0 for int.
 */
using BrideTia.WP7.Toolkit.Persist;
using Xunit;

namespace BrideTia.WP7.Toolkit.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SavedSettingIsReadBackAndOverwritten()
        {
            Assert.True(IcSmartPersistService.SaveIsolatedStorageSetting("theme", "dark", true));
            IcSmartPersistService.SaveIsolatedStorageSetting("theme", "light");

            Assert.Equal("light", IcSmartPersistService.GetIsolatedStorageSettting<string>("theme"));
            Assert.True(IcSmartPersistService.IsIsolatedStorageSettingPersisted("theme"));
        }

        [Fact]
        public void MissingSettingGivesTheDefault()
        {
            Assert.Equal(0, IcSmartPersistService.GetIsolatedStorageSettting<int>("missing"));
            // A key that was never saved is not reported as persisted.
            Assert.False(IcSmartPersistService.IsIsolatedStorageSettingPersisted("missing"));
        }
    }
}
