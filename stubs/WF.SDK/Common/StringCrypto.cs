// Part of the stand-in for the outside fax SDK (WF.SDK).
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace WF.SDK.Common
{
    /// <summary>
    /// Keeps short secrets (user name, password) encrypted for the current user of this machine:
    /// base64 of the text's UTF-8 bytes protected with ProtectedData, scope CurrentUser.
    /// </summary>
    public static class StringCrypto
    {
        private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("WF.SDK.Common.StringCrypto");

        public static string EncryptString(SecureString input)
        {
            byte[] plain = Encoding.UTF8.GetBytes(ToInsecureString(input));
            byte[] cipher = ProtectedData.Protect(plain, Entropy, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(cipher);
        }

        /// <summary>
        /// False, with result null, for text that is not something EncryptString made for this
        /// user (plain text included). Never throws.
        /// </summary>
        public static bool TryDecryptString(string encryptedData, out SecureString result)
        {
            result = null;
            try
            {
                byte[] cipher = Convert.FromBase64String(encryptedData);
                byte[] plain = ProtectedData.Unprotect(cipher, Entropy, DataProtectionScope.CurrentUser);
                result = ToSecureString(Encoding.UTF8.GetString(plain));
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static SecureString ToSecureString(string input)
        {
            var secure = new SecureString();
            foreach (char c in input ?? "")
                secure.AppendChar(c);
            secure.MakeReadOnly();
            return secure;
        }

        public static string ToInsecureString(SecureString input)
        {
            if (input == null)
                return "";
            IntPtr ptr = Marshal.SecureStringToBSTR(input);
            try
            {
                return Marshal.PtrToStringBSTR(ptr);
            }
            finally
            {
                Marshal.ZeroFreeBSTR(ptr);
            }
        }
    }
}
