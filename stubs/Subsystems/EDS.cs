// Stand-in for the EDS library (device description files of network devices): it reads an EDS
// file's product name ([Device] ProductName), and imports a file by copying it into the registered
// folder, which is the record of the imported files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace WLRNV4CommonLibraries.EDS
{
    public enum EnumEDSExitCode
    {
        SUCCESS,
        READ_ERROR
    }

    public enum EnumEDSImportType
    {
        DELIV_STANDARD,
        USER
    }

    public static class EDSConstants
    {
        /// <summary>
        /// The program folder's subfolder of the EDS files shipped with the program.
        /// </summary>
        public const string EDSImportFolder = "EDSImport";

        public const string EDSFileExtension = ".eds";
    }

    /// <summary>
    /// The settings the program gives the library.
    /// </summary>
    public class EDSManager
    {
        public static EDSManager Instance { get; } = new EDSManager();

        public Func<string> FuncProjectTemporaryFolderPath { get; set; }

        /// <summary>
        /// The program's folder below the system temp folder.
        /// </summary>
        public string FolderPath { get; set; }

        /// <summary>
        /// Logs an error (message, stack trace).
        /// </summary>
        public Action<string, string> ActAddErrorLog { get; set; }

        public Func<string, Type, object> FuncGlobalParseValue { get; set; }
    }

    public static class EDSController
    {
        /// <summary>
        /// The folder of the imported files (and the app-info files): EDS in EDSManager.FolderPath
        /// below the system temp folder, created when missing.
        /// </summary>
        public static string GetEDSWindLDRegisteredFolderName()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), EDSManager.Instance.FolderPath.Trim('\\', '/'), "EDS")).FullName;
        }

        public static bool DoesImportedEDSfileExist(string filePath, EnumEDSImportType importType)
        {
            return File.Exists(RegisteredPath(filePath));
        }

        /// <summary>
        /// Copies a readable file into the registered folder and gives its product name; an
        /// unreadable file is not imported (the error is logged).
        /// </summary>
        public static void ImportEDSOneFile(string filePath, EnumEDSImportType importType, ref string modelInfoName, bool overwrite)
        {
            if (EDSDataManager.Instance.ReadEDSFile(filePath, ref modelInfoName, importType, false) == EnumEDSExitCode.SUCCESS)
            {
                File.Copy(filePath, RegisteredPath(filePath), overwrite);
            }
        }

        private static string RegisteredPath(string filePath)
        {
            return Path.Combine(GetEDSWindLDRegisteredFolderName(), Path.GetFileName(filePath));
        }
    }

    /// <summary>
    /// Reads EDS files and keeps the product names read until ClearEDSData.
    /// </summary>
    public class EDSDataManager
    {
        private readonly Dictionary<string, string> productNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static EDSDataManager Instance { get; } = new EDSDataManager();

        /// <summary>
        /// Gives the ProductName of the file's [Device] section (EDS lines are "Key = value;", text
        /// values quoted, comments after "$"); READ_ERROR if the file cannot be read or has none.
        /// </summary>
        public EnumEDSExitCode ReadEDSFile(string filePath, ref string modelInfoName, EnumEDSImportType importType, bool flag)
        {
            if (!productNames.TryGetValue(filePath, out string name))
            {
                try
                {
                    string section = null;
                    foreach (string line in File.ReadLines(filePath).Select(l => l.Split('$')[0].Trim()))
                    {
                        if (line.StartsWith("["))
                        {
                            section = line.Trim('[', ']').Trim();
                        }
                        else if (string.Equals(section, "Device", StringComparison.OrdinalIgnoreCase) && line.Contains("="))
                        {
                            string[] pair = line.Split(new[] { '=' }, 2);
                            if (pair[0].Trim().Equals("ProductName", StringComparison.OrdinalIgnoreCase))
                            {
                                name = pair[1].Trim().TrimEnd(';').Trim().Trim('"');
                            }
                        }
                    }
                }
                catch (IOException e)
                {
                    EDSManager.Instance.ActAddErrorLog?.Invoke(e.Message, e.StackTrace);
                }
                if (string.IsNullOrEmpty(name))
                {
                    return EnumEDSExitCode.READ_ERROR;
                }
                productNames[filePath] = name;
            }
            modelInfoName = name;
            return EnumEDSExitCode.SUCCESS;
        }

        public void ClearEDSData()
        {
            productNames.Clear();
        }
    }

    /// <summary>
    /// An XML file listing model names: &lt;EDSAppInfo&gt;&lt;ModelName&gt;name&lt;/ModelName&gt;...&lt;/EDSAppInfo&gt;.
    /// </summary>
    public class EDSAppInfoManager
    {
        private readonly string appInfoFilePath;
        private List<string> modelNames = new List<string>();

        public EDSAppInfoManager(string appInfoFilePath)
        {
            this.appInfoFilePath = appInfoFilePath;
        }

        public bool IsExistedAppInfoFile()
        {
            return File.Exists(appInfoFilePath);
        }

        /// <summary>
        /// Reads the model names; false if the file cannot be read as XML.
        /// </summary>
        public bool LoadXML()
        {
            try
            {
                modelNames = XDocument.Load(appInfoFilePath).Descendants("ModelName").Select(e => e.Value.Trim()).ToList();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void DeleteAppInfoFile()
        {
            File.Delete(appInfoFilePath);
        }

        public bool ContainsEDSAppInfo(string modelInfoName)
        {
            return modelNames.Contains(modelInfoName);
        }
    }
}
