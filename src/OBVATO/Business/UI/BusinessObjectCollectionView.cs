/*
 * Base for business collection views that expose collection-wide validation text to WPF through
 * IDataErrorInfo. Item modifications and collection changes raise change notifications for Error
 * and Warning, and an item modification may also re-run that item's validation. The text itself
 * comes from GetCollectionErrorMsg, which subclasses override; level 0 gives errors and level 1
 * gives warnings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    public abstract class BusinessObjectCollectionView : JCCollectionView, IDataErrorInfo
    {
        /// <summary>
        /// Guards UpdateCollectionItemValidation against nested calls. While it is true, any
        /// item-modified event raised from validation or from the notifications is ignored.
        /// </summary>
        protected bool OnCollectionItemModifiedReentry = false;

        public BusinessObjectCollectionView(IList collection, Context context = null, JCContainerManager containerManager = null) :
            base(collection, context, containerManager)
        {
        }

        protected override void OnCollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
        {
            base.OnCollectionItemModified(sender, e);
            UpdateCollectionItemValidation(e.ModifiedItem as BusinessObjectModel, e.PropertyName);
        }

        protected void UpdateCollectionItemValidation(BusinessObjectModel model, string property)
        {
            if (model != null && OnCollectionItemModifiedReentry == false)
            {
                // A null property name means the whole item changed. Otherwise, only properties
                // registered with the item's validation manager lead to revalidation and new
                // notifications.
                if (property == null || model.ValidationManager.GetRegisteredProperties().Contains(property))
                {
                    OnCollectionItemModifiedReentry = true;

                    // Model is changed. So, if errors are shown, they need to be updated
                    if (model != null && model.IsValidating == false && model.ValidateErrors)
                    {
                        // Re-validates only when errors are already being shown and no validation
                        // is in progress, so the displayed messages follow the edit.
                        model.IsValid();
                    }

                    NotifyPropertyChanged("Error");
                    NotifyPropertyChanged("Warning");

                    OnCollectionItemModifiedReentry = false;
                }
            }
        }

        protected override void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(sender, e);

            NotifyPropertyChanged("Error");
            NotifyPropertyChanged("Warning");
        }

        // gathers the combined error string for the objects collection
        protected virtual string GetCollectionErrorMsg(int errorLvl = 0)
        {
            return null;
        }

        public string Error
        {
            get
            {
                return GetCollectionErrorMsg(0);
            }
        }

        public string Warning
        {
            get
            {
                return GetCollectionErrorMsg(1);
            }
        }

        public string this[string columnName]
        {
            get
            {
                // Only the "Error" and "Warning" columns return text, prefixed with a marker: an
                // error message m becomes "_ERROR_: m". Any other column, or an empty message,
                // yields null, which means no error.
                if (columnName == "Error")
                {
                    string error = Error;
                    if (!string.IsNullOrEmpty(error))
                    {
                        return "_ERROR_: " + error;
                    }
                }
                else if (columnName == "Warning")
                {
                    string warning = Warning;
                    if (!string.IsNullOrEmpty(warning))
                    {
                        return "_WARNING_: " + warning;
                    }
                }

                return null;
            }
        }
    }
}
