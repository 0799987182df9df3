/*
 * Turns the label name stored in the resources into a Whitelabel enum value, then serves colors,
 * logos and the app name for that label. Each property builds a resource property name from the
 * current label and reads it from WhitelabelResources by reflection.
 */
using SELVILOR.Printer.Properties;
using System;
using System.Drawing;

namespace SELVILOR.Printer
{
    /// <summary>
    /// Every branding resource is looked up by a prefix plus the lower-cased label. For example, a
    /// label named allania reads "app_name_allania".
    /// </summary>
    public static class WhitelabelHelper
    {
        /// <summary>
        /// Must match a Whitelabel member name exactly, because Enum.Parse here is case-sensitive
        /// and throws otherwise.
        /// </summary>
        public static string WhitelabelName => WhitelabelResources.whitelabel_name;
        public static Whitelabel Whitelabel;

        /// <summary>
        /// Setup runs once on first use of the class; an exception here surfaces as a
        /// TypeInitializationException.
        /// </summary>
        static WhitelabelHelper()
        {
            Setup();
        }

        public static void Setup()
        {
            // call this any time you update the white label setting to update your app_name, main_logo, logo, default_api, accent colors, etc.
            Whitelabel = (Whitelabel)Enum.Parse(typeof(Whitelabel), WhitelabelName);
        }

        /// <summary>
        /// Looks up a static property of WhitelabelResources by name and returns default(T), null
        /// for these reference types, when none exists.
        /// </summary>
        private static T GetResource<T>(string propName)
        {
            var prop = typeof(WhitelabelResources).GetProperty(propName, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);

            if (prop == null)
            {
                return default(T);
            }

            // A value of another type than T makes this cast throw.
            return (T)prop.GetValue(null, null);
        }

        private static string GetName()
        {
            return Whitelabel.ToString().ToLower();
        }

        #region common whitelabel

        public static Color AccentColorPrimary
        {
            get
            {
                // Colors are stored as hex without '#', so "1A2B3C" is read as "#1A2B3C".
                var hex = GetResource<string>("accent_color_main_" + GetName());
                return ColorTranslator.FromHtml("#" + hex);
            }
        }

        public static Color AccentColorSecondary
        {
            get
            {
                var hex = GetResource<string>("accent_color_secondary_" + GetName());
                return ColorTranslator.FromHtml("#" + hex);
            }
        }

        public static Bitmap MainLogo
        {
            get
            {
                return GetResource<Bitmap>("main_logo_" + GetName());
            }
        }

        public static Icon Logo
        {
            get
            {
                return GetResource<Icon>("logo_" + GetName());
            }
        }

        public static string AppName
        {
            get
            {
                return GetResource<string>("app_name_" + GetName());
            }
        }

        #endregion
    }
}
