/*
 * Models a matter's reference persons: the intervenors in an IntervenorCollection whose role is a
 * reference-person role for the given matter type and external flag, each wrapped in an
 * IntervenorCollectionItemModel. Roles holds the allowed reference-person roles and is loaded on
 * first use. The Set… methods fill one role from an actor card's responsible or respondent id.
 * SyncClientMatterIntervenors rebuilds the list from a client's intervenors. Items inserted while
 * synchronizing get their Intervenor pointed at the Matter that owns the source collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Core.Filter;
using OBVATO.Classes;
using OBVATO.Core;

namespace OBVATO.Business.Model
{
    public class ReferencePersonCollectionModel : BusinessObjectCollectionModel<IntervenorCollectionItemModel, Intervenor>
    {
        #region Constructors

        /// <summary>
        /// The context, matter type and external flag are stored before InitializeCollection is
        /// called.
        /// </summary>
        public ReferencePersonCollectionModel(IntervenorCollection intervenors, int matterTypeSystemId, bool isExternal, Context context)
            : base(intervenors)
        {
            m_Context = context;
            m_IsExternal = isExternal;
            m_MatterTypeSystemId = matterTypeSystemId;
            InitializeCollection();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Unlike the base, this adds each intervenor's roles message as one more entry to count.
        /// Lines are joined with newlines only and no separator is put in front; separator is
        /// passed only to the nested roles call. Two intervenors with the same role error therefore
        /// give a single line ending in " (2)".
        /// </summary>
        public override string GetCollectionErrorMsg(string separator, int errorLevel = 0)
        {
            string msg = string.Empty;
            List<Tuple<string, int>> tupleMessages = new List<Tuple<string, int>>();
            foreach (IntervenorCollectionItemModel intervenor in this)
            {
                List<string> messages = intervenor.ValidationManager.GetMessages(errorLevel).ToList();

                string rolesMsg = intervenor.Roles.GetCollectionErrorMsg(separator, errorLevel);
                if (!string.IsNullOrEmpty(rolesMsg))
                {
                    messages.Add(rolesMsg);
                }

                foreach (string message in messages)
                {
                    // Same merge as the base: the entry is removed and re-added, so output order
                    // follows each message's latest occurrence.
                    Tuple<string, int> item = tupleMessages.FirstOrDefault(x => x.Item1 == message);
                    if (item != null)
                    {
                        tupleMessages.Remove(item);
                        tupleMessages.Add(new Tuple<string, int>(message, item.Item2 + 1));
                    }
                    else
                    {
                        tupleMessages.Add(new Tuple<string, int>(message, 1));
                    }
                }
            }

            if (tupleMessages.Count > 0)
            {
                msg = string.Join(Environment.NewLine, tupleMessages.Select(x => x.Item2 > 1 ? string.Format("{0} ({1})", x.Item1, x.Item2) : x.Item1));
            }

            return msg;
        }

        /// <summary>
        /// Translates a role system id into a role from Roles, then returns the first item holding
        /// that role's Id. Returns null when the role is not a reference-person role here, or when
        /// no item has it.
        /// </summary>
        public IntervenorCollectionItemModel GetIntervenorBySystemId(int intervenorRoleSystemId)
        {
            ClassificationItem role = Roles.FirstOrDefault(x => x.SystemId == intervenorRoleSystemId);
            if (role == null)
            {
                return null;
            }

            return this.FirstOrDefault(x => x.RoleId == role.Id);
        }

        /// <summary>
        /// Acts only when the card has a positive ResponsibleId. If an item already holds the
        /// client-responsible role, only its actor is replaced. Otherwise a new intervenor with
        /// that actor is added, and its role is set after Add. Returns silently if the actor can't
        /// be created or the role is not in Roles.
        /// </summary>
        public void SetClientResponsible(IActorMatterCard client)
        {
            if (client != null && client.ResponsibleId.HasValue && client.ResponsibleId.Value > 0)
            {
                Actor actor = Singleton<ActorCreator>.Instance.Create(client.ResponsibleId.Value, m_Context);
                ClassificationItem role = Roles.FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.ClientResponsible);
                if (actor == null || role == null) return;
                
                IntervenorCollectionItemModel intervenorModel = this.FirstOrDefault(x => x.RoleId == role.Id);
                if (intervenorModel == null)
                {
                    IntervenorCollectionItemModel newItemModel = new IntervenorCollectionItemModel(new Intervenor(m_Context) { Actor = actor });
                    this.Add(newItemModel);
                    newItemModel.RoleId = role.Id;
                }
                else
                {
                    intervenorModel.ActorId = actor.Id;
                }
            }
        }

        /// <summary>
        /// Same pattern as SetClientResponsible, using the supplier card's ResponsibleId and the
        /// supplier-responsible role.
        /// </summary>
        public void SetSupplierResponsible(IActorMatterCard supplier)
        {
            if (supplier != null && supplier.ResponsibleId.HasValue && supplier.ResponsibleId.Value > 0)
            {
                Actor actor = Singleton<ActorCreator>.Instance.Create(supplier.ResponsibleId.Value, m_Context);
                ClassificationItem role = Roles.FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.SupplierResponsible);
                if (actor == null || role == null) return;

                IntervenorCollectionItemModel intervenorModel = this.FirstOrDefault(x => x.RoleId == role.Id);
                if (intervenorModel == null)
                {
                    IntervenorCollectionItemModel newItemModel = new IntervenorCollectionItemModel(new Intervenor(m_Context) { Actor = actor });
                    this.Add(newItemModel);
                    newItemModel.RoleId = role.Id;
                }
                else
                {
                    intervenorModel.ActorId = actor.Id;
                }
            }
        }

        /// <summary>
        /// Uses RespondentId instead of ResponsibleId and fills the client-respondent role.
        /// </summary>
        public void SetClientRespondant(IActorMatterCard client)
        {
            if (client != null && client.RespondentId.HasValue && client.RespondentId.Value > 0)
            {
                Actor actor = Singleton<ActorCreator>.Instance.Create(client.RespondentId.Value, m_Context);
                ClassificationItem role = Roles.FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.ClientRespondant);
                if (actor == null || role == null) return;

                IntervenorCollectionItemModel intervenorModel = this.FirstOrDefault(x => x.RoleId == role.Id);
                if (intervenorModel == null)
                {
                    IntervenorCollectionItemModel newItemModel = new IntervenorCollectionItemModel(new Intervenor(m_Context) { Actor = actor });
                    this.Add(newItemModel);
                    newItemModel.RoleId = role.Id;
                }
                else
                {
                    intervenorModel.ActorId = actor.Id;
                }
            }
        }

        /// <summary>
        /// Reads the card's ResponsibleId, the same id SetClientResponsible uses, but fills the
        /// matter-responsible role.
        /// </summary>
        public void SetMatterResponsible(IActorMatterCard client)
        {
            if (client != null && client.ResponsibleId.HasValue && client.ResponsibleId.Value > 0)
            {
                Actor actor = Singleton<ActorCreator>.Instance.Create(client.ResponsibleId.Value, m_Context);
                ClassificationItem role = Roles.FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.MatterResponsible);
                if (actor == null || role == null) return;

                IntervenorCollectionItemModel intervenorModel = this.FirstOrDefault(x => x.RoleId == role.Id);
                if (intervenorModel == null)
                {
                    IntervenorCollectionItemModel newItemModel = new IntervenorCollectionItemModel(new Intervenor(m_Context) { Actor = actor });
                    this.Add(newItemModel);
                    newItemModel.RoleId = role.Id;
                }
                else
                {
                    intervenorModel.ActorId = actor.Id;
                }
            }
        }

        /// <summary>
        /// Rebuilds the list in three steps. First it drops every item whose role is not Client,
        /// role-less items included. Next it adds one item per eligible role link of the given
        /// intervenors. Last it adds an empty slot for each of client responsible, matter
        /// responsible and client respondent that is still missing. For example, if the input
        /// supplies only a matter-responsible link, slots are added for the other two.
        /// </summary>
        public void SyncClientMatterIntervenors(IEnumerable<Intervenor> intervenors)
        {
            List<IntervenorCollectionItemModel> toRemove = this.Where(x => x.Role == null || x.Role.SystemId != IntervenorRoleSystemIds.Client).ToList();
            foreach (IntervenorCollectionItemModel x in toRemove)
            {
                this.Remove(x);
            }

            foreach (Intervenor intervenor in intervenors)
            {
                foreach (ClassificationItemLink role in intervenor.Classifications)
                {
                    if (role.ClassificationItem.SystemId != IntervenorRoleSystemIds.Client &&
                        Roles.Any(x => x.Id == role.ClassificationItemId))
                    {
                       // Only the actor is copied into a new Intervenor. An intervenor with two
                       // eligible roles therefore yields two items.
                       IntervenorCollectionItemModel model = new IntervenorCollectionItemModel(new Intervenor(m_Context) { Actor = intervenor.Actor });
                       model.RoleId = role.ClassificationItem.Id;
                       this.Add(model);
                    }
                }
            }

            int[] refPersIds = new int[]{ IntervenorRoleSystemIds.ClientResponsible, IntervenorRoleSystemIds.MatterResponsible, IntervenorRoleSystemIds.ClientRespondant };

            foreach (int refPerId in refPersIds)
            {
                ClassificationItem role = Roles.FirstOrDefault(x => x.SystemId == refPerId);
                // No slot is added when the role is not among Roles for this matter type and flag.
                if (role != null && !this.Any(x => x.RoleId == role.Id))
                {
                    // The slot has ActorId 0, so the role gets a row before an actor is chosen.
                    IntervenorCollectionItemModel model = new IntervenorCollectionItemModel(new Intervenor(m_Context) { ActorId = 0 });
                    model.RoleId = role.Id;
                    this.Add(model);
                }
            }
        }

        /// <summary>
        /// Keeps source intervenors with no role, or whose role is a reference-person role for the
        /// matter type and external flag. For matter type 19, an intervenor with the
        /// JurisMandatAssigne role is skipped unless the permission check with -910 and 1 passes
        /// for its context.
        /// </summary>
        protected override void DoInitializeCollection()
        {
            foreach (Intervenor intervenor in m_SourceCollection)
            {
                if (intervenor.Role == null ||
                    BTIntervenor.IsIntervenorReferencePersonRole(intervenor.Role, m_MatterTypeSystemId, m_IsExternal))
                {
                    if (m_MatterTypeSystemId == 19 &&
                        intervenor.HasRole(IntervenorRoleSystemIds.JurisMandatAssigne) &&
                        !Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(-910, 1, intervenor.Context))
                    {
                        continue;
                    }

                    this.Add(CreateItem(intervenor));
                }
            }
        }

        protected override IntervenorCollectionItemModel CreateItem(Intervenor sourceItem)
        {
            return new IntervenorCollectionItemModel(sourceItem);
        }

        protected override Intervenor GetSourceItem(IntervenorCollectionItemModel item)
        {
            return item.Intervenor;
        }

        /// <summary>
        /// Sets the item's intervenor Matter to the Matter that owns the source collection. Does
        /// nothing if the source is not an IntervenorCollection or its Parent is not a Matter.
        /// </summary>
        protected override void SetCollectionParent(IntervenorCollectionItemModel item)
        {
            IntervenorCollection intervenors = m_SourceCollection as IntervenorCollection;
            if (intervenors != null)
            {
                Matter matter = intervenors.Parent as Matter;
                if (matter != null)
                {
                    Intervenor intervenor = item.Intervenor;
                    intervenor.Matter = matter;
                }
            }
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Cache behind Roles; null until it is first read.
        /// </summary>
        List<ClassificationItem> m_Roles;
        Context m_Context;
        int m_MatterTypeSystemId;
        bool m_IsExternal;

        #endregion
        
        #region Properties

        public override string Name
        {
            get 
            {
                return ModelStrings.ReferencePersonCollectionModelName;
            }
        }

        /// <summary>
        /// Loaded once with the context, matter type and external flag from the constructor. These
        /// fields are assigned only there, so the cached list matches them for the life of the
        /// model.
        /// </summary>
        public List<ClassificationItem> Roles
        {            
            get 
            {
                if (m_Roles == null)
                {
                    m_Roles = BTIntervenor.GetReferencePersonRoles(m_Context, m_MatterTypeSystemId, m_IsExternal);
                }

                return m_Roles;
            }
        }

        #endregion
    }
}
