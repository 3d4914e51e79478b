/*
 * Binding converter that returns non-empty values unchanged and replaces null or empty ones with
 * the display name of the context's current info bureau actor. That name is looked up once per
 * converter instance and then cached; ConvertBack is not supported.
 */
using OBVATO.Core.DataObjects;
using System;
using System.Windows.Data;

namespace OBVATO.Business.UI
{
    public class ContentLibraryConverter : IValueConverter
    {
        private string m_DefaultValue;
        private Context m_Context;

        public ContentLibraryConverter(Context context)
        {
            m_Context = context;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any object whose ToString() is empty also gets the default, not only null and empty
            // strings.
            if (value == null || value.ToString() == "")
            {
                return DefaultValue;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private string DefaultValue
        {
            get
            {
                if (m_DefaultValue == null)
                {
                    // The cache is set to "" before the lookup, so with no current bureau "" is
                    // cached and GetCurrentInfoBureau is not called again.
                    m_DefaultValue = "";

                    // Retrieve the current Infobureau
                    InfoBureau BurCourant = m_Context.GetCurrentInfoBureau();

                    if (BurCourant != null)
                    {
                        m_DefaultValue = BurCourant.ActorRef.DisplayName;
                    }
                }

                return m_DefaultValue;
            }
        }

    }
}
