using System.Diagnostics;
using System.IO;

namespace FenvaVik
{
    /// <summary>
    /// Строка продукта файла программы: то, что атрибут AssemblyProduct сборки записал
    /// в ресурс версии файла (ProductName).
    /// </summary>
    public class ProductVersion
    {
        public ProductVersion(string FolderFullName, string FileName)
        {
            string fileFullName = Path.Combine(FolderFullName, FileName);

            // нет файла программы (первая установка) - версии нет
            if (File.Exists(fileFullName))
            {
                this.ProductVersionProperty = FileVersionInfo.GetVersionInfo(fileFullName).ProductName;
            }
        }

        public string ProductVersionProperty { get; private set; }
    }
}
