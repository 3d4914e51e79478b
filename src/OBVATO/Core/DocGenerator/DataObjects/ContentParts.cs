/*
 * A persisted business object holding a parent id, a position and a reference to a ContentBase,
 * all stored in its attribute collection. The content reference loads lazily from the ContentId
 * attribute, and Rank exposes Position for ranking. CloneNew yields an unsaved copy detached from
 * any parent, and persistence goes through DAContentParts bound to the Context's storage.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    public class ContentParts : BusinessObject, IRankableObject
    {
        public ContentParts(Context context = null)
                        : this(0, context)
        {
        }

        public ContentParts(int internalId, Context context = null)
                        : base(internalId, context)
        {
        }

        public ContentParts(JCAttributeCollection attributes, Context context = null)
            : base(attributes, context)
        {
        }

        /// <summary>
        /// Builds the copy from cloned attributes through the ContentParts creator and flags it new
        /// and dirty. Id, the deletion flag, tracking dates and users, and ParentId are then reset,
        /// so saving it creates a separate record with no parent; ContentId and Position carry
        /// over.
        /// </summary>
        public ContentParts CloneNew()
        {
            var newOne = Singleton<ContentPartsCreator>.Instance.Create(Attributes.Clone(), Context);
            newOne.IsNew = true;
            newOne.IsDirty = true;

            newOne.Attributes[StandardAttributes.Id] = 0;
            newOne.Attributes[TrackingAttributes.IsDeleted] = false;
            newOne.Attributes[TrackingAttributes.DateCreated] = null;
            newOne.Attributes[TrackingAttributes.DateModified] = null;
            newOne.Attributes[TrackingAttributes.UserCreated] = null;
            newOne.Attributes[TrackingAttributes.UserModified] = null;

            newOne.Attributes[ContentPartsAttributes.ParentId] = 0;
            
            return newOne;
        }

        #region Private Properties

        /// <summary>
        /// Creates the logger on first access and reuses it afterwards.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataObjects.WordElemParts");
                return m_logger;
            }
        }
        private Logger m_logger;
        #endregion

        #region Base DB Object Methods

        /// <summary>
        /// Each call returns a new data access object over the current Context's storage.
        /// </summary>
        internal override DataAccessBase GetDAInstance()
        {
            return new DAContentParts(Context.Storage);
        }
        #endregion

        #region Intial Related properties Loading

        private LazyBusinessObject<ContentBase> m_ContentRef;

        /// <summary>
        /// The base initialization runs first, then the lazy reference is keyed on the ContentId
        /// attribute, so ContentRef fetches its ContentBase only when first read.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            
            m_ContentRef = new LazyBusinessObject<ContentBase>(Singleton<ContentBaseCreator>.Instance, this, ContentPartsAttributes.ContentId);
        }

        /// <summary>
        /// Only a ContentBase counts: its Id becomes this part's ParentId. Other object types and
        /// the itemAttribute argument are ignored.
        /// </summary>
        public override void SyncWithRelatedObject(BusinessObject relatedObject, Enum itemAttribute)
        {
            if (relatedObject is ContentBase)
            {
                Attributes[ContentPartsAttributes.ParentId] = relatedObject.Id;
            }
        }
        #endregion

        #region public properties

        public int ParentId
        {
            get { return Attributes[ContentPartsAttributes.ParentId].CastTo<int>(); }
            set { SetAttribute(ContentPartsAttributes.ParentId, value, "ParentId"); }
        }
        
        public int Position
        {
            get { return Attributes[ContentPartsAttributes.Position].CastTo<int>(); }
            set { SetAttribute(ContentPartsAttributes.Position, value, "Position"); }
        }

        public ContentBase ContentRef
        {
            get
            {
                return m_ContentRef.Value;
            }
            set
            {
                // Assigning null stores ContentId 0; the id is written before the lazy reference
                // is updated.
                ContentId = value != null ? value.Id : 0;
                SetObjectProperty("ContentRef", m_ContentRef, value);
            }
        }

        public int ContentId
        {
            get { return Attributes[ContentPartsAttributes.ContentId].CastTo<int>(); }
            set { SetAttribute(ContentPartsAttributes.ContentId, value, "ContentId"); }
        }

        

        /// <summary>
        /// Rank reads and writes Position. The setter does nothing when the value is unchanged;
        /// otherwise it sets Position and then raises a "Rank" change notice, e.g. 3 to 5 raises
        /// it, 5 to 5 does not.
        /// </summary>
        public int Rank
        {
            get
            {
                return Position;
            }
            set
            {
                if (Position != value)
                {
                    Position = value;
                    NotifyPropertyChanged("Rank");
                }
            }
        }

        #endregion
    }
}
