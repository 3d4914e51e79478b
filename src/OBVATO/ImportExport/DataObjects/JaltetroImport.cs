/*
 * Represents one imported entry, a file or a directory as IsDirectory says, as a hierarchical
 * business object. Typed properties read attributes through CastTo and write them through
 * SetAttribute or SetNullableAttribute. The parent and the children are lazy objects, and both are
 * built on HierarchicalAttributes.ParentId. MappingState can only be read on an instance. The
 * static ChangeMappingState changes it by id, going straight to DAJaltetroImport and skipping any
 * loaded object.
 */
using OBVATO.ImportExport.DataAccess;
using OBVATO.Utilities.Collections;
using OBVATO.Utilities.Logging;
using System.Xml.Serialization;
using System;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.ImportExport.DataObjects
{
    public class JaltetroImport : HierarchicalBusinessObject<JaltetroImport, JaltetroImportCollection>
    {
        public JaltetroImport(Context context = null)
            : this(0, context) { }
        public JaltetroImport(int internalId, Context context = null)
            : base(internalId, context) { }
        public JaltetroImport(JCAttributeCollection attributes, Context context = null)
            : base(attributes, context) { }

        /// <summary>
        /// Makes its own DAJaltetroImport on the given context's storage, forwards the id and
        /// state, and returns that Status unchanged. Nothing here updates an instance already in
        /// memory, so such an object keeps the MappingState it loaded.
        /// </summary>
        public static Status ChangeMappingState(int id, MappingStateEnum state, Context context)
        {
            DAJaltetroImport dao = new DAJaltetroImport(context.Storage);
            return dao.ChangeMappingState(id, state);
        }

        /// <summary>
        /// Fetched by name on first read and kept in m_logger for later reads.
        /// </summary>
        private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.ImportExport.DataObjects.GedImport")); } }
        Logger m_logger;
        /// <summary>
        /// A new DAJaltetroImport on the current Context.Storage is made on each call.
        /// </summary>
        internal override DataAccessBase GetDAInstance() { return new DAJaltetroImport(Context.Storage); }

        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// The parent is resolved lazily through the JaltetroImportCreator singleton, keyed on this
        /// object's ParentId attribute.
        /// </summary>
        protected override LazyBusinessObject<JaltetroImport> CreateLazyParent()
        {
            return new LazyBusinessObject<JaltetroImport>(Singleton<JaltetroImportCreator>.Instance, this, HierarchicalAttributes.ParentId, false, Context);
        }

        /// <summary>
        /// Children come from a lazy dependency on the same ParentId attribute, so both directions
        /// of the tree rest on that one value.
        /// </summary>
        protected override LazyBusinessObjectCollection<JaltetroImportCollection> CreateLazyChildrenCollection()
        {
            return CreateLazyDependency<JaltetroImportCollection>(Singleton<GedImportCollectionCreator>.Instance, HierarchicalAttributes.ParentId, false);
        }

        #region Public Properties
        /// <summary>
        /// Always true, and the empty setter throws away any assignment, so selection cannot be
        /// switched off.
        /// </summary>
        public override bool IsSelectable
        {
            get { return true; }
            set { }
        }
        public bool IsDirectory
        {
            get
            {
                return Attributes[(Enum)JaltetroImportAttributes.IsDirectory].CastTo<bool>();
            }
            set { SetAttribute(JaltetroImportAttributes.IsDirectory, value, "IsDirectory"); }
        }
        public string Name
        {
            get
            {
                return Attributes[(Enum)JaltetroImportAttributes.Name].CastTo<string>();
            }
            set { SetAttribute(JaltetroImportAttributes.Name, value, "Name"); }
        }
        public string FullName
        {
            get
            {
                return Attributes[(Enum)JaltetroImportAttributes.FullName].CastTo<string>();
            }
            // Non-empty values are lowercased with ToLower, which follows the current culture,
            // before they are stored. For example, "Docs/Report.PDF" is kept as "docs/report.pdf".
            // Null and empty pass through unchanged, and the getter returns the stored lowercase
            // form.
            set { SetAttribute(JaltetroImportAttributes.FullName, (!string.IsNullOrEmpty(value)) ? value.ToLower() : value, "FullName"); }
        }
        public DateTime? FileCreated
        {
            get
            {
                return Attributes[(Enum)JaltetroImportAttributes.FileCreated].CastTo<DateTime?>();
            }
            set { SetAttribute(JaltetroImportAttributes.FileCreated, value, "FileCreated"); }
        }
        public DateTime? FileModified
        {
            get
            {
                return Attributes[(Enum)JaltetroImportAttributes.FileModified].CastTo<DateTime?>();
            }
            set { SetAttribute(JaltetroImportAttributes.FileModified, value, "FileModified"); }
        }
        public long Size
        {
            get
            {
                return Attributes[(Enum)JaltetroImportAttributes.Size].CastTo<long>();
            }
            set { SetAttribute(JaltetroImportAttributes.Size, value, "Size"); }
        }
        /// <summary>
        /// There is no setter; ChangeMappingState is the only way the shown code changes this
        /// value.
        /// </summary>
        public MappingStateEnum MappingState
        {
            get
            {
                return Attributes[(Enum)JaltetroImportAttributes.MappingState].CastTo<MappingStateEnum>();
            }
        }
        /// <summary>
        /// Backed by the attribute named Ignored, while the change is reported under the name
        /// "IsIgnored".
        /// </summary>
        public bool IsIgnored
        {
            get
            {
                return Attributes[(Enum)JaltetroImportAttributes.Ignored].CastTo<bool>();
            }
            set { SetAttribute(JaltetroImportAttributes.Ignored, value, "IsIgnored"); }
        }
        public int ObjectClassId
        {
            get
            {
                return Attributes[(Enum)JaltetroImportAttributes.ObjectClassId].CastTo<int>();
            }
            set { SetAttribute(JaltetroImportAttributes.ObjectClassId, value, "ObjectClassId"); }
        }
        public int ObjectId
        {
            get
            {
                return Attributes[(Enum)JaltetroImportAttributes.ObjectId].CastTo<int>();
            }
            set { SetAttribute(JaltetroImportAttributes.ObjectId, value, "ObjectId"); }
        }
        public int? ParentId
        {
            get
            {
                return Attributes[(Enum)HierarchicalAttributes.ParentId].CastTo<int?>();
            }
            set
            {
                // Only when SetNullableAttribute returns true is the cached parent reset, so the
                // next access to Parent loads the new one, and listeners of Parent are notified
                // too.
                if (SetNullableAttribute(HierarchicalAttributes.ParentId, value, "ParentId"))
                {
                    m_Parent.Reset();
                    NotifyPropertyChanged("Parent");
                }
            }
        }
        public int? JaltetroDocId
        {
            get
            {
                return Attributes[(Enum)JaltetroImportAttributes.JaltetroDocId].CastTo<int?>();
            }
            // SetNullableAttribute allows null to be stored; unlike ParentId, no related lazy
            // object is reset here.
            set { SetNullableAttribute(JaltetroImportAttributes.JaltetroDocId, value, "JaltetroDocId"); }
        }
        public JaltetroImportData Data
        {
            get
            {
                return Attributes[(Enum)JaltetroImportAttributes.Data].CastTo<JaltetroImportData>();
            }
            set
            {
                // The cast to object makes this a reference comparison. If the instance already
                // stored is assigned again, SetAttribute is skipped, so edits made inside that
                // instance do not pass through this setter.
                if ((object)value != Attributes[(Enum)JaltetroImportAttributes.Data])
                {
                    SetAttribute(JaltetroImportAttributes.Data, value, "Data");
                }
            }
        }

        #endregion
    }
}
