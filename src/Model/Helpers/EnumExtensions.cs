/*
 * Returns an enum value's DescriptionAttribute text, falling back to its name.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace WeldaTix.Model.Helpers
{
    public static class EnumExtensions
    {
        public static string GetDescription(this Enum value)
        {
            // Zero, usually the default member, gives an empty string even when it has a
            // description.
            if (value == null || Convert.ToInt32(value) == 0)
            {
                return string.Empty;
            }

            // A value with no single named field, such as an undefined 7, returns its ToString
            // text, here "7".
            var field = value.GetType().GetField(value.ToString());
            if (field == null)
            {
                return value.ToString();
            }

            var attribute = field.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? value.ToString();
        }
    }
}
