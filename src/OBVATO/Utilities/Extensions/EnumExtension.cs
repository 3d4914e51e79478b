/*
 * Returns the text of an enum value's DescriptionAttribute, falling back to the member name when
 * the attribute is absent or empty.
 */
using System;
using System.Linq;
using System.Reflection;

namespace OBVATO.Utilities.Extensions
{
	public static class EnumExtension
    {
        public static string GetEnumDescription(this Enum enumaration)
        {
            FieldInfo fieldInfo = enumaration.GetType().GetField(enumaration.ToString());
            // GetField finds nothing when the value is not a single named member, such as an
            // undefined number or a flags combination like "A, B".
            if (fieldInfo != null)
            {
                var attr = fieldInfo.GetCustomAttributes(false).FirstOrDefault(x => x is System.ComponentModel.DescriptionAttribute) as System.ComponentModel.DescriptionAttribute;
                if (attr == null || string.IsNullOrEmpty(attr.Description))
                    return enumaration.ToString();
                else
                    return attr.Description;
            }

            return string.Empty;
        }
    }
}
