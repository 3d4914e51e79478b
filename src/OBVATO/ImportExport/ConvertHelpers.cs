/*
 * Gives the import/export code one entry point for conversions. The factory registered for a data
 * contract type is found in the shared ConverterFactories registry, and a new converter is created
 * from it for each call. The collection helpers build on the single-item conversions. On import
 * they decide whether each result is added or saved; on export they skip items that convert to
 * null. The remaining helpers map localizable strings between their data contract and business
 * forms, attach notifications, and parse id strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.DataContracts;
using OBVATO.ImportExport.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.ImportExport
{
    public static class ConvertHelpers
    {
        /// <summary>
        /// Convert DCItem to BOitem
        /// </summary>
        public static BusinessObject Convert(IDCObject dataContract, BusinessObject parent, ConverterContext context)
        {
            // The factory is chosen by the runtime type of the data contract; an unregistered type
            // returns null instead of failing.
            IConverterFactory factory = Singleton<ConverterFactories>.Instance.Get(dataContract.GetType());
            if (factory == null)
            {
                return null;
            }

            IObjectConverter converter = factory.Create(context);
            return converter.Convert(dataContract, parent);
        }

        /// <summary>
        /// Convert BOItem to DCItem
        /// </summary>
        public static IDCObject Convert<T>(BusinessObject businessObject, ConverterContext context) where T : IDCObject
        {
            return Convert(businessObject, typeof(T), context);
        }

        /// <summary>
        /// Convert BOItem to DCItem
        /// </summary>
        public static IDCObject Convert(BusinessObject businessObject, Type dataContractType, ConverterContext context)
        {
            IConverterFactory factory = Singleton<ConverterFactories>.Instance.Get(dataContractType);
            if (factory == null)
            {
                return null;
            }

            IObjectConverter converter = factory.Create(context);
            return converter.Convert(businessObject);
        }

        /// <summary>
        /// Convert Collection of DCObjects to Collection of BusinessObjects
        /// </summary>
        public static void Convert(IList dcCollection, IList boCollection, BusinessObject parent, ConverterContext context)
        {
            if (dcCollection != null)
            {
                foreach (IDCObject dcItem in dcCollection)
                {
                    BusinessObject businessObject = Convert(dcItem, parent, context);
                    if (businessObject != null && businessObject.IsValid())
                    {
                        // Objects with Id 0, or every object when MarkAllAsNew is set, go into the
                        // collection; existing ones are saved at once only when dirty, and null or
                        // invalid results are dropped without notice.
                        if (businessObject.Id == 0 || context.MarkAllAsNew)
                        {
                            boCollection.Add(businessObject);
                        }
                        else if (businessObject.IsDirty)
                        {
                            businessObject.Save();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Convert a Collection of Business Objects to a Collection of DataContract
        /// </summary>
        public static List<T> Convert<T>(IBusinessObjectCollection collection, ConverterContext context) where T: IDCObject
        {
            List<T> result = null;
            // An empty collection returns null rather than an empty list, so callers must check
            // for null.
            if (collection.Count == 0)
            {
                return null;
            }

            result = new List<T>();
            IList list = collection as IList;
            foreach (BusinessObject item in list)
            {
                // Every item is converted with the factory registered for T, not for the item's
                // own type, and items whose conversion returns null are left out.
                T resultItem = (T)Convert(item, typeof(T), context);
                if (resultItem != null)
                {
                    result.Add(resultItem);
                }
            }

            return result;
         }

        /// <summary>
        /// Convert a DCLocalizableString to a BOLocalizableString
        /// </summary>
        public static LocalizableString ConvertLocalizableString(DCLocalizableString localizableString, string listTypeName, Context context)
        {
            if (string.IsNullOrEmpty(localizableString.ValueFR) && string.IsNullOrEmpty(localizableString.ValueEN))
            {
                return null;
            }

            // An existing list entry is looked up first by its English value, then by its French
            // one, so a match in either language is reused instead of creating a duplicate.
            LocalizableString listItem = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(listTypeName,localizableString.ValueEN,new CultureInfo("en"),context);
            if (listItem == null)
                listItem = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(listTypeName, localizableString.ValueFR, new CultureInfo("fr"), context);

            if(listItem != null)
            {
                return listItem;
            }

            Dictionary<string, string> values = new Dictionary<string, string>();
            // A missing language is filled from the other one, so the new entry always has both
            // keys; for example an empty FR and an EN of "Manager" stores both fr and en as
            // "Manager".
            if (!string.IsNullOrEmpty(localizableString.ValueFR))
            {
                values.Add("fr", localizableString.ValueFR);
            }
            else
            {
                values.Add("fr", localizableString.ValueEN);
            }

            if (!string.IsNullOrEmpty(localizableString.ValueEN))
            {
                values.Add("en", localizableString.ValueEN);
            }
            else
            {
                values.Add("en", localizableString.ValueFR);
            }

            return Singleton<LocalizableStringManager>.Instance.CreateLocalisableString(listTypeName, values, context, false, 0, 0);
        }

        /// <summary>
        /// Convert a BOLocalizableString to a DCLocalizableString
        /// </summary>
        public static DCLocalizableString ConvertLocalizableString(LocalizableString localizableString)
        {
            if (localizableString == null)
            {
                return null;
            }
            DCLocalizableString result = new DCLocalizableString();
            result.ValueEN = localizableString["en"];
            result.ValueFR = localizableString["fr"];
            return result;
        }

        public static LocalizableString ConvertLocalizableString(int systemId, string listTypeName, Context context)
        {
            LocalizableString listItem = null;
            // Looks the entry up by its system id within the named list rather than by its text.
            listItem = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(listTypeName, systemId, context, true);

            return listItem;
        }

        public static void AddNotification(BusinessObject businessObject, NotificationLevel level, string message, params string[] parameters)
        {
            Notification notification = new Notification(businessObject.Context);
            // The message is a composite format string filled from the parameters; for example
            // "{0} is missing" with "Name" gives "Name is missing".
            notification.Message = string.Format(message, parameters);
            notification.Level = level;
            // Only Info, Warning and Error get a title; any other level leaves the title unset.
            switch (level)
            {
                case NotificationLevel.Info:
                    notification.Title = ImportExportStrings.NotificationInfoTitle;
                    break;
                case NotificationLevel.Warning:
                    notification.Title = ImportExportStrings.NotificationWarningTitle;
                    break;
                case NotificationLevel.Error:
                    notification.Title = ImportExportStrings.NotificationErrorTitle;
                    break;
            }
                

            businessObject.Notifications.Add(notification);
        }

        /// <summary>
        /// Text that is null, not numeric or out of int range gives 0, because TryParse sets its
        /// out value to 0 on failure; "42" gives 42 and "abc" gives 0, which callers treat as no
        /// id.
        /// </summary>
        public static int ToBOId(this string idString)
        {
            int boId = 0;
            int.TryParse(idString, out boId);

            return boId;
        }
    }
}
