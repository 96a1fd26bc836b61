using System.Configuration;

namespace NewMakeSFRPackage_OWHM.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool FirstTime
        {
            get => (bool)this["FirstTime"];
            set => this["FirstTime"] = value;
        }
    }
}
