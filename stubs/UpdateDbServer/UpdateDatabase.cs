// Stand-in for Microsoft SQL Server with the update database (FOIS_UPDATE): the data side.
// Every answer is computed from one folder on disk: its files and folders are the current
// version's files and folders (names relative to it, backslash-separated, as the update code
// stores them); the settings file <folder>.ini beside it gives the catalog name, the version row
// of SP_getLastUpdateHistory and the rows of SET_GlobalsProperties. Not part of the product.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UpdateDbServer
{
    /// <summary>
    /// Each call computes its answer from the folder and the settings file as they are on disk at
    /// that moment, with nothing cached, so a test can change either one between requests. Names
    /// are matched without regard to case. Version values are parsed from the settings file with
    /// the invariant culture, and a SoftwareVersion key that is absent gives an empty version
    /// result. CurrentFiles reads every file once and reports its length and an uppercase hex
    /// SHA-512 of its bytes.
    /// </summary>
    public enum ColumnType { NVarChar, Int, BigInt, Bit, DateTime2, VarBinaryMax }

    public class ResultSet
    {
        public readonly List<KeyValuePair<string, ColumnType>> Columns = new List<KeyValuePair<string, ColumnType>>();
        public readonly List<object[]> Rows = new List<object[]>();

        public ResultSet(params object[] nameTypePairs)
        {
            for (int i = 0; i < nameTypePairs.Length; i += 2)
                Columns.Add(new KeyValuePair<string, ColumnType>((string)nameTypePairs[i], (ColumnType)nameTypePairs[i + 1]));
        }
    }

    public class UpdateDatabase
    {
        public readonly string Folder;

        public UpdateDatabase(string folder)
        {
            Folder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar);
        }

        // [Section] key=value lines of <folder>.ini, read anew for each request
        private Dictionary<string, string> Section(string name)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string file = Folder + ".ini", current = null;
            if (!File.Exists(file))
                return values;
            foreach (string raw in File.ReadAllLines(file, Encoding.UTF8))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                    current = line.Substring(1, line.Length - 2);
                else if (line.Contains("=") && string.Equals(current, name, StringComparison.OrdinalIgnoreCase))
                    values[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
            }
            return values;
        }

        public string Catalog
        {
            get { string c; return Section("Database").TryGetValue("Catalog", out c) ? c : "FOIS_UPDATE"; }
        }

        private string Relative(string path)
        {
            return path.Substring(Folder.Length + 1).Replace(Path.DirectorySeparatorChar, '\\');
        }

        // the files the database holds, by stored name (SQL Server's default collation ignores case)
        private Dictionary<string, string> Files()
        {
            var files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (Directory.Exists(Folder))
                foreach (string file in Directory.GetFiles(Folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                    files[Relative(file)] = file;
            return files;
        }

        public ResultSet GlobalsProperties()
        {
            var result = new ResultSet("P_Key", ColumnType.NVarChar, "P_Value", ColumnType.NVarChar);
            foreach (var property in Section("SET_GlobalsProperties").OrderBy(p => p.Key, StringComparer.OrdinalIgnoreCase))
                result.Rows.Add(new object[] { property.Key, property.Value });
            return result;
        }

        public int ExistsCurrentFile(string fileName)
        {
            return fileName != null && Files().ContainsKey(fileName) ? 1 : 0;
        }

        public ResultSet CurrentFileBinary(string fileName)
        {
            var result = new ResultSet("FileBinary", ColumnType.VarBinaryMax);
            string path;
            if (fileName != null && Files().TryGetValue(fileName, out path))
                result.Rows.Add(new object[] { File.ReadAllBytes(path) });
            return result;
        }

        public ResultSet CurrentFileLastWriteTime(string fileName)
        {
            var result = new ResultSet("FileLastWriteTime", ColumnType.DateTime2);
            string path;
            if (fileName != null && Files().TryGetValue(fileName, out path))
                result.Rows.Add(new object[] { File.GetLastWriteTime(path) });
            return result;
        }

        public ResultSet LastUpdateHistory()
        {
            var result = new ResultSet("SoftwareVersion", ColumnType.NVarChar, "SoftwareVersionDateTime", ColumnType.DateTime2,
                                       "DatabaseVersion", ColumnType.NVarChar, "DatabaseVersionDate", ColumnType.DateTime2,
                                       "ClearBeforeUpdate", ColumnType.Bit);
            var version = Section("Version");
            string value;
            if (!version.TryGetValue("SoftwareVersion", out value))
                return result;
            Func<string, object> text = key => version.TryGetValue(key, out value) ? value : null;
            Func<string, object> date = key => version.TryGetValue(key, out value) && value.Length > 0 ? (object)DateTime.Parse(value, CultureInfo.InvariantCulture) : null;
            Func<string, object> flag = key => version.TryGetValue(key, out value) && value.Length > 0 ? (object)(value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase)) : null;
            result.Rows.Add(new object[] { text("SoftwareVersion"), date("SoftwareVersionDateTime"), text("DatabaseVersion"), date("DatabaseVersionDate"), flag("ClearBeforeUpdate") });
            return result;
        }

        public ResultSet Folders()
        {
            var result = new ResultSet("FolderName", ColumnType.NVarChar);
            if (Directory.Exists(Folder))
                foreach (string folder in Directory.GetDirectories(Folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                    result.Rows.Add(new object[] { Relative(folder) });
            return result;
        }

        public ResultSet CurrentFiles()
        {
            var result = new ResultSet("FileName", ColumnType.NVarChar, "FileLastWriteTime", ColumnType.DateTime2,
                                       "FileLength", ColumnType.BigInt, "FileHash", ColumnType.NVarChar);
            using (var sha = SHA512.Create())
                foreach (var file in Files())
                {
                    byte[] content = File.ReadAllBytes(file.Value);
                    string hash = string.Concat(sha.ComputeHash(content).Select(b => b.ToString("X2")));
                    result.Rows.Add(new object[] { file.Key, File.GetLastWriteTime(file.Value), (long)content.Length, hash });
                }
            return result;
        }
    }
}
