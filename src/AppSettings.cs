/*
 * Reads and writes the application's persisted settings through Properties.Settings.Default. Each
 * getter falls back to a default when the stored value is empty or reading it throws. Setting1,
 * Setting2 and Setting3 are stored encrypted with StringCrypto. Their getters pass them through
 * DecryptIfNeeded; a value that will not decrypt is returned as stored and raises NeedEncrypted,
 * so a caller can write it back encrypted. SaveAllSettings is the single write path: a null
 * argument leaves that setting untouched, and one Save call ends it. SaveUserSettings and
 * SaveAdvancedSettings forward to it with the other group of arguments set to null.
 */
using System;
using System.Collections.Generic;
using WF.SDK.Common;

namespace SELVILOR.Printer
{
    public class AppSettings
    {
        /// <summary>
        /// Set to true by the User, Pass and ProdId getters whenever a stored value fails to
        /// decrypt. Nothing in this class clears it, so whoever re-saves the values must reset it;
        /// AppState does this after SaveUserSettings.
        /// </summary>
        public bool NeedEncrypted = false;

        public string User
        {
            get
            {
                try
                {
                    string str = Properties.Settings.Default.Setting1;
                    // An empty stored value yields the literal "None". SaveAllSettings also treats
                    // "None" as a request to clear the setting, so it reads back the same way.
                    if (string.IsNullOrEmpty(str))
                        return "None";
                    String s;
                    // A value that does not decrypt, such as plain text entered straight into the
                    // config, comes back unchanged in s and marks this instance for re-encryption.
                    bool decrypted = AppSettings.DecryptIfNeeded(str, out s);
                    if (!decrypted)
                        NeedEncrypted = true;
                    return s;
                }
                catch
                {
                    // Any exception from reading the setting or from decryption also maps to
                    // "None".
                    return "None";
                }
            }
        }

        public string Pass
        {
            get
            {
                try
                {
                    string str = Properties.Settings.Default.Setting2;
                    // Same handling as User: empty gives "None", and undecryptable text is
                    // returned as stored and raises NeedEncrypted.
                    if (string.IsNullOrEmpty(str))
                        return "None";
                    string s;
                    bool decrypted = AppSettings.DecryptIfNeeded(str, out s);
                    if (!decrypted)
                        NeedEncrypted = true;
                    return s;
                }
                catch
                {
                    return "None";
                }
            }
        }

        public Guid ProdId
        {
            get
            {
                try
                {
                    string str = Properties.Settings.Default.Setting3;
                    // Guid.Empty stands for no value; SaveAllSettings stores null when given
                    // Guid.Empty.
                    if (string.IsNullOrEmpty(str))
                        return Guid.Empty;
                    Guid id = Guid.Empty;
                    string parse;
                    bool decrypted = AppSettings.DecryptIfNeeded(str, out parse);
                    if (!decrypted)
                        NeedEncrypted = true;
                    // The TryParse result is not checked: if the text is not a GUID, TryParse
                    // leaves id as Guid.Empty, which is what gets returned.
                    Guid.TryParse(parse, out id);
                    return id;
                }
                catch {
                    return Guid.Empty;
                }
            }
        }

        /// <summary>
        /// This and the boolean settings below return false when reading the setting throws.
        /// </summary>
        public bool SendCompletionReport
        {
            get
            {
                try
                {
                    return Properties.Settings.Default.SendCompletionReport;
                }
                catch
                {
                    return false;
                }
            }
        }

        public bool Debug
        {
            get
            {
                try
                {
                    return Properties.Settings.Default.Debug;
                }
                catch
                {
                    return false;
                }
            }
        }

        public bool AllowSaveTiff
        {
            get
            {
                try
                {
                    return Properties.Settings.Default.AllowSaveTiff;
                }
                catch
                {
                    return false;
                }
            }
        }

        public bool DeleteFiles
        {
            get
            {
                try
                {
                    return Properties.Settings.Default.DeleteFiles;
                }
                catch
                {
                    return false;
                }
            }
        }

        public bool HideUpdate
        {
            get
            {
                try
                {
                    return Properties.Settings.Default.HideUpdate;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Falls back to "json" when the setting is empty or unreadable. AppState appends this
        /// value as the last segment of RestUrlTemplate.
        /// </summary>
        public string APIEncoding
        {
            get
            {
                try
                {
                    if (String.IsNullOrEmpty((Properties.Settings.Default.APIEncoding)))
                    {
                        return "json";
                    }
                    else
                    {
                        return Properties.Settings.Default.APIEncoding;
                    }
                }
                catch
                {
                    return "json";
                }
            }
        }
            
        /// <summary>
        /// Falls back to the built-in endpoint when the setting is empty or reading it fails. A
        /// stored value is returned as is; SaveAllSettings trims it before storing.
        /// </summary>
        public string APIEndpoint
        {
            get
            {
                try
                {
                    if (String.IsNullOrEmpty((Properties.Settings.Default.APIEndpoint)))
                    {
                        return "https://api.cloudfax.example/";
                    }
                    else
                    {
                        return Properties.Settings.Default.APIEndpoint;
                    }
                }
                catch
                {
                    return "https://api.cloudfax.example/";
                }
            }
        }

        /// <summary>
        /// Not backed by the settings store; the value comes straight from WhitelabelHelper.
        /// </summary>
        public string WLName
        {
            get
            {
                return WhitelabelHelper.WhitelabelName;
            }
        }

        public VPDMessageType VPDMessageType
        {
            get
            {
                try
                {
                    if (String.IsNullOrEmpty((Properties.Settings.Default.VPDMessageType)))
                    {
                        return VPDMessageType.WmCopyData;
                    }
                    else
                    {
                        // Enum.Parse is case-sensitive and throws on an unknown name. The catch
                        // below turns that into WmCopyData, just as for an empty setting.
                        return (VPDMessageType)Enum.Parse(typeof(VPDMessageType), Properties.Settings.Default.VPDMessageType);
                    }
                }
                catch
                {
                    return VPDMessageType.WmCopyData;
                }
            }
        }

        /// <summary>
        /// Returns true with the decrypted plain text when StringCrypto can decrypt the input.
        /// Otherwise it returns false and hands back the input unchanged. Null, empty and
        /// whitespace-only strings are never passed to decryption and always take the false path.
        /// </summary>
        public static bool DecryptIfNeeded(string maybeEncrypted, out string value)
        {
            System.Security.SecureString ss;
            if (!string.IsNullOrWhiteSpace(maybeEncrypted) &&
               WF.SDK.Common.StringCrypto.TryDecryptString(maybeEncrypted, out ss))
            {
                value = WF.SDK.Common.StringCrypto.ToInsecureString(ss);
                return true;
            }

            value = maybeEncrypted;
            return false;
        }

        /// <summary>
        /// For user and pass, blank text or "none" in any letter case clears the setting; any other
        /// value is encrypted before storing. For prodId, Guid.Empty clears the setting and any
        /// other GUID is stored encrypted as text. Endpoint and encoding change only when they
        /// contain non-whitespace text, so this method cannot clear them.
        /// </summary>
        public void SaveAllSettings(string user, string pass, Guid? prodId, bool? sendCompletionReport, bool? debug, bool? allowSaveTiff, bool? deleteFiles, bool? hideUpdate, string endpoint, string encoding)
        {
            if (user == null)
            {
                // do nothing
            }
            else if (user.Trim() == "" || user.ToLower() == "none")
            {
                // The "none" test is not trimmed, so " none " fails it and is encrypted and stored
                // as text, while "NONE" clears the setting.
                Properties.Settings.Default.Setting1 = null;
            }
            else
            {
                // Converted to a SecureString first because EncryptString takes one; the stored
                // result is the encrypted string.
                Properties.Settings.Default.Setting1 = StringCrypto.EncryptString(StringCrypto.ToSecureString(user));
            }

            if(pass == null)
            {
                // do nothing
            }
            else if (pass.Trim() == "" || pass.ToLower() == "none")
            {
                Properties.Settings.Default.Setting2 = null;
            }
            else
            {
                Properties.Settings.Default.Setting2 = StringCrypto.EncryptString(StringCrypto.ToSecureString(pass));
            }

            if(prodId == null)
            {
                // do nothing
            }
            else if (prodId.GetValueOrDefault() == Guid.Empty)
            {
                Properties.Settings.Default.Setting3 = null;
            }
            else {
                // ToString on the nullable gives the GUID's default hyphenated form, which the
                // ProdId getter parses back.
                Properties.Settings.Default.Setting3 = StringCrypto.EncryptString(StringCrypto.ToSecureString(prodId.ToString()));
            }

            if (sendCompletionReport != null)
            {
                Properties.Settings.Default.SendCompletionReport = sendCompletionReport.GetValueOrDefault();
            }

            if (debug != null)
            {
                Properties.Settings.Default.Debug = debug.GetValueOrDefault();
            }

            if (allowSaveTiff != null)
            {
                Properties.Settings.Default.AllowSaveTiff = allowSaveTiff.GetValueOrDefault();
            }

            if (deleteFiles != null)
            {
                Properties.Settings.Default.DeleteFiles = deleteFiles.GetValueOrDefault();
            }

            if (hideUpdate != null)
            {
                Properties.Settings.Default.HideUpdate = hideUpdate.GetValueOrDefault();
            }

            // The second check rejects whitespace-only input; what gets stored is the trimmed
            // value.
            if (!String.IsNullOrEmpty(encoding) && !String.IsNullOrEmpty(encoding.Trim()) )
            {
                Properties.Settings.Default.APIEncoding = encoding.Trim();
            }

            if (!String.IsNullOrEmpty(endpoint) && !String.IsNullOrEmpty(endpoint.Trim()))
            {
                Properties.Settings.Default.APIEndpoint = endpoint.Trim();
            }

            // One Save persists every change made above; before this line the changes exist only
            // in the in-memory Properties.Settings.Default.
            Properties.Settings.Default.Save();
        }

        public void SaveUserSettings(string user, string pass, Guid? prodId, bool? sendCompletionReport)
        {
            // Passes null for the debug, TIFF, delete, update, endpoint and encoding arguments, so
            // those settings keep their current values.
            SaveAllSettings(user, pass, prodId, sendCompletionReport, null, null, null, null, null, null);
        }

        public void SaveAdvancedSettings(bool? debug, bool? allowSaveTiff, bool? deleteFiles, bool? hideUpdate, string endpoint, string encoding)
        {
            // Passes null for the credentials, product id and completion-report flag, so those
            // settings keep their current values.
            SaveAllSettings(null, null, null, null, debug, allowSaveTiff, deleteFiles, hideUpdate, endpoint, encoding);
        }

    }
}
