/*
 * Wraps an ExcelTemplate data object for editing. It exposes the name and description with change
 * notifications, and builds collection models for the classification links and guides on first
 * use. Save and Delete each run the base persistence step inside a storage transaction and, only
 * when that step returns Ok, create or remove the template's file through BTExcelTemplate.
 * DetachData drops the cached typed template and the collection wrappers, so they are rebuilt from
 * whatever data is attached next. Validation combines the registered name rule with the
 * classification collection's own checks.
 */
using System.Collections.Generic;

using OBVATO.Utilities;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;

namespace OBVATO.Business.Model
{
    public class ExcelTemplateModel : BusinessObjectModel
    {

        /// <summary>
        /// Typed view of the base Data, filled on the first read of Template; the two collection
        /// fields below are likewise built on first access.
        /// </summary>
        private ExcelTemplate m_Template = null;
        private ClassificationItemLinkCollectionModel m_Classifications = null;
        private GuideCollectionModel m_Guides = null;


        public ExcelTemplateModel(ExcelTemplate template) : base(template)
        {
        }

        public string GetFullFilePath()
        {
            return BTExcelTemplate.GetExcelTemplateFullFilePath(Template);
        }

        public string Name
        {
            get => Template.Name;
            set
            {
                if (Template.Name != value)
                {
                    Template.Name = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string Description 
        {
            get => Template.Description;
            set
            {
                if (Template.Description != value)
                {
                    Template.Description = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string FilePath => Template.FilePath;

        /// <summary>
        /// Held only on the model, not on the template data; its one use shown is as the macro flag
        /// passed to file creation in Save.
        /// </summary>
        public bool ExcelWithMacro
        {
            get;
            set;
        }

        public ClassificationItemLinkCollectionModel Classifications
        {
            get
            {
                if (m_Classifications == null)
                {
                    m_Classifications = new ClassificationItemLinkCollectionModel(BOClassifications);
                }
                return m_Classifications;
            }
        }

        public ClassificationItemLinkCollection BOClassifications => Template.Classifications;

        public GuideCollectionModel Guides
        {
            get
            {
                if (m_Guides == null)
                {
                    m_Guides = new GuideCollectionModel(Template.Guides);
                }
                return m_Guides;
            }
        }

        /// <summary>
        /// The file is written inside the same transaction callback, after base.Save succeeds; a
        /// non-Ok base status skips the file step and becomes the transaction's result.
        /// </summary>
        public override Status Save()
        {
            Status lResult = Context.Storage.Transaction(() =>
            {
                Status lSubResult = base.Save();

                if (lSubResult == Status.Ok)
                    BTExcelTemplate.CreateExcelTemplateFile(Template, null, ExcelWithMacro);

                return lSubResult;
            }, true, false);
            return lResult;
        }

        /// <summary>
        /// Mirrors Save: the template file is removed only once the base delete reports Ok, and
        /// that base status is what the caller receives.
        /// </summary>
        public override Status Delete()
        {
            Status lResult = Context.Storage.Transaction(() =>
            {
                Status lSubResult = base.Delete();

                if (lSubResult == Status.Ok)
                    BTExcelTemplate.DeleteExcelTemplateFile(Template);

                return lSubResult;
            }, true, false);
            return lResult;
        }

        protected override void DetachData()
        {
            base.DetachData();

            // The template, classification and guides caches are cleared here.
            m_Template = null;
            m_Classifications = null;
            m_Guides = null;
        }

        /// <summary>
        /// Appends one entry for the classification collection after the base errors, indented with
        /// the bullet prefix at the same error level.
        /// </summary>
        protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            string prefix = "      • ";
            base.FillErrorMsg(errors, errorLevel);
            errors.Add(Classifications.GetCollectionErrorMsg(Classifications.Name, prefix, errorLevel));
        }

        protected override void InitializeValidationManager()
        {
            ValidationManager.Register("Name", x => ValidationManager.ValidateStringNotEmpty(Name, "Le nom est vide", x));
        }

        /// <summary>
        /// Both checks always run, so the classification collection is validated even when the base
        /// check has already failed.
        /// </summary>
        public override bool IsValid()
        {
            bool valid = base.IsValid();

            if (!Classifications.IsValid())
            {
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Loads in dependency order: first the classification items referenced by the template's
        /// links, then the definitions those items reference. Definitions are assigned to the items
        /// before the items are assigned back to the links.
        /// </summary>
        protected override void PreloadData()
        {
            ExcelTemplate template = Template;
            ClassificationItemCollection classItemColl = template.Classifications.LoadRelatedClassificationItems();
            ClassificationDefCollection classDefColl = classItemColl.LoadRelatedClassificationDefs();
            classItemColl.AssignClassificationDefs(classDefColl);
            template.Classifications.AssignClassificationItems(classItemColl);
        }

        internal ExcelTemplate Template
        {
            get
            {
                if (m_Template == null)
                {
                    m_Template = Data as ExcelTemplate;
                }
                return m_Template;
            }
        }
    }
}
