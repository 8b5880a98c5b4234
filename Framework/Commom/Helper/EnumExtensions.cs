using System;
using System.ComponentModel;
using System.Reflection;

namespace Commom.Helper
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The value's [Description] text, or its name when it has none.
        /// </summary>
        public static string Description(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
        }
    }
}
