/*
 * Turns an enum value into display text. ActorType and Gender members map to localized UIStrings
 * titles, and their unlisted members give an empty string. Other enums use the member field's
 * DescriptionAttribute text, or the member name when that attribute is absent or its text is
 * empty. Non-enum values, including null, give an empty string.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Converts an Enum object to a string
    /// </summary>
    public class JCEnumConverter : JCBaseConverter
    {
        /// <inheritdoc />
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Enum)
            {
                if (value is ActorType)
                {
                    switch ((ActorType)value)
                    {
                        case ActorType.Physical:
                            return UIStrings.PhysicalActorTitle;
                        case ActorType.Moral:
                            return UIStrings.MoralActorTitle;
                        default:
                            return string.Empty;
                    }
                }

                if (value is Gender)
                {
                    switch ((Gender)value)
                    {
                        case Gender.Male:
                            return UIStrings.GenderMale;

                        case Gender.Female:
                            return UIStrings.GenderFemale;

                        default:
                            return string.Empty;
                    }
                }

                // generic approach
                FieldInfo info = value.GetType().GetField(value.ToString());
                if (info != null)
                {
                    // Only attributes declared directly on the field are read, since inherit is
                    // false, and the first DescriptionAttribute found is used.
                    DescriptionAttribute customAttribute = info.GetCustomAttributes(false).FirstOrDefault(x => x is DescriptionAttribute) as DescriptionAttribute;
                    if (customAttribute == null || string.IsNullOrEmpty(customAttribute.Description))
                    {
                        return value.ToString();
                    }

                    return customAttribute.Description;
                }
            }

            return string.Empty;
        }

        /// <inheritdoc />
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("Cannot convert back!");
        }
    }
}
