using System.Resources;

namespace NewMakeSFRPackage_OWHM.Properties
{
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new ResourceManager("NewMakeSFRPackage_OWHM.Properties.Resources", typeof(Resources).Assembly));

        internal static string FileDialogFilterForShapefiles => ResourceManager.GetString("FileDialogFilterForShapefiles");
        internal static string ZAwareErrorMessage => ResourceManager.GetString("ZAwareErrorMessage");
        internal static string FileDialogDBFFileFilter => ResourceManager.GetString("FileDialogDBFFileFilter");
        internal static string dbf_csv_txt => ResourceManager.GetString("dbf_csv_txt");
        internal static string ErrorHeaderString => ResourceManager.GetString("ErrorHeaderString");
        internal static string FileDialogTextFileFilter => ResourceManager.GetString("FileDialogTextFileFilter");
    }
}
