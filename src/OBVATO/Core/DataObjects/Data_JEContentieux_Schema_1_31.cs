/*
 * Migration step that resets default metadata on five legal systems and tidies the linked titles
 * of three legal forms. Legal systems with name system ids 8, 14, 15, 16 and 17 get metadata
 * rebuilt by BTCorpo.CreateDefaultLegalSystemMetadata. Legal form 6 then loses its second link to
 * title-and-function 7 when exactly two exist. Legal form 2 loses its first link to
 * title-and-function 2, and legal form 8 has its linked titles rebuilt by
 * Data_JEContentieux_Schema_1_0.InitializeLinkedTitles. A failed load or save ends the step with
 * its status.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    public sealed class Data_JEContentieux_Schema_1_31 : Schema
    {
        #region Private members

        private Logger m_logger = null;

        #endregion

        #region Constructor

        public Data_JEContentieux_Schema_1_31()
            : base("data_je_contentieux")
        {
            AddParent("Data_JEContentieux_Schema_1_30");
        }

        #endregion

        #region Schema override

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEContentieux_Schema_1_31(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            Context c = new Context() { Storage = storage, CurrentUserCode = "jcupdate", Mode = ContextMode.Migration };
            Status s = Status.Success;

            CorpoLegalSystemCollection systems = new CorpoLegalSystemCollection(c);
            // Sorted by ascending Id, so the systems are updated in that order.
            systems.SortDescriptor.Add(CorporateEntities.CorpoLegalSystem, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
            s = systems.Load();

            if (s != Status.Success)
            {
                return s;
            }

            foreach (CorpoLegalSystem item in systems.Where(x => x.Name.SystemId == 8 || x.Name.SystemId == 17 || x.Name.SystemId == 16 || x.Name.SystemId == 14 || x.Name.SystemId == 15))
            {
                // Existing metadata is replaced, not merged, with the defaults for the item's
                // system id, and the first failed save stops the step.
                item.Metadata = BTCorpo.CreateDefaultLegalSystemMetadata(item.Name.SystemId);
                s = item.Save();

                if (s != Status.Success)
                {
                    return s;
                }
            }

            LegalFormCollection lfCollection = new LegalFormCollection(c);
            lfCollection.Load();

            LegalForm condoCorpo = lfCollection.FirstOrDefault(x => x.Name.SystemId == 6);

            if (condoCorpo != null)
            {
                int partnerId = BTClassification.GetClassification(c, ClassificationSystemIds.TitlesAndFunctions, 7, false).Id;
                var firstPartner = condoCorpo.LinkedTitles.Titles.Where(x => x.TitleId == partnerId);

                // Only an exact count of two triggers the removal, so one or three links are left
                // as they are; LastOrDefault picks the later of the two in list order.
                if (firstPartner.Count() == 2)
                {
                    LegalFormTitle corpoPartner = firstPartner.LastOrDefault();
                    condoCorpo.LinkedTitles.Titles.Remove(corpoPartner);
                    // The list was changed in place, so LinkedTitles is flagged through
                    // NotifyPropertyChanged before Save.
                    condoCorpo.NotifyPropertyChanged("LinkedTitles");
                    s = condoCorpo.Save();

                    if (s != Status.Success)
                    {
                        return s;
                    }
                }
            }

            LegalForm associatePartner = lfCollection.FirstOrDefault(x => x.Name.SystemId == 2);

            if (associatePartner != null)
            {
                int officeId = BTClassification.GetClassification(c, ClassificationSystemIds.TitlesAndFunctions, 2, false).Id;
                // Only the first link to that title is removed; any further link to it stays.
                LegalFormTitle corpoOffice = associatePartner.LinkedTitles.Titles.FirstOrDefault(x => x.TitleId == officeId);

                if (corpoOffice != null)
                {
                    associatePartner.LinkedTitles.Titles.Remove(corpoOffice);
                    associatePartner.NotifyPropertyChanged("LinkedTitles");
                    s = associatePartner.Save();

                    if (s != Status.Success)
                    {
                        return s;
                    }
                }
            }

            LegalForm otherCorpo = lfCollection.FirstOrDefault(x => x.Name.SystemId == 8);

            if (otherCorpo != null)
            {
                // The whole title list is replaced with one built from the form's own name and
                // context.
                otherCorpo.LinkedTitles = Data_JEContentieux_Schema_1_0.InitializeLinkedTitles(otherCorpo.Name, otherCorpo.Context);
                otherCorpo.NotifyPropertyChanged("LinkedTitles");
                s = otherCorpo.Save();
            }

            // Returns the last save's status, or the status from an earlier step when a form is
            // missing.
            return s;
        }

        #endregion

        #region Private properties

        /// <summary>
        /// Created on first read through Logger.GetLogger and cached for later reads.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_31");
                }
                return m_logger;
            }
        }

        #endregion
    }
}
