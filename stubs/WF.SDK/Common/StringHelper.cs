// Part of the stand-in for the outside fax SDK (WF.SDK).
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace WF.SDK.Common
{
    /// <summary>
    /// The characters GenerateRandomString draws from.
    /// </summary>
    public enum GenerationStyle
    {
        /// <summary>a-z and A-Z</summary>
        Alpha,
        /// <summary>a-z, A-Z and 0-9</summary>
        AlphaNumeric
    }

    /// <summary>
    /// The outcome of a check: Result, and when the check failed, an Exception whose message says
    /// why.
    /// </summary>
    public class FCResult<T>
    {
        public T Result { get; set; }
        public Exception Exception { get; set; }
    }

    public static class StringHelper
    {
        private const string Letters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private const string Digits = "0123456789";

        public static string GenerateRandomString(int length, GenerationStyle style)
        {
            string chars = style == GenerationStyle.AlphaNumeric ? Letters + Digits : Letters;
            var bytes = new byte[length * 4];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
            }

            var sb = new StringBuilder(length);
            for (int i = 0; i < length; i++)
            {
                uint n = BitConverter.ToUInt32(bytes, i * 4);
                sb.Append(chars[(int)(n % (uint)chars.Length)]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Only the digits of the text; "" for null.
        /// </summary>
        public static string StripNonNumeric(string text)
        {
            if (text == null)
                return "";
            return new string(text.Where(c => c >= '0' && c <= '9').ToArray());
        }

        /// <summary>
        /// A North American number (10 digits, or 11 with a leading 1, once the other characters
        /// are dropped) written as "(NPA) NXX-XXXX", or "NPA-NXX-XXXX" without parentheses, with
        /// "+1 " in front when includeCountryCode is set. Any other text comes back trimmed but
        /// otherwise as it is, and blank text gives emptyValue.
        /// </summary>
        public static string GetDisplayPhoneNumber(string number, bool useParentheses, bool includeCountryCode, string emptyValue)
        {
            if (string.IsNullOrWhiteSpace(number))
                return emptyValue;

            string digits = StripNonNumeric(number);
            if (digits.Length == 11 && digits[0] == '1')
                digits = digits.Substring(1);
            if (digits.Length != 10)
                return number.Trim();

            string npa = digits.Substring(0, 3), nxx = digits.Substring(3, 3), line = digits.Substring(6);
            string text = useParentheses ? "(" + npa + ") " + nxx + "-" + line : npa + "-" + nxx + "-" + line;
            return includeCountryCode ? "+1 " + text : text;
        }

        /// <summary>
        /// Whether the text is a North American number: 10 digits, or 11 with a leading 1, once
        /// the other characters are dropped, and neither the area code (NPA) nor the exchange (NXX)
        /// starting with 0 or 1. On failure, Exception says what is wrong.
        /// </summary>
        public static FCResult<bool> CheckNpaNxxNumberStrict(string number)
        {
            string digits = StripNonNumeric(number);
            if (digits.Length == 11 && digits[0] == '1')
                digits = digits.Substring(1);

            string problem = null;
            if (digits.Length == 0)
                problem = "Enter a fax number.";
            else if (digits.Length != 10)
                problem = "The fax number must have 10 digits, or 11 starting with 1; it has " + StripNonNumeric(number).Length + ".";
            else if (digits[0] == '0' || digits[0] == '1')
                problem = "The area code (" + digits.Substring(0, 3) + ") cannot start with 0 or 1.";
            else if (digits[3] == '0' || digits[3] == '1')
                problem = "The exchange (" + digits.Substring(3, 3) + ") cannot start with 0 or 1.";

            if (problem != null)
                return new FCResult<bool> { Result = false, Exception = new FormatException(problem) };
            return new FCResult<bool> { Result = true };
        }
    }
}
