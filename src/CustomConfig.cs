/*
 * Imports settings from an optional override config file under the local application data folder
 * into AppSettings, then deletes the candidate files. UpdateFromCustomUserConfig drives the order:
 * SetCustomConfiguration opens the first candidate that exists, SetupXml reads its userSettings
 * section into _userSettingsXml, and GetCustomConfigField looks values up there, so each step
 * needs the one before it. Any failure along the way ends the import silently.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace SELVILOR.Printer
{
    internal class CustomConfig
    {
        /// <summary>
        /// Two folders times three file names give six candidate paths, searched folder by folder:
        /// all three names under "Print Driver" come before any under "PrintDriver".
        /// </summary>
        public static readonly string[] CUSTOM_USER_CONFIG_LOCALAPPDATA_FOLDER = new string[] { "Print Driver", "PrintDriver" };
        public static readonly string[] CUSTOM_USER_CONFIG_LOCALAPPDATA_FILE = new string[] { "user.config", "app.config", "config.xml" };

        Configuration _customConfig;
        List<XElement> _userSettingsXml;

        string[] GetPossibleConfigFilePaths()
        {
            var appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            return CUSTOM_USER_CONFIG_LOCALAPPDATA_FOLDER.SelectMany(folder => GetPossibleConfigFilePaths(Path.Combine(appDataFolder, folder))).ToArray();
        }

        string[] GetPossibleConfigFilePaths(string configFolder)
        {
            return CUSTOM_USER_CONFIG_LOCALAPPDATA_FILE.Select(fileName => Path.Combine(configFolder, fileName)).ToArray();
        }

        bool SetCustomConfiguration(string[] possiblePaths)
        {
            // The first path that exists and opens as a configuration wins; a file that throws
            // while opening is skipped and the next path is tried.
            foreach (var possiblePath in possiblePaths)
            {
                if (!File.Exists(possiblePath))
                    continue;
                try
                {
                    var customFilemap = new ExeConfigurationFileMap() { ExeConfigFilename = possiblePath };
                    _customConfig = ConfigurationManager.OpenMappedExeConfiguration(customFilemap, ConfigurationUserLevel.None);
                    return true;
                }
                catch { }
            }
            return false;
        }

        bool SetupXml()
        {
            if (_customConfig == null)
                return false;
            try
            {
                // A missing userSettings section throws on the next line and is caught as false;
                // all descendant setting elements are collected, whatever settings group they sit
                // in.
                var userSettings = _customConfig.GetSection("userSettings");
                var xml = XElement.Parse(userSettings.SectionInformation.GetRawXml());
                if (xml == null)
                    return false;

                _userSettingsXml = xml.Descendants("setting").ToList();
                return true;
            }
            catch
            {
                return false;
            }
        }

        string GetCustomConfigField(string fieldName)
        {
            if (_userSettingsXml == null)
                return null;
            // The first setting whose name attribute matches exactly, case-sensitively, and that
            // has a value element wins; null means not found.
            foreach (var setting in _userSettingsXml)
            {
                var name = setting.Attribute("name");
                if (name == null || name.Value != fieldName)
                    continue;
                var value = setting.Element("value");
                if (value == null)
                    continue;
                return value.Value;
            }
            return null;
        }

        public void UpdateFromCustomUserConfig(AppSettings appSettings)
        {
            var possiblePaths = GetPossibleConfigFilePaths();
            var ok = SetCustomConfiguration(possiblePaths);
            if (!ok)
                return;
            ok = SetupXml();
            if (!ok)
                return;
            try
            {
                var rawDebug = GetCustomConfigField("Debug");
                var rawAllowSaveTiff = GetCustomConfigField("AllowSaveTiff");
                var rawSendCompletionReport = GetCustomConfigField("SendCompletionReport");
                var rawDeleteFiles = GetCustomConfigField("DeleteFiles");
                var rawApiEndpoint = GetCustomConfigField("APIEndpoint");
                var rawUser = GetCustomConfigField("Setting1");
                var rawPass = GetCustomConfigField("Setting2");
                var rawProdId = GetCustomConfigField("Setting3");
                bool b;
                Guid id;
                bool? debug = null;
                // TryParse fails on null or on text other than true or false (any case), so
                // missing or malformed flags stay null.
                if (bool.TryParse(rawDebug, out b))
                    debug = b;
                bool? allowSaveTiff = null;
                if (bool.TryParse(rawAllowSaveTiff, out b))
                    allowSaveTiff = b;
                bool? sendCompletionReport = null;
                if (bool.TryParse(rawSendCompletionReport, out b))
                    sendCompletionReport = b;
                bool? deleteFiles = null;
                if (bool.TryParse(rawDeleteFiles, out b))
                    deleteFiles = b;
                string user, pass, prod;
                // Values under "Setting1", "Setting2" and "Setting3" are passed on as user,
                // password and product id after DecryptIfNeeded; its return value is ignored and
                // only the out value is used.
                AppSettings.DecryptIfNeeded(rawUser, out user);
                AppSettings.DecryptIfNeeded(rawPass, out pass);
                AppSettings.DecryptIfNeeded(rawProdId, out prod);
                Guid? prodId = null;
                if (Guid.TryParse(prod, out id))
                    prodId = id;
                // Blank strings and Guid.Empty are turned into null, the same value used above for
                // fields that were absent or could not be parsed.
                if (string.IsNullOrWhiteSpace(rawApiEndpoint))
                    rawApiEndpoint = null;
                if (string.IsNullOrWhiteSpace(user))
                    user = null;
                if (string.IsNullOrWhiteSpace(pass))
                    pass = null;
                if(prodId == Guid.Empty)
                    prodId = null;
                appSettings.SaveAllSettings(user, pass, prodId, sendCompletionReport, debug, allowSaveTiff, deleteFiles, null, rawApiEndpoint, null);
                // Every candidate path is deleted, not just the one read, so the import runs once;
                // delete errors are ignored, and if anything above throws the files stay in place.
                foreach(var possiblePath in possiblePaths)
                {
                    if (File.Exists(possiblePath))
                    {
                        try { File.Delete(possiblePath); } catch { }
                    }
                }
            }
            catch(Exception) { }
        }
    }
}
