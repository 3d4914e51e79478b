/*
 * Moves form data of the "business" schema under a single new form group. It creates and saves a
 * FormGroup with an English and French localizable name. It then takes matter-type classification
 * 16 and points its MatterTypeForm metadata and its form dependencies at that group by class and
 * id. Next it assigns every loaded form, and then every form dependency loaded from the context,
 * to the group's Id. Each stage runs only if the previous ones returned Success, and the first
 * failing status is returned.
 */
using System.Collections.Generic;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Dynamic;
using OBVATO.Core.Filter;
using OBVATO.Core.Permission;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Sql.Query;
using OBVATO.Core.Validation;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Description of BusinessSchema_1_48.
    /// </summary>
    public sealed class BusinessSchema_1_48 : Schema
    {
        #region Public Constants Members

        /// <summary>
        /// Name of schema.
        /// </summary>
        public new const string c_name = "business";
        #endregion

        #region Constructors
        /// <summary>
        /// constructor
        /// </summary>
        public BusinessSchema_1_48()
            : base(c_name)
        {
            // The parent is the previous step, BusinessSchema_1_47.
            AddParent("BusinessSchema_1_47");
        }
        #endregion

        #region Base Class Overrides
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessSchema_1_48(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            Status result = Status.Success;

            Context context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            FormGroup formGroup = new FormGroup(context);
            // The localizable string is keyed "form_group_name", has "en" and "fr" texts, and is
            // created in the same migration context.
            formGroup.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("form_group_name", new System.Collections.Generic.Dictionary<string, string>() {
                {"en", "JurisMandat form" },
                {"fr", "Formulaire JurisMandat" }
            }, context);

            // The group is saved before anything else, because every later stage copies
            // formGroup.Id or ClassId into other records.
            result = formGroup.Save();

            if (result == Status.Success)
            {
                // If the classification is not found, the retargeting of metadata and dependencies
                // is skipped, but the form and dependency stages below still run.
                var matterType = BTClassification.GetClassification(context, ClassificationSystemIds.MatterTypes, 16);
                if (matterType != null)
                {
                    // Only metadata whose object is a MatterTypeForm is moved; other metadata on
                    // the matter type keeps its owner.
                    var metaDatas = matterType.MetaDataCollection.Where(x => x.MetaDataObject is OBVATO.Core.MetaData.MatterTypeForm);
                    foreach (var metaData in metaDatas)
                    {
                        metaData.ObjectClassId = formGroup.ClassId;
                        metaData.ObjectId = formGroup.Id;

                        result = metaData.Save();
                        if (result != Status.Success)
                            return result;
                    }

                    // This collection is loaded for the matter type, and each item is retargeted
                    // and saved one by one, stopping at the first failure.
                    FormDependencyCollection dep = new FormDependencyCollection(matterType, context);
                    dep.Load();

                    foreach (var item in dep)
                    {
                        item.ObjectClassId = formGroup.ClassId;
                        item.ObjectId = formGroup.Id;
                        result = item.Save();
                        if (result != Status.Success)
                            return result;
                    }
                }
            }

            // Each block below checks result again, so a failure anywhere stops all later stages.
            if (result == Status.Success)
            {
                FormCollection col = new FormCollection(context);
                col.Load();

                foreach (var form in col)
                {
                    // Every loaded form is assigned to the one new group, and the whole collection
                    // is saved in a single call.
                    form.FormGroupId = formGroup.Id;
                }
                result = col.Save();
            }

            if (result == Status.Success)
            {
                // Unlike the earlier collection, this one is built from the context alone; each
                // loaded item gets the group's Id, and the collection is saved at once.
                FormDependencyCollection dep = new FormDependencyCollection(context);
                dep.Load();

                foreach (var item in dep)
                {
                    item.FormGroupId = formGroup.Id;
                }
                result = dep.Save();
            }

            return result;
        }

        #endregion

        #region Private Members - Log
        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.BusinessSchema_1_48");
                }
                return m_logger;
            }
        }
        #endregion

    }
}
