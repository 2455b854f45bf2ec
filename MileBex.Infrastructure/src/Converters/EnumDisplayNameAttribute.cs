/*
 * Declares an attribute that attaches a display name to a field, such as an enum member, at most
 * once per field.
 */
using System;

namespace MileBex.Infrastructure.Converters
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class EnumDisplayNameAttribute : Attribute
    {
        public EnumDisplayNameAttribute(string displayName)
        {
            this.DisplayName = displayName;
        }

        public string DisplayName { get; set; }
    }
}
