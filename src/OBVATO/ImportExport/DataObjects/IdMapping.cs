/*
 * Gives one stored id-mapping record typed properties over its attribute collection. Each getter
 * reads the attribute keyed by an IdMappingAttributes value and converts it with CastTo. Each
 * setter hands the new value to SetAttribute together with the property's name. Loading and saving
 * go through the DAIdMapping that GetDAInstance builds on the context's storage, so the base class
 * reaches the store only through that call.
 */
using System;
using OBVATO.ImportExport.DataAccess;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;

namespace OBVATO.ImportExport.DataObjects
{
    /// <summary>
    /// Links an internal record, given by ObjectClassId and ObjectId, to its identity in an
    /// external system: class id, id and name. Unlike JaltetroImport it has no parent or children.
    /// </summary>
    public class IdMapping : BusinessObject
    {
        /// <summary>
        /// The parameterless form passes internal id 0 to the id constructor, so both forms end at
        /// the same base constructor; a null context is passed on as given.
        /// </summary>
        public IdMapping(Context context = null)
            : this(0, context) { }
        public IdMapping(int internalId, Context context = null)
            : base(internalId, context) { }
        /// <summary>
        /// Builds the object straight from an attribute collection that is already filled, rather
        /// than from an internal id.
        /// </summary>
        public IdMapping(JCAttributeCollection attributes, Context context = null)
            : base(attributes, context) { }

        /// <summary>
        /// The logger is fetched by name on first read and kept in m_logger, so later reads reuse
        /// the same instance.
        /// </summary>
        private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.ImportExport.DataObjects.IdMapping")); } }
        Logger m_logger;
        /// <summary>
        /// Each call creates a new DAIdMapping bound to the current Context.Storage; this class
        /// caches none.
        /// </summary>
        internal override DataAccessBase GetDAInstance() { return new DAIdMapping(Context.Storage); }

        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Together with ObjectId, this forms the internal half of the link: a class id plus a
        /// record id within that class.
        /// </summary>
        public int ObjectClassId
        {
            get
            {
                return Attributes[(Enum)IdMappingAttributes.ObjectClassId].CastTo<int>();
            }
            set { SetAttribute(IdMappingAttributes.ObjectClassId, value, "ObjectClassId"); }
        }
        public int ObjectId
        {
            get
            {
                return Attributes[(Enum)IdMappingAttributes.ObjectId].CastTo<int>();
            }
            set { SetAttribute(IdMappingAttributes.ObjectId, value, "ObjectId"); }
        }
        /// <summary>
        /// External values are kept as given, with no case folding, unlike JaltetroImport.FullName.
        /// </summary>
        public string ExternalName
        {
            get
            {
                return Attributes[(Enum)IdMappingAttributes.ExternalName].CastTo<string>();
            }
            set { SetAttribute(IdMappingAttributes.ExternalName, value, "ExternalName"); }
        }
        /// <summary>
        /// Held as a string, unlike the int ObjectClassId, so the external side's class ids are not
        /// limited to numbers.
        /// </summary>
        public string ExternalClassId
        {
            get
            {
                return Attributes[(Enum)IdMappingAttributes.ExternalClassId].CastTo<string>();
            }
            set { SetAttribute(IdMappingAttributes.ExternalClassId, value, "ExternalClassId"); }
        }
        public string ExternalId
        {
            get
            {
                return Attributes[(Enum)IdMappingAttributes.ExternalId].CastTo<string>();
            }
            set { SetAttribute(IdMappingAttributes.ExternalId, value, "ExternalId"); }
        }
    }
}
