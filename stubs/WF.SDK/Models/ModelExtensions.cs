// Part of the stand-in for the outside fax SDK (WF.SDK).
namespace WF.SDK.Models
{
    public static class ModelExtensions
    {
        /// <summary>
        /// "First Last", trimmed; "" for null.
        /// </summary>
        public static string ToFullName(this Contact obj)
        {
            return obj == null ? "" : JoinName(obj.FirstName, obj.LastName);
        }

        public static string ToFullName(this User obj)
        {
            return obj == null ? "" : JoinName(obj.FirstName, obj.LastName);
        }

        /// <summary>
        /// The level as a person reads it, e.g. "Super User".
        /// </summary>
        public static string ToDisplayName(this UserRoleLevel level)
        {
            switch (level)
            {
                case UserRoleLevel.SuperUser:
                    return "Super User";
                case UserRoleLevel.Admin:
                    return "Administrator";
                default:
                    return level.ToString();
            }
        }

        private static string JoinName(string first, string last)
        {
            return ((first ?? "").Trim() + " " + (last ?? "").Trim()).Trim();
        }
    }
}
