using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using MileBex.Infrastructure.Converters;

namespace MileBex.Modules.Telegrams.Converters
{
    /// <summary>
    /// Shows an enum member by its EnumDisplayName, or by its name when it has none.
    /// </summary>
    public class EnumTypeConverter : EnumConverter
    {
        public EnumTypeConverter(Type type)
            : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only string output is handled here; every other conversion goes to EnumConverter.
            if (destinationType == typeof(string) && value != null)
            {
                // For a value with no matching field, such as an undefined number or a flags
                // combination, GetField returns null and the base converter is used.
                FieldInfo field = EnumType.GetField(value.ToString());
                EnumDisplayNameAttribute attribute = field == null ? null : field.GetCustomAttribute<EnumDisplayNameAttribute>();
                if (attribute != null)
                    return attribute.DisplayName;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
