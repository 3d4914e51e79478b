/*
 * Copies client records from the source into the target context in ascending id order, limited by
 * Initialize to a set of actor ids when any are given. Each client is rebuilt with its actor,
 * respondent, responsible, address, email and tax-group ids translated through the migration
 * mappings. Its template ids are cleared, and its client metadata is cloned. Its referencements
 * are copied only after the client saves, because each one needs the new client id. The
 * source-to-target pair goes into ClientMapping last.
 */
#region

using System.Linq;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Utilities.Extensions;

#endregion

namespace OBVATO.ImportExport
{
    internal class ClientImporter : BaseImporter<ClientBO, ClientBO>
    {
        #region Methods

        ///<summary>
        /// Initializes a new instance of the <see cref="ClientImporter" /> class.
        /// </summary>
        /// <param name="context">Context.</param>
        public ClientImporter(MigrationContext context)
            : base(context, "clients", 
                   (x) =>
                       {
                           ClientBOCollection rv = new ClientBOCollection(x);
                           rv.SortDescriptor.Add(ClientBO.Entity, StandardAttributes.Id, SortOrder.Ascending,
                               SortNullOptions.NullsFirst);
                           return rv;
                       })
        {
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected override Status Initialize()
        {
            // The actor filter applies only when ClientActorIds holds at least one id; a null or
            // empty list leaves Criteria untouched.
            if ((this.Context.ClientActorIds != null) && (this.Context.ClientActorIds.Count() > 0))
            {
                this.Criteria = new Criterion(ClientBO.Entity, ClientBOAttributes.ActorId, this.Context.ClientActorIds,
                                              Criterion.Operators.In);
            }

            return base.Initialize();
        }

        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is validate; otherwise, <c>false</c>.
        /// </returns>
        public override bool Validate()
        {
            return true;
        }

        /// <summary>
        /// Imports the specified object.
        /// </summary>
        /// <param name="from">From.</param>
        /// <returns>
        /// Status.
        /// </returns>
        protected override Status Import(ClientBO from)
        {
            ClientBO to = new ClientBO(Context.ContextTo);
            to.CopyFrom(from, false, ClientBOAttributes.ActorId,
                        ClientBOAttributes.RespondantId, ClientBOAttributes.ResponsibleId,
                        ClientBOAttributes.CorrespondingAddressId, ClientBOAttributes.Number);
            // With UseSourceNumbers set, prefix "M" and source number 1042, for example, give the
            // target number "M1042".
            if (Context.UseSourceNumbers)
            {
                to.Number = Context.NumberPrefix + from.Number;
            }
            to.ClientData = MigrationUtils.CloneBaseMetaData(from.ClientData).CastTo<Client>();
            to.ActorId = this.Context.Mappings.ActorMapping.Get(from.ActorId);
            if (from.RespondentId != null)
                to.RespondentId = this.Context.Mappings.ActorMapping.Get(from.RespondentId.Value);
            // The responsible is mapped only when the context allows that source id, and a mapped
            // result of 0 counts as no target actor, leaving ResponsibleId unchanged.
            if (from.ResponsibleId != null && this.Context.ResponsibleCanBeImported(from.ResponsibleId.Value))
            {
                int responsibleId = this.Context.Mappings.ActorMapping.Get(from.ResponsibleId.Value);
                if (responsibleId != 0)
                {
                    to.ResponsibleId = this.Context.Mappings.ActorMapping.Get(from.ResponsibleId.Value);
                }
            }
            if (from.CorrespondingAddressId != null)
                to.CorrespondingAddressId = this.Context.Mappings.AddressMapping.Get(from.CorrespondingAddressId.Value);
            // A null source list leaves the target's emails as they are; otherwise the list is
            // cleared first so it holds only the mapped ids, one per source id in source order.
            if(from.EmailIds!=null)
            {
                to.EmailIds.Clear();
                foreach (int item in from.EmailIds)
                {
                    to.EmailIds.Add(Context.Mappings.EmailMapping.Get(item));
                }
            }
            if (from.TaxGroupClassificationItemId !=null)
                to.TaxGroupClassificationItemId = Context.Mappings.ClassificationItemMapping.Get(from.TaxGroupClassificationItemId.Value);
            // Both template ids are cleared rather than mapped, so the imported client has no
            // invoice or account statement template.
            to.InvoiceTemplateId = null;
            to.AccountStatementTemplateId = null;
            
            // Link to classification item
            MigrationUtils.TransfertClassificationItemLink(to, from.Classifications, Context);
            Status rv = to.Save();
            // On failure neither the referencements nor the ClientMapping entry are written.
            if (rv != Status.Ok)
            {
                Log.Error("Client no {0} cannot be imported!", from.Number);

                return rv;
            }
            // Transfert referencement
            foreach (Referencement item in from.Referencements)
            {
                int actorId = this.Context.Mappings.ActorMapping.Get(item.ActorId);
                // A referencement whose actor maps to 0 is skipped and gets no
                // ReferencementMapping entry.
                if (actorId != 0)
                {
                    Referencement reference = new Referencement(to.Context);
                    reference.CopyFrom(item, false, ReferencementAttributes.ObjectId, ReferencementAttributes.ActorId);
                    reference.ObjectId = to.Id;
                    reference.ActorId = actorId;
                    reference.Save();
                    this.Context.Mappings.ReferencementMapping.Add(item.Id, reference.Id);
                }
            }
            // Because this comes after the early return, ClientMapping only ever holds clients
            // that saved.
            Context.Mappings.ClientMapping.Add(from.Id, to.Id);

            return rv;
        }
        #endregion
    }
}
