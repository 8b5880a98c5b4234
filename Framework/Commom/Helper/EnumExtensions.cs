using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Commom.Helper
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The value's [Description] text, or its name when it has none. Where several names
        /// share the value, the description of any of them serves.
        /// </summary>
        public static string Description(this Enum value)
        {
            var described = value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(field => Equals(field.GetValue(null), value))
                .Select(field => field.GetCustomAttribute<DescriptionAttribute>()?.Description)
                .FirstOrDefault(text => text != null);
            return described ?? value.ToString();
        }
    }
}
