/*
 * Holds one text in French and English as a business object and exposes it through Value, which
 * picks the language from the current culture. Setting either language also raises a change notice
 * for Value, and string conversion, ToString and CompareTo all go through Value, so display and
 * sorting follow the current culture.
 */
using System;
using System.Globalization;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;

using OBVATO.Core.CRM.DataAccess;

namespace OBVATO.Core.CRM.DataObjects
{
    public class StringData : BusinessObject, IComparable
    {
        public StringData() : this(0){}
        public StringData(int internalId, Context context = null) : base(internalId, context)
        {
            // Only a fresh record with id 0 gets empty strings; loaded records keep their stored
            // text.
            if (Id == 0)
            {
                French = string.Empty;
                English = string.Empty;
            }
        }
        public StringData(JCAttributeCollection attributes, Context context = null) : base(attributes, context){}

        #region Framework private
        internal override DataAccessBase GetDAInstance()
        {
            return new DAStringData(Context.Storage);
        }
        #endregion

        /// <summary>
        /// Both language texts are kept; only the identity and tracking fields are cleared, and the
        /// copy is marked new.
        /// </summary>
        public StringData Clone()
        {
            var clone = new StringData(Attributes.Clone());
            clone.IsNew = true;
            clone.Attributes[StandardAttributes.Id] = 0;
            clone.Attributes[TrackingAttributes.DateCreated] = null;
            clone.Attributes[TrackingAttributes.CreatedBy] = null;
            clone.Attributes[TrackingAttributes.RowVersion] = null;
            clone.Attributes[TrackingAttributes.DateModified] = null;
            clone.Attributes[TrackingAttributes.ModifiedBy] = null;
            return clone;
        }

        public string French
        {
            get
            {
                return (string)Attributes[StringDataAttributes.French];
            }
            set
            {
                // Value is notified only when SetAttribute returns true, so anything bound to
                // Value refreshes along with French.
                if (SetAttribute(StringDataAttributes.French, value, "French"))
                    NotifyPropertyChanged("Value");
            }
        }
        public string English
        {
            get
            {
                return (string)Attributes[StringDataAttributes.English];
            }
            set
            {
                if (SetAttribute(StringDataAttributes.English, value, "English"))
                    NotifyPropertyChanged("Value");
            }
        }

        public string Value
        {
            get
            {
                // For example, fr-CA or fr-FR gives "fr" and reads French, while de-DE or en-US
                // reads English; null text becomes an empty string.
                if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "fr")
                    return French == null ? string.Empty : French;
                else
                    return English == null ? string.Empty : English;
            }
            set
            {
                // Writes through French or English for the current culture, which raise the Value
                // notice.
                if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "fr")
                    French = value;
                else
                    English = value;
            }
        }
        public static implicit operator string(StringData d)
        {
            return d.ToString();
        }
        public override string ToString()
        {
            return Value;
        }
        public int CompareTo(object obj)
        {
            // Both sides are compared as current-culture text, with obj turned into a string by
            // its own ToString.
            var v1 = ToString();
            var v2 = obj.ToString();
            return v1.CompareTo(v2);
        }
    }
}
