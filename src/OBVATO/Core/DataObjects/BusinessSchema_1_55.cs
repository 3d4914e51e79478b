/*
 * Converts multiple-forms metadata of matters into separate MatterForm records. Migrate selects
 * metadata rows that belong to matter classes and whose object matches
 * MatterMultipleFormsBaseMetaData, and pages through them in Id order, 1000 rows at a time. For
 * each row whose matter can be created, every stored form goes through ConvertMatterForm, and the
 * metadata row is saved afterwards. ConvertMatterForm builds a MatterForm and mirrors the form's
 * item-link tree into MatterFormItemLink objects with AddMatterFormItemLinks, attaching the stored
 * answer found for each link Id. The first failing status ends the whole step.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Dynamic;
using OBVATO.Classes;
using OBVATO.Core.Filter;
using OBVATO.Core.Permission;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Sql.Query;
using OBVATO.Core.Types;
using OBVATO.Core.Validation;
using OBVATO.Core.MetaDataCreators;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Description of BusinessSchema_1_55.
    /// </summary>
    public sealed class BusinessSchema_1_55 : Schema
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
        public BusinessSchema_1_55()
            : base(c_name)
        {
            // The parent is the preceding step, BusinessSchema_1_54.
            AddParent("BusinessSchema_1_54");
        }

        #endregion

        #region Base Class Overrides
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessSchema_1_55(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            Status status = Status.Success;

            Context context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            var metaDatas = new MetaDataCollection(context);
            var metaDataCriteria = new Criteria();
            // Both criteria are joined with And: the owner must be a matter class, and the stored
            // object must match the multiple-forms name.
            metaDataCriteria.Add(new Criterion(BusinessEntity.MetaData, MetaDataAttributes.ObjectClassId, ClassIds.GetDerivedClassIds(typeof(Matter), true), Criterion.Operators.In), Criteria.LogicalOperartors.And);
            metaDataCriteria.Add(new Criterion(BusinessEntity.MetaData, MetaDataAttributes.MetaDataObject, "MatterMultipleFormsBaseMetaData", Criterion.Operators.Like), Criteria.LogicalOperartors.And);

            // Each call to clu replaces the outer metaDatas with a new collection that is sorted
            // by Id and loaded for one offset and limit window.
            IEnumerable<MetaData> clu(uint offset, uint limit) {
                metaDatas = new MetaDataCollection(context);
                metaDatas.SortDescriptor.Add(BusinessEntity.MetaData, StandardAttributes.Id, SortOrder.Ascending);
                metaDatas.Load(metaDataCriteria, offset, limit);
                return metaDatas;
            }

            // The total count is taken from the first collection before paging starts; Paginate
            // receives that count, the loader and a page size of 1000.
            foreach (var metaData in EnumerableHelper.Paginate(metaDatas.QueryCount(metaDataCriteria), clu, 1000))
            {
                var matter = Singleton<MatterCreator>.Instance.Create(metaData.ObjectId, context);
                // If no matter is created for the ObjectId, the row is skipped and its metadata is
                // not saved.
                if(matter != null)
                {
                    var mmf = metaData.MetaDataObject as OBVATO.Core.MetaData.MatterMultipleFormsBaseMetaData;
                    if(mmf != null && mmf.MatterForms != null)
                    {
                        foreach (var form in mmf.MatterForms)
                        {
                            // Forms are converted in stored order, and the first failure returns
                            // at once, leaving the metadata row unsaved.
                            status = ConvertMatterForm(matter, form);
                            if (status != Status.Success)
                                return status;
                        }

                        // The metadata is saved only after all of its forms converted
                        // successfully.
                        status = metaData.Save();
                        if (status != Status.Success)
                            return status;
                    }
                }
            }
            

            return status;
        }

        /// <summary>
        /// Transformation d'une forme d'un dossier. Il saisie a apartir de ancienne structure du 
        /// metadata vers les nouvelle classes
        /// </summary>
        /// <param name="matter">Dossier de la forme</param>
        /// <param name="matterForm">Donnée d'une forme</param>
        private Status ConvertMatterForm(Matter matter, OBVATO.Core.MetaData.MatterFormBaseMetaData matterForm)
        {
            // The new MatterForm and its links use the matter's own context rather than the
            // migration context built in Migrate.
            var context = matter.Context;
            var mform = new MatterForm(context);
            mform.FormId = matterForm.MatterFormId;
            mform.MatterId = matter.Id;
            mform.NavTitle = matterForm.NavTitle;
            mform.GUIDId = matterForm.GUIDId;

            
            // Form is read after FormId is set. If it is null, or the stored form has no answers,
            // the MatterForm is saved without any item links.
            var form = mform.Form;
            if (form != null && matterForm.FormAnswers != null)
            {
                // ToDictionary throws if two answers share a MatterFormItemLinkId, and answers are
                // looked up by the Id of each form item link.
                var answers = matterForm.FormAnswers.ToDictionary(x => x.MatterFormItemLinkId, x => x);
                foreach (var fil in form.Items)
                {
                    var miLink = new MatterFormItemLink(context);
                    miLink.FormItemLinkId = fil.Id;

                    OBVATO.Core.MetaData.MatterFormBaseMetaData.MatterFormAnswer ans;
                    // Only answers attached at the top level have both id fields reset to 0;
                    // answers attached to children in AddMatterFormItemLinks keep their values.
                    if (answers.TryGetValue(fil.Id, out ans))
                    {
                        ans.MatterFormItemId = 0;
                        ans.MatterFormItemLinkId = 0;
                        miLink.Answer = ans;
                    }

                    // The child links are filled before this link is added, so each top-level link
                    // is complete when it joins mform.Items.
                    AddMatterFormItemLinks(answers, fil, miLink);

                    mform.Items.Add(miLink);
                }
            }

            // The status of this save is what Migrate checks for each form.
            return mform.Save(); ;
        }


        /// <summary>
        /// Mirrors the FormItemLink tree depth-first. For each child it creates a link with the
        /// child's Id, attaches any answer keyed by that Id, fills the link's own children
        /// recursively, and then appends it to the parent link; the recursion depth equals the tree
        /// depth.
        /// </summary>
        private void AddMatterFormItemLinks(Dictionary<int, OBVATO.Core.MetaData.MatterFormBaseMetaData.MatterFormAnswer> answers, FormItemLink parentFormItemLink, MatterFormItemLink parentMatterFormItemLink)
        {
            foreach (var child in parentFormItemLink.Children)
            {
                var miLink = new MatterFormItemLink(child.Context);
                miLink.FormItemLinkId = child.Id;

                OBVATO.Core.MetaData.MatterFormBaseMetaData.MatterFormAnswer ans;
                if(answers.TryGetValue(child.Id, out ans))
                {
                    miLink.Answer = ans;
                }

                AddMatterFormItemLinks(answers, child, miLink);

                parentMatterFormItemLink.Children.Add(miLink);
            }
        }

        #endregion

        #region Private Members - Log
        private Logger m_logger;
        private Logger Log
        {
            // Creates the logger once on first use and caches it in m_logger.
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.BusinessSchema_1_55");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
