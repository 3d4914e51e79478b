using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using System;
using System.Windows;

namespace OBVATO.Business.UI
{
    /// <summary> Converti un objet Notification dans le support d'affichage demandé. </summary>
    public class JCNotificationRelatedObjectConverter : JCBaseConverter
    {

        private JCNotificationGestionModel m_CollectionModel;

        /// <summary> Creator pour utilisation dans les templates. </summary>
        public JCNotificationRelatedObjectConverter(JCNotificationGestionModel collectionModel)
        {
            m_CollectionModel = collectionModel;
        }

        /// <summary>
        /// Convertit une propriété du modéle en une valeur transmise vers la vue.
        /// </summary>
        /// <param name="value">
        /// Valeur de la propriété du modéle.
        /// </param>
        /// <param name="targetType">
        /// Type cible de la conversion.
        /// </param>
        /// <returns>
        /// Valeur à passer à la vue après conversion.
        /// </returns>
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not a Notification, including null, falls through to the empty
            // string, so a binding never receives null.
            OBVATO.Core.DataObjects.Notification notification = value as OBVATO.Core.DataObjects.Notification;
            // Without a collection model there is no way to resolve the related object, so the
            // converter yields an empty string instead of throwing.
            if (m_CollectionModel != null && notification != null)
            {
                BusinessObject obj = m_CollectionModel.GetRelatedObject(notification);
                // A notification whose related object cannot be resolved displays as an empty
                // string.
                if (obj == null)
                {
                    return string.Empty;
                }
                else
                {
                    return obj.ToString();
                }
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
