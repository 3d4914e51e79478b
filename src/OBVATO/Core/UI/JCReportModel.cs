/*
 * Provides report-backed collection views. JCReportModel<T> passes its report to JCCollectionView
 * as the collection and loads it before opening the search window. It also supplies the row
 * identity and property ids that the base class and filters use. JCPhysicalActorReportModel
 * declares the columns and a property filter for physical actor rows. JCDateColumnDefinition
 * records which culture its dates use.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using System.Globalization;
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
    public class JCPhysicalActorReportModel : JCReportModel<PhysicalActorReport>
    {
        /// <summary>
        /// presetPropertySystemIds may be null and is passed unchanged to the property filter.
        /// </summary>
        public JCPhysicalActorReportModel(PhysicalActorReport report, IEnumerable<int> presetPropertySystemIds = null)
            : base(report)
        {
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.PhysicalActorReportLastNameColumn, "LastName", true));
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.PhysicalActorReportFirstNameColumn, "FirstName", true));
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.PhysicalActorReportTitleColumn, "Title", true));
            ColumnDefinitions.Add(new JCArrayColumnDefinition(UIStrings.PhysicalActorReportPhonesColumn, "Phones", true));
            ColumnDefinitions.Add(new JCArrayColumnDefinition(UIStrings.PhysicalActorReportEmailsColumn, "Emails", true));
            ColumnDefinitions.Add(new JCArrayColumnDefinition(UIStrings.PhysicalActorReportAddressesColumn, "Addresses", true));
            ColumnDefinitions.Add(new JCArrayColumnDefinition(UIStrings.PhysicalActorReportNumberIdsColumn, "NumberIds", true));
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.PhysicalActorReportGenderColumn, "Gender", true, true));
            // The date column receives Context so it can take the date culture from it.
            ColumnDefinitions.Add(new JCDateColumnDefinition(UIStrings.PhysicalActorReportBirthDateColumn, "BirthDate", Context,true));
            ColumnDefinitions.Add(new JCArrayColumnDefinition(UIStrings.KeywordsTitle, "Keywords", true, true));
            // Built with defaults, so the Id column is not filterable.
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.PhysicalActorReportIdColumn, "Id"));
            InitializeCustomFilters(typeof(PhysicalActorReportItem));

            // The property filter lists the property definitions for PhysicalActor in this Context
            // and reads each row's property ids through GetPropertiesFunction.
            JCBOPropertyFilter propertyFilter = new JCBOPropertyFilter(UIStrings.PropertiesTitle, DataObjects.BusinessObjectPropertyDefCollection.Get(typeof(PhysicalActor), Context), presetPropertySystemIds, GetPropertiesFunction);
            CustomFilters.Add(propertyFilter);
        }
    }

    /// <summary>
    /// The report is cast to IList in the constructor and in Find, so T must also implement IList
    /// at runtime.
    /// </summary>
    public abstract class JCReportModel<T> : JCCollectionView where T : IBaseReport
    {
        public JCReportModel(T report)
            : base((IList)report, null, null, false)
        {
        }

        /// <summary>
        /// The report is loaded before the search window opens. The as-cast gives null when DoFind
        /// returns nothing or a different type.
        /// </summary>
        public BaseReportItem Find(Window parentWindow, JCCoreWindow newWindow)
        {
            ((IBaseReport)Collection).Load(null, 0, 0);
            return DoFind(parentWindow, newWindow) as BaseReportItem;
        }

        /// <summary>
        /// Rows are identified by their report Id.
        /// </summary>
        protected override object GetId(object item)
        {
            return ((BaseReportItem)item).Id;
        }

        protected IEnumerable<int> GetPropertiesFunction(object item)
        {
            return ((BaseReportItem)item).Properties;
        }
    }

     public class JCDateColumnDefinition : JCColumnDefinition
    {
        private CultureInfo m_dateCultureInfo;

        /// <summary>
        /// Dates use the Context's culture, falling back to CurrentUICulture when no context is
        /// given.
        /// </summary>
        public JCDateColumnDefinition(string name, string bindingName, Context context, bool canBeFiltered = false, bool isCustomFilter = false)
            : base(name, bindingName, ColumnType.Date, canBeFiltered, isCustomFilter, new JCDateConverter(), context)
        {
            if (context != null)
                m_dateCultureInfo = context.Culture;
            else
                m_dateCultureInfo = CultureInfo.CurrentUICulture;
        }

        public CultureInfo DateCultureInfo
        {
            get { return m_dateCultureInfo; }
        }
    }
}
