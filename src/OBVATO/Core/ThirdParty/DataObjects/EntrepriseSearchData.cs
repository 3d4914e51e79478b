/*
 * Extends the corporate request with the fields of an entreprise search: the searched name and a
 * specific search type. Both are kept in a JCEntrepriseSearchBaseMetaData object stored in the
 * Data slot of the base request metadata. Their setters notify changes the same way the base class
 * does.
 */
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Events;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    public class EntrepriseSearchData : CorpoRequestData
    {
        #region Properties
        /// <summary>
        /// Maps fixed display labels to search types; it is a public instance field, so each object
        /// builds its own copy.
        /// </summary>
        public Dictionary <string, JCEntrepriseSearchTypeName> TypeNames = new Dictionary<string, JCEntrepriseSearchTypeName>
        {
            { "ONBIS Reports", JCEntrepriseSearchTypeName.ESCOBNISReport },
            { "Presearch", JCEntrepriseSearchTypeName.RENBEDORStaffAssisted },
            { "Corporate File", JCEntrepriseSearchTypeName.RENBEDORCorporateFile },
            { "Nationwide", JCEntrepriseSearchTypeName.RENBEDORNationwideNameValidation },
        };
        #endregion

        #region Constructors
        public EntrepriseSearchData(Context context = null) :
            this(0, context)
        {
        }

        public EntrepriseSearchData(int internalId, Context context = null) :
            base(internalId, context)
        {
        }

        public EntrepriseSearchData(JCAttributeCollection attributes, Context context = null) :
            base(attributes, context)
        {
        }
        #endregion

        public string SearchedName
        {
            get { return EntrepriseSearchMetaData.SearchedName; }
            set
            {
                if (EntrepriseSearchMetaData.SearchedName != value)
                {
                    EntrepriseSearchMetaData.SearchedName = value;
                    NotifyPropertyChanged("SearchedName");
                }
            }
        }

        public JCEntrepriseSearchTypeName SpecificType
        {
            // Parsing the int's string form yields the enum member with that numeric value.
            get { return (JCEntrepriseSearchTypeName)Enum.Parse(typeof(JCEntrepriseSearchTypeName), EntrepriseSearchMetaData.SpecificType.ToString()); }
            set
            {
                EntrepriseSearchMetaData.SpecificType = (int)value;
                NotifyPropertyChanged("SpecificType");
            }
        }

        private JCEntrepriseSearchBaseMetaData EntrepriseSearchMetaData
        {
            get
            {
                // Reads ObjectData directly rather than through MetaData, so if ObjectData is not
                // request metadata the cast gives null and reading Data throws
                // NullReferenceException; any other object in Data is replaced with an empty
                // entreprise search record.
                if (!((this.ObjectData as JCCorpoRequestBaseMetaData).Data is JCEntrepriseSearchBaseMetaData))
                {
                    (this.ObjectData as JCCorpoRequestBaseMetaData).Data = new JCEntrepriseSearchBaseMetaData();
                }
                return (this.ObjectData as JCCorpoRequestBaseMetaData).Data as JCEntrepriseSearchBaseMetaData;
            }
        }
    }
}
