/*
 * Takes the version from a product string: AppProductVersionProperties is built from it, and its
 * WERSJA value becomes VersionNumber, left null when Properties is null or that value is not a
 * string.
 */
namespace FenvaVik
{
    /// <summary>
    /// Версия программы из строки продукта "[PRODUKT -> FOIS] - [WERSJA -> 3.1.0.0]".
    /// </summary>
    public class SoftwareVersion
    {
        public SoftwareVersion(string AppProductVersion)
        {
            AppProductVersionProperties properties = new AppProductVersionProperties(AppProductVersion);

            if (properties.Properties != null)
            {
                this.VersionNumber = properties.Properties["WERSJA"] as string;
            }
        }

        public string VersionNumber { get; private set; }
    }
}
