using System.Text.RegularExpressions;

namespace BulletOnRails4NET
{
    public static class StringUtils
    {
        /// <summary>
        /// A property name as a person reads it: "ClubberId" gives "Clubber Id".
        /// </summary>
        public static string HumanizeString(string name)
        {
            return Regex.Replace(name, "(?<=[a-z0-9])(?=[A-Z])", " ");
        }

        public static bool IsBlank(string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }
    }
}
