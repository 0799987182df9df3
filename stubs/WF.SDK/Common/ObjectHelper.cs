// Part of the stand-in for the outside fax SDK (WF.SDK).
using System.Reflection;

namespace WF.SDK.Common
{
    public static class ObjectHelper
    {
        /// <summary>
        /// Reads a property or field of obj by name, public or not, declared on its type or a
        /// base type, through reflection. Gives defaultValue when obj is null, there is no such
        /// member, or its value is not a T.
        /// </summary>
        public static T GetMember<T>(object obj, string memberName, T defaultValue)
        {
            if (obj == null || string.IsNullOrEmpty(memberName))
                return defaultValue;

            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = obj.GetType(); type != null; type = type.BaseType)
            {
                var prop = type.GetProperty(memberName, flags);
                if (prop != null && prop.GetIndexParameters().Length == 0)
                    return AsT(prop.GetValue(obj, null), defaultValue);

                var field = type.GetField(memberName, flags);
                if (field != null)
                    return AsT(field.GetValue(obj), defaultValue);
            }
            return defaultValue;
        }

        private static T AsT<T>(object value, T defaultValue)
        {
            return value is T ? (T)value : defaultValue;
        }
    }
}
