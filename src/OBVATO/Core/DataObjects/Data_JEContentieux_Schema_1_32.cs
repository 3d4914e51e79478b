/*
 * Declares version 1.32 of the data_je_contentieux schema, chained to 1_31 and paired with a
 * DAData_JEContentieux_Schema_1_32 data-access object. Its Migrate step sets the French and sys
 * labels of the beneficiary item in the titles-and-functions classification to "Bénéficiaire" and
 * saves that value. It leaves the data untouched when the definition or the item is absent.
 */
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Data;

using OBVATO.Core.DataAccess;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;

namespace OBVATO.Core.DataObjects
{
    public sealed class Data_JEContentieux_Schema_1_32 : Schema
    {
        #region Constructors ***************************************************

        public Data_JEContentieux_Schema_1_32 () : base ( "data_je_contentieux" )
        {
            this.AddParent ( "Data_JEContentieux_Schema_1_31" );
        }

        #endregion

        #region Overridden methods *********************************************

        // This method is used to create an instance of the corresponding
        // DaData_JEContentieux_Schema_1_* type. Each version MUST define it.
        internal override DASchema GetDataAccessInstance ( DbStorage storage )
        {
            return new DAData_JEContentieux_Schema_1_32 ( storage );
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            // Stays Success when there is nothing to update, so a missing definition or item does
            // not fail the migration.
            var status = Status.Success;

            // Metadata for corpo actor title "Bénéficiaire"
            var tmp = OBVATO.Utilities.Singleton<LocalizableStringManager>.Instance.GetStringList("classification_def_name", context); // Force reload
            // Get the corpo actor title and function definition
            var classificationDef = BTClassification.GetClassificationDef(context, ClassificationSystemIds.TitlesAndFunctions, false);
            if (classificationDef != null)
            {
                var beneficiaryTitle = classificationDef.Items.FirstOrDefault(x => x.SystemId == 6); // CorpoStandardActorTitleId.Beneficiary = 6
                if (beneficiaryTitle != null)
                {
                    // Only the fr and sys entries are overwritten; other languages such as en keep
                    // their value.
                    beneficiaryTitle.Value["fr"] = "Bénéficiaire";
                    beneficiaryTitle.Value["sys"] = "Bénéficiaire";
                    // Saved as a classification_item_value string, and the save's status becomes
                    // the method's result.
                    status = beneficiaryTitle.Value.Save(context, "classification_item_value");
                }
            }

            return status;
        }

        #endregion

        #region Logging
        private OBVATO.Utilities.Logging.Logger m_logger;
        /// <summary>
        /// Creates the logger on first read and reuses it from m_logger afterwards.
        /// </summary>
        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_32");

                return m_logger;
            }
        }
        #endregion
    }
}
