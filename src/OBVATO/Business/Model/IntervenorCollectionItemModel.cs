/*
 * Wraps an Intervenor, an actor linked to a matter, for editing. Simple values are forwarded to
 * the data object with change notifications, while the role, role links, relations and ledger
 * metadata are built lazily into cached fields that DetachData clears when the data is swapped.
 * Validation combines the registered Role and ActorId rules with the validity of the nested
 * relation and role-link collections, and relation errors are appended under this intervenor's
 * name. Before removal, CanBeRemoved asks the activity tools whether an employee intervenor still
 * has unfinished activities on the matter.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    public class IntervenorCollectionItemModel : BusinessObjectModel
    {
        #region Constructor

        public IntervenorCollectionItemModel(Intervenor intervenor)
            : base(intervenor)
        {}

        #endregion

        #region Public Methods

        /// <summary>
        /// Rafraichir le nom de l'actor
        /// </summary>
        public void RefreshActor()
        {
            // Reloads the actor so that a display name changed elsewhere is picked up, then
            // announces Name; nothing happens when the intervenor has no actor.
            Actor actor = Intervenor.Actor;
            
            // On rafraichit le nom dans le vrai par ce que l'actor peux avoir été modifier
            if (actor != null)
            {
                actor.Refresh();
                NotifyPropertyChanged("Name");
            }
        }
        
        /// <summary>
        /// Vérifie que l'intervenant peut-être enlevé du dossier, c'est à dire qu'il n'as pas déjà des information.
        /// </summary>
        /// <param name="message">Message de peut-être supression</param>
        /// <returns></returns>
        public bool CanBeRemoved(out string message)
        {
            // The message stays null whenever true is returned; it is set only when an unfinished
            // activity blocks removal.
            message = null;
            // Seul les employeer ont d'autre table associé à leur nom.
            if(!(BTActor.IsEmploye(Intervenor.Actor))
                || Intervenor.Matter.IsNew)
            {
                return true;
            }
            
            // Vérifier si il y a des activités
            bool hasActivity = BTActivity.ActorHasNonCompletedActivity(Intervenor.MatterId, Intervenor.ActorId, Context);
  
            // An employee intervenor on a saved matter is blocked only when that actor still has a
            // non-completed activity on this matter.
            if (hasActivity)
            {
                message = ModelStrings.CannotRemoveIntervenorWithActivities;
                return false;
            }

            return true;

        }

        /// <summary>
        /// Obtenir les critère de validation des activités.
        /// </summary>
        /// <returns>Critère</returns>
        public Criteria GetActiveActivityCriteria()
        {
            // All three conditions are joined with And: activities of this matter, whose assignee
            // actor ids contain this actor, and that are not ended.
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, Intervenor.MatterId), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.AssigneeActorIds, new int[] { Intervenor.ActorId }, Criterion.Operators.Contains), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.Ended, false), Criteria.LogicalOperartors.And);
            return criteria;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Obtient le nom de l'actor associé à l'intervenant
        /// </summary>
        public string Name
        {
            get 
            {
                Actor actor = Intervenor.Actor;
                // An empty string is returned when no actor is loaded.
                return actor != null ? actor.DisplayName : string.Empty;
            }
        }

        /// <summary>
        /// Identifiant de l'actor
        /// </summary>
        public int ActorId
        {
            get { return Intervenor.ActorId; }
            set
            {
                if (Intervenor.ActorId != value)
                {
                    Intervenor.ActorId = value;
                    NotifyPropertyChanged("ActorId");
                    // Name depends on the actor, so it is announced together with ActorId.
                    NotifyPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Obtient ou défini si l'intervenant est une partie adverse
        /// </summary>
        public bool PartieAdverse
        {
            get { return Intervenor.IsAdverseParty; }
            set
            {
                if (Intervenor.IsAdverseParty != value)
                {
                    Intervenor.IsAdverseParty = value;
                    NotifyPropertyChanged("PartieAdverse");
                }
            }
        }

        /// <summary>
        /// Obtient ou défini l'identifiant du role de l'intervenant
        /// </summary>
        public int RoleId
        {
            get { return Intervenor.RoleId; }
            set
            {
                if (Intervenor.RoleId != value)
                {
                    Intervenor.RoleId = value;
                    NotifyPropertyChanged("RoleId");
                    // Clearing the cached role forces Role to rebuild from the new id on its next
                    // read.
                    m_Role = null;
                    NotifyPropertyChanged("Role");
                }
            }
        }

        /// <summary>
        /// Obtient ou défini le rôle de l'intervenant
        /// </summary>
        public ClassificationItemModel Role
        {
            get
            {
                // While the intervenor has no role, the cache stays null and the check is repeated
                // on each read.
                if (m_Role == null && Intervenor.Role != null)
                {
                    m_Role = new ClassificationItemModel(Intervenor.Role);
                }
                return m_Role;
            }
        }
        
        /// <summary>
        /// Obtient la liste des classifications d'intervenants selon la définition de la liste du service lié au rôle
        /// </summary>
        public ClassificationItemLinkCollectionModel Roles
        {
            get
            {
                if (m_Roles == null)
                {
                    // Built once over the intervenor's classification links and kept until
                    // DetachData clears it.
                    m_Roles = new ClassificationItemLinkCollectionModel(Intervenor.Classifications);
                }
                return m_Roles;
            }
        }
        
        /// <summary>
        /// Obtient ou défini la collection d'intervenant-relation de l'intervenant
        /// </summary>
        public IntervenorRelationCollectionModel IntervenorRelationCollectionModel
        {
            get
            {
                if (m_IntervenorRelationCollectionModel == null)
                {
                    // Created on first access over the intervenor's relations; IsValid and
                    // FillErrorMsg read it too, so they build it if needed.
                    m_IntervenorRelationCollectionModel = new IntervenorRelationCollectionModel(Intervenor.Relations);
                }

                return m_IntervenorRelationCollectionModel;
            }
        }
        
        /// <summary>
        /// Obtient ou défini une valeur de référence
        /// </summary>
        public string ReferenceNumber
        {
            get { return Intervenor.ReferenceNumber; }
            set
            {
                if (Intervenor.ReferenceNumber != value)
                {
                    Intervenor.ReferenceNumber = value;
                    NotifyPropertyChanged("ReferenceNumber");
                    // HasReferenceNumber is computed from ReferenceNumber, so it is announced as
                    // well.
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
                // False for both a null and an empty reference number.
                return !string.IsNullOrEmpty(ReferenceNumber);
            }
        }
        
        /// <summary>
        /// Obtient l'ID du dossier associé à l'intervenant
        /// </summary>
        public int MatterId
        {
            get
            {
                return Intervenor.MatterId;
            }
        }
        
         /// <summary>
        /// Obtient le type du matter
        /// </summary>
        public int MatterTypeSystemId
        {
            get
            {
                // A Matter is obtained through the creator on every read, from this intervenor's
                // matter id and context; nothing is cached here.
                Matter matter = Singleton<MatterCreator>.Instance.Create(MatterId, Context);
                return matter.MatterTypeSystemId;
            }
        }

        #endregion

        #region Protected Methods

        protected override void AttachData()
        {
            base.AttachData();

            // A null property name is the usual signal that all properties changed, so bindings
            // re-read every value after new data is attached.
            NotifyPropertyChanged(null);
        }

        protected override void DetachData()
        {
            base.DetachData();
            // Every lazily built cache is dropped so nothing from the previous Intervenor is
            // reused for the next attached object.
            m_Intetevenor = null;
            m_MetaData = null;
            m_Role = null;
            m_Roles = null;
            m_IntervenorRelationCollectionModel = null;
        }

        protected override void InitializeValidationManager()
        {
            // Rules are keyed by property name; the role check is delegated to the Intervenor, and
            // the actor check can only produce a warning.
            this.ValidationManager.Register("Role", this.ValidateRole);
            this.ValidationManager.Register("ActorId", this.ValidateActor);
        }

        protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            // Indentation and bullet placed before each relation error line.
            string prefix = "      • ";
            base.FillErrorMsg(errors,errorLevel);
            // Relation errors are listed under a heading made of the relation collection's name, "
            // - ", and this intervenor's actor name.
            errors.Add(IntervenorRelationCollectionModel.GetCollectionErrorMsg(IntervenorRelationCollectionModel.Name + " - " + Name, prefix, errorLevel));
        }

        public override bool IsValid()
        {
            // Every check runs even after one fails, so errors are gathered on this item and on
            // both child collections in one pass.
            bool isValid = base.IsValid();
            if (!IntervenorRelationCollectionModel.IsValid())
                isValid = false;

            if (!Roles.IsValid())
                isValid = false;
            return isValid;
        }

        #endregion

        #region Private Methods

        private void ValidateRole(ValidationResult result)
        {
            Intervenor.ValidateRole(result);
        }
        private void ValidateActor(ValidationResult result)
        {
            // Only a dirty item whose matter type definition asks for authorized-actor warnings is
            // checked. An actor with no authorized actors gets a warning level, not an error, and
            // any missing object along the chain skips the check.
            if (IsDirty && Intervenor != null && Intervenor.Matter != null)
            {
                if(Intervenor.Matter.MatterTypeRef != null && Intervenor.Matter.MatterTypeRef.MatterTypeDef != null)
                {
                    if (Intervenor.Matter.MatterTypeRef.MatterTypeDef.AuthorizedActorsWarning)
                    {
                        if (Intervenor.Actor != null && !Intervenor.Actor.AuthorizedActors.Any())
                        {
                            result.ErrorLevel = (int)ValidationErrorLevel.Warning;
                            result.ErrorMessage = CoreStrings.IntervenorActorIsNotConfidentialWarning;
                        }
                    }
                }
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Obtient l'objet interne <see cref="Intervenor"/> encapsulé par cet objet.
        /// </summary>
        internal Intervenor Intervenor
        {
            get
            {
                // Cast once from Data and cached until DetachData; null if Data is not an
                // Intervenor.
                if (m_Intetevenor == null)
                {
                    m_Intetevenor = Data as Intervenor;
                }

                return m_Intetevenor;
            }
        }

        /// <summary>
        /// Obtient l'objet interne <see cref="IntervenorLedgerBaseMetaData"/> encapsulé par cet objet.
        /// </summary>
        protected IntervenorLedgerBaseMetaData MetaData
        {
        get
            {
                if (m_MetaData == null)
                {
                // When the intervenor has no ledger metadata yet, a new record is created and
                // attached first, so the following read finds one.
                if (Intervenor.IntervenorLedgerMetaData == null)
                    {
                        Intervenor.MetaDataCollection.SetMetaData<IntervenorLedgerBaseMetaData>(CreateMetaData());
                }
                    // Null if the stored metadata object is not an IntervenorLedgerBaseMetaData.
                    m_MetaData = Intervenor.IntervenorLedgerMetaData.MetaDataObject as IntervenorLedgerBaseMetaData;
                }
                return m_MetaData;
            }
        }

        #endregion

        #region privates

        /// <summary>
        /// Creates a metadata record bound to this object's Id and ClassId, holding a new
        /// IntervenorLedgerBaseMetaData.
        /// </summary>
        private MetaData CreateMetaData()
        {
            MetaData metaData = new MetaData(Context);
            metaData.ObjectId = Id;
            metaData.ObjectClassId = ClassId;
            metaData.MetaDataObject = new IntervenorLedgerBaseMetaData();

            return metaData;
        }

        #endregion

        #region private attribute

        private ClassificationItemLinkCollectionModel m_Roles;
        private Intervenor m_Intetevenor;
        private IntervenorLedgerBaseMetaData m_MetaData;
        private ClassificationItemModel m_Role;
        private IntervenorRelationCollectionModel m_IntervenorRelationCollectionModel;
        #endregion
    }
}
