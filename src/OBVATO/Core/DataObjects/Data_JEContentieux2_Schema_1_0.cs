/*
 * Declares version 1.0 of the "data_je_contentieux2" schema, which depends on
 * Data_JEContentieux_Schema_1_35, and whose migration adds a Signatory function and wires it into
 * every legal form. CreateSignerFunction makes an item labelled Signataire/Signatory in the
 * titles-and-functions definition, with 11 as its final argument, and saves it. It then creates
 * two child titles under that item, gives each loaded legal form a linked title that points at the
 * new item's id, and saves the legal form collection. Each step returns at the first non-success
 * status, so later steps do not run.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataAccess.Schema;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using System.Collections.Generic;

namespace OBVATO.Core.DataObjects
{
    public sealed class Data_JEContentieux2_Schema_1_0 : Schema
    {
        public const string c_name = "data_je_contentieux2";
        public Data_JEContentieux2_Schema_1_0() : base(c_name)
        {
            AddDependency(nameof(Data_JEContentieux_Schema_1_35));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEContentieux2_Schema_1_0(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {            
            return CreateSignerFunction(new Context() { Storage = storage, CurrentUserCode = "jcupdate", Mode = ContextMode.Migration });
        }

        /// <summary>
        /// Public and static, so it can also be run outside the migration with any context. The
        /// signer item must be saved first, because its Id becomes the parent of the child titles
        /// and the TitleId on every legal form.
        /// </summary>
        public static Status CreateSignerFunction(Context context)
        {
            var signerDef = OBVATO.Core.BusinessTools.BTClassification.CreateClassificationItem(OBVATO.Core.BusinessTools.BTClassification.GetClassificationDef(context, OBVATO.Classes.ClassificationSystemIds.TitlesAndFunctions), new Dictionary<string, string>() { { "fr", "Signataire" }, { "en", "Signatory" }, { "sys", "Signataire" } }, context, null, 11);

            var status = signerDef.Save();            
            if (status != Status.Success)
                return status;

            status = AddSignerTitles(signerDef);
            if (status != Status.Success)
                return status;

            // The legal forms are loaded with no filter, so every legal form in the collection
            // receives the new title.
            var legalFormCollection = new LegalFormCollection(context);
            legalFormCollection.Load();
            foreach (var item in legalFormCollection)
            {
                // The new title may carry a function, but it cannot carry share transactions or be
                // a moral actor. NotifyPropertyChanged is raised on LinkedTitles because the
                // Titles list is edited in place rather than reassigned.
                item.LinkedTitles.Titles.Add(new OBVATO.Core.MetaData.LegalFormTitle() {TitleId = signerDef.Id,  CanHaveFunction = true, CanHaveShareTransaction = false, CanBeAMoralActor = false});
                item.NotifyPropertyChanged(nameof(item.LinkedTitles));                
            }

            status = legalFormCollection.Save();
            if (status != Status.Success)
                return status;

            return Status.Success;
        }

        private static Status AddSignerTitles(ClassificationItem signer)
        {
            // The two child titles are 1st and 2nd signatory, with system ids 8000 and 8001. Each
            // takes the signer's id as its parent and is created in the signer's definition and
            // context.
            var itemsToCreate = new List<ClassificationItemCreatorHelper>() {
                new ClassificationItemCreatorHelper(null, "1er signataire", "1st signatory", 8000, null, signer.Id),
                new ClassificationItemCreatorHelper(null, "2e signataire", "2nd signatory", 8001, null, signer.Id),
            };

            // The titles are saved one at a time in list order, and a failed save returns before
            // the next title is created.
            foreach (var helper in itemsToCreate)
            {
                var item = Data_JEContentieux_Schema_1_0.CreateClassificationItem(helper, signer.Context, null, signer.Definition, true);

                var status = item.Save();
                if (status != Status.Success)
                    return status;
            }
            return Status.Success;
        }

        private OBVATO.Utilities.Logging.Logger m_logger;
        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux2_Schema_1_0");
                }
                return m_logger;
            }
        }
    }
}
