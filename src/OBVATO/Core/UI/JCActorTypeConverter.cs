/*
 * Maps an ActorType to an integer for bindings: Physical gives 0, any other ActorType value gives
 * 1, and a value that is not an ActorType, including null, gives -1.
 */
using System;
using System.Globalization;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Converts an ActorType value to -1, 0 or 1
    /// </summary>
    public class JCActorTypeConverter : JCBaseConverter
    {
        /// <inheritdoc />
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ActorType)
            {
                // Moral and any other non-Physical member both fall to 1.
                return (ActorType)value == ActorType.Physical ? 0 : 1;
            }
            return -1;
        }

        /// <inheritdoc />
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
