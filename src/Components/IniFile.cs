using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace SELVILOR.Printer.Components
{
    /// <summary>
    /// Create a New INI file to store or load data
    /// </summary>
    public class IniFile
    {
        public string IniFileFullPath;

        /// <summary>
        /// These are the Win32 profile APIs. A path without a folder is taken relative to the
        /// Windows directory, and writing creates the file if it is absent.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section,
            string key, string val, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section,
                 string key, string def, StringBuilder retVal,
           int size, string filePath);

        /// <summary>
        /// INIFile Constructor
        /// </summary>
        /// <param name="sIniFileName">Ini file name</param>
        public IniFile(string sIniFileName)
        {
            SetFileName(sIniFileName);
        }

        /// <summary>
        /// Set the file name for the INI file
        /// </summary>
        /// <param name="iniFileName"></param>
        /// <returns>true: FileName Set up ok, false: file doesn't exist or empty</returns>
        public bool SetFileName(string iniFileName)
        {
            IniFileFullPath = iniFileName;
            if (IniFileFullPath != string.Empty)
            {
                // Surrounding quotes are stripped so that a quoted path is accepted as-is.
                IniFileFullPath = IniFileFullPath.Replace("\"", string.Empty);

                // Returning false still leaves the path set, so later writes can create the file.
                if (File.Exists(IniFileFullPath))
                {
                    return true;// File Exists -> OK
                }
                else
                {
                    return false;// File doesn't exist -> Fail!!
                }

            }
            return false; // File name is empty -> Fail!!
        }

        /// <summary>
        /// Write Data to the Ini File
        /// </summary>
        /// <param name="Section"></param>
        /// <param name="Key"></param>
        /// <param name="Value"></param>
        public void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, IniFileFullPath);
        }

        /// <summary>
        /// Read Data Value
        /// </summary>
        /// <param name="Section"></param>
        /// <param name="Key"></param>
        /// <returns></returns>
        public string IniReadValue(string Section, string Key, string Default)
        {
            // Values longer than 254 characters come back truncated, since the buffer also holds
            // the terminating null.
            StringBuilder temp = new StringBuilder(255);
            int i = GetPrivateProfileString(Section, Key, "", temp,
                                            255, IniFileFullPath);
            
            // An empty value and a missing key both yield Default, because the API fallback passed
            // above is an empty string.
            return temp.Length > 0 ? temp.ToString() : Default;
        }
    }
}
