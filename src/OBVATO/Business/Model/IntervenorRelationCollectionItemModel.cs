/*
 * Wraps an IntervenorRelation, which links an intervenor to a related actor with a relation type
 * and a reference number, for editing. Setters write to the data object only when the value
 * changes and announce the derived properties alongside. The relation type model is built lazily
 * and cached until the relation id changes or the data is detached. The only registered validation
 * rule checks the relation through the data object.
 */
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    public class IntervenorRelationCollectionItemModel : BusinessObjectModel
    {
        #region Constructor

        public IntervenorRelationCollectionItemModel(IntervenorRelation intervenorRelation)
            : base(intervenorRelation)
        {}

        #endregion

        #region Public Properties

        /// <summary>
        /// Obtient le nom de l'actor en relation
        /// </summary>
        public string Name
        {
            get
            {
                Actor relatedActor = IntervenorRelation.RelatedTo;
                // An empty string is returned when no related actor is loaded.
                return relatedActor != null ? relatedActor.DisplayName : string.Empty; 
            }
        }

        /// <summary>
        /// Obtient ou défini l'ID de l'actor en relation
        /// </summary>
        public int ActorId
        {
            get { return IntervenorRelation.RelatedToId; }
            set
            {
                if (this.IntervenorRelation.RelatedToId != value)
                {
                    this.IntervenorRelation.RelatedToId = value;
                    NotifyPropertyChanged("ActorId");
                    // Name comes from the related actor, so it changes with ActorId.
                    NotifyPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Obtient ou défini l'identifiant du type de relation
        /// </summary>
        public int RelationId
        {
            get { return IntervenorRelation.RelationId; }
            set
            {
                if (this.IntervenorRelation.RelationId != value)
                {
                    this.IntervenorRelation.RelationId = value;

                    NotifyPropertyChanged("RelationId");
                    // Dropping the cached model makes Relation rebuild it from the new id.
                    m_Relation = null;
                    NotifyPropertyChanged("Relation");
                }
            }
        }

        /// <summary>
        /// Obtient ou défini un type de relation
        /// </summary>
        public ClassificationItemModel Relation
        {
            get
            {
                // Stays null, and the check is retried on each read, while the relation has no
                // type.
                if (m_Relation == null && IntervenorRelation.Relation != null)
                {
                    m_Relation = new ClassificationItemModel(IntervenorRelation.Relation);
                }
                return m_Relation;
            }
        }

        /// <summary>
        /// Obtient ou définir un numéro de référence
        /// </summary>
        public string ReferenceNumber
        {
            get { return IntervenorRelation.ReferenceNumber; }
            set
            {
                if (IntervenorRelation.ReferenceNumber != value)
                {
                    IntervenorRelation.ReferenceNumber = value;
                    NotifyPropertyChanged("ReferenceNumber");
                    // Announced too because HasReferenceNumber is computed from ReferenceNumber.
                    NotifyPropertyChanged("HasReferenceNumber"); ;
                }
            }
        }

        /// <summary>
        /// Obtient une valeur indiquant si l'objet détient une valeur "ReferenceNumber"
        /// </summary>
        public bool HasReferenceNumber
        {
            get
            {
                return !string.IsNullOrEmpty(ReferenceNumber);
            }
        }
        #endregion

        #region Protected Methods

        protected override void AttachData()
        {
            base.AttachData();
            // Each bound property is announced one by one after new data is attached, so views
            // refresh their values.
            NotifyPropertyChanged("Name");
            NotifyPropertyChanged("ActorId");
            NotifyPropertyChanged("RelationId");
            NotifyPropertyChanged("Relation");
            NotifyPropertyChanged("ReferenceNumber");
            NotifyPropertyChanged("HasReferenceNumber");
        }

        protected override void DetachData()
        {
            base.DetachData();
            // Both caches are cleared so the next attached object is cast again and its relation
            // model is rebuilt.
            m_IntetevenorRelation = null;
            m_Relation = null;
        }

        protected override void InitializeValidationManager()
        {
            // Ajouter les regles de validation des proprietes simples
            ValidationManager.Register("Relation", ValidateRelation);
        }

        #endregion

        # region Privates

        private void ValidateRelation(ValidationResult result)
        {
            // The rule itself lives on the data object; this method only adapts it to the
            // validation manager's callback.
            IntervenorRelation.ValidateRelation(result);
        }
        #endregion

        #region Internal Properties

        internal IntervenorRelation IntervenorRelation
        {
            get
            {
                if (m_IntetevenorRelation == null)
                {
                    // Null if Data is not an IntervenorRelation; the cast result is kept until
                    // DetachData.
                    m_IntetevenorRelation = Data as IntervenorRelation;
                }

                return m_IntetevenorRelation;
            }
        }
    
        #endregion

        #region Private Attributes

        private IntervenorRelation m_IntetevenorRelation;
        private ClassificationItemModel m_Relation;

        #endregion
    }
}
