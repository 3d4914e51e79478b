/*
 * Represents an Excel template as a business object. Its name, description, data type and file
 * path are stored in the attribute collection and persisted through a data-access object built on
 * the context's storage. Classification links and guides are resolved lazily from creator
 * singletons. Validation requires a non-empty name and hands guide checks to BTCoreGuide. After a
 * successful save or delete, when the indexed doc-generator schema exists at "1.3", the template's
 * state is mirrored into an indexed copy. CloneNew builds an unsaved duplicate.
 */
using System.IO;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataAccess;
using OBVATO.Core.BusinessTools;

using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    public class ExcelTemplate : BusinessObject, IGuidesObject
    {
        #region Fields

        /// <summary>
        /// Stays null until the Log property first runs. Templates that never log never create a
        /// logger.
        /// </summary>
        private Logger                                                            m_logger;
        private LazyBusinessObjectCollection<ClassificationItemLinkCollection>    m_Classifications;
        private LazyBusinessObjectCollection<GuideCollection>                     m_Guides; 

        #endregion

        #region Constructors

        public ExcelTemplate(int internalId, Context context)
            : base(internalId, context) { }
        public ExcelTemplate(JCAttributeCollection attributes, Context context)
            : base(attributes, context) { } 

        #endregion

        #region Properties

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataObjects.ExcelTemplate");
                return m_logger;
            }
        } 

        #endregion            

        #region Overriden Methods

        internal override DataAccessBase GetDAInstance()
        {
            return new DAExcelTemplate(Context.Storage);
        }

        protected override void Initialize()
        {
            base.Initialize();
            // The dependencies are registered after base.Initialize. Until Initialize has run,
            // both fields are null, so reading Classifications or Guides would fail.
            m_Classifications = CreateLazyDependency<ClassificationItemLinkCollection>(Singleton<ClassificationItemLinkCollectionCreator>.Instance,
                                                                                       ClassificationItemLinkAttributes.ObjectId);
            m_Guides = CreateLazyDependency<GuideCollection>(Singleton<GuideCollectionCreator>.Instance,
                                                                   GuideAttributes.BOInternalId);
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            // Registered under the property names, so each rule is tied to the field it checks.
            ValidationManager.Register("Name", x => ValidationManager.ValidateStringNotEmpty(Name, "Le nom est vide", x));
            // Guide validation is delegated to BTCoreGuide. Reading Guides here triggers the lazy
            // load if it has not happened yet.
            ValidationManager.Register("Guides", x => BTCoreGuide.Validate(Guides, x));
        } 

        #endregion                          

        #region Public Properties

        public string Name
        {
            get { return Attributes[ExcelTemplateAttributes.Name].CastTo<string>(); }
            set { SetAttribute(ExcelTemplateAttributes.Name, value, "Name"); }
        }

        public string Description
        {
            get { return Attributes[ExcelTemplateAttributes.Description].CastTo<string>(); }
            set { SetAttribute(ExcelTemplateAttributes.Description, value, "Description"); }
        }

        public int DataType
        {
            get { return Attributes[ExcelTemplateAttributes.DataType].CastTo<int>(); }
            set { SetAttribute(ExcelTemplateAttributes.DataType, value, "DataType"); }
        }

        public string FilePath
        {
            get { return Attributes[ExcelTemplateAttributes.FilePath].CastTo<string>(); }
            set { SetAttribute(ExcelTemplateAttributes.FilePath, value, "FilePath"); }
        }

        public ClassificationItemLinkCollection Classifications
        {
            get { return m_Classifications.Value; }
        } 

        public GuideCollection Guides
        {
            get { return m_Guides.Value; }
        }

        #endregion

        #region Public Methods

        public override Status DoSave()
        {
            Status status = base.DoSave();
            // The index is synced only when the base save returned OK and the indexed schema at
            // version "1.3" exists. In every case the base status is returned unchanged.
            if (status == Status.OK && Context.Storage.IsSchemaCreated(DADocGeneratorIndexedSchema_1_0.c_name, "1.3"))
            {
                IndexedObject<ExcelTemplate> iobj = Singleton<IndexedExcelTemplateCreator>.Instance.Create(Id, Context);
                // If no indexed record exists for this Id, a fresh one with internal id 0 is used,
                // and SyncFrom fills it from this template.
                if (iobj == null)
                    iobj = new IndexedExcelTemplate(0, Context);

                iobj.SyncFrom(this);
            }
            return status;
        }

        public override Status DoDelete()
        {
            Status status = base.DoDelete();
            // The same guard as DoSave: nothing is touched unless the deletion succeeded and the
            // indexed schema is present.
            if (status == Status.OK && Context.Storage.IsSchemaCreated(DADocGeneratorIndexedSchema_1_0.c_name, "1.3"))
            {
                IndexedObject<ExcelTemplate> iobj = Singleton<IndexedExcelTemplateCreator>.Instance.Create(Id, Context);
                // If no indexed record exists, there is nothing to mark. IsDeleted is set before
                // SyncFrom so that the indexed copy carries the deletion.
                if (iobj != null)
                {
                    IsDeleted = true;
                    iobj.SyncFrom(this);
                } 
            }
            return status;
        }

        public virtual ExcelTemplate CloneNew()
        {
            // The clone is built from Attributes.Clone() rather than from this object's own
            // collection.
            ExcelTemplate clone = Singleton<ExcelTemplateCreator>.Instance.Create(Attributes.Clone(), Context);
            // IsNew and IsDirty mark the clone as an unsaved record, so a later save treats it as
            // new.
            clone.IsNew = true;
            clone.IsDirty = true;

            // Zeroing the internal id and clearing the deletion and lock tracking keep the clone
            // from inheriting this template's identity, deleted state or lock.
            clone.Attributes[StandardAttributes.InternalId] = 0;
            clone.Attributes[TrackingAttributes.IsDeleted] = false;
            clone.Attributes[TrackingAttributes.DeletedBy] = null;
            clone.Attributes[TrackingAttributes.DeletedDate] = null;
            clone.Attributes[TrackingAttributes.LockedBy] = null;
            clone.Attributes[TrackingAttributes.LockedDate] = null; 

            // Classification links are copied into the clone, but guides are not.
            clone.Classifications.CopyFrom(this.Classifications);

            return clone;
        }

        #endregion
    }



}
