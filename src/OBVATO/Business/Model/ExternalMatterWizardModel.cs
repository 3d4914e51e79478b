/*
 * Drives the wizard that creates an external matter under an existing matter. CreateMatterModel
 * builds a matter of the chosen type, makes the existing matter its parent, marks it external,
 * prefills its description from the parent's number and turns off custom metadata validation on
 * the model. AddDefautReferencePerson then fills the reference-person collection with intervenors
 * for the roles allowed for that type. It first adds supplier or client rows depending on the type
 * and on the module settings, then adds rows that copy the parent matter's ERD and client actors.
 * Roles that are missing are skipped, not reported.
 */
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using System.Linq;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// La classe qui gere les étapes de création d'une matière Externe
    /// </summary>
    public class ExternalMatterWizardModel : MatterWizardModel
    {

        #region Fields
        /// <summary>
        /// Id of the existing matter. CreateMatterModel makes it the new matter's ParentId, and
        /// AddDefautReferencePerson reloads that matter to copy its intervenors.
        /// </summary>
        private int m_FromMatterId;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalMatterWizardModel"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="fromMatterId">From matter id.</param>
        /// <param name="matterTypeSystemId">The matter type system id.</param>
        public ExternalMatterWizardModel(Context context, int fromMatterId, int? matterTypeSystemId = null)
            : base(context, matterTypeSystemId, null)
        {
            m_FromMatterId = fromMatterId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalMatterWizardModel"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="fromMatterId">From matter id.</param>
        /// <param name="matterType">Type of the matter.</param>
        public ExternalMatterWizardModel(Context context, int fromMatterId, ClassificationItem matterType = null)
            : base(context, matterType, null)
        {
            m_FromMatterId = fromMatterId;
        }

        #endregion Constructors

        #region protected methods

        protected override MatterModel CreateMatterModel()
        {
            Matter matter = BTMatter.CreateMatter(NewMatterType, m_Context);
            // ParentId is assigned before Parent is read on the next lines, so the description
            // check sees the chosen parent.
            matter.ParentId = m_FromMatterId;
            matter.IsExternal = true;
            if (matter.Parent != null)
            {
                // When Parent does not resolve, the description stays as BTMatter.CreateMatter
                // left it. Otherwise the parent's Number is the format argument.
                matter.Description = string.Format(ModelStrings.ExternalMatterInitialDescription, matter.Parent.Number);
            }
            var returnMatter = OBVATO.Business.Model.MatterModel.Create(matter, true);
            // Custom metadata validation is switched off on the returned model.
            returnMatter.DisableMatterCustomMetaDataValidation = true;
            return returnMatter;
        }

        protected override void AddDefautReferencePerson()
        {
            // Does nothing until CreateMatterModel has produced a matter model.
            if (MatterModel == null) return;

            // The core module is used only to read the manage-suppliers and manage-clients
            // settings below.
            CoreModule context = CoreModule.GetCoreModule(Context);

            // Which roles are offered depends on the type system id and on the external flag.
            // Every role lookup below searches only this list.
            var roles = BTIntervenor.GetReferencePersonRoles(Context, this.MatterModel.TypeSystemId, this.MatterModel.IsExternal);
            var collection = this.MatterModel.ReferencePersonCollectionModel;

            // Type system id 14 takes the supplier branch. Any other type takes the client branch.
            if (this.MatterModel.TypeSystemId == 14)
            {
                if (context.GetManageSuppliers())
                {
                    var supplierRole = roles.FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.Supplier);
                    if (supplierRole != null)
                    {
                        // The supplier row uses m_FromActorId when it has a value, and 0
                        // otherwise. The responsible row below always starts with ActorId 0.
                        var actorid = m_FromActorId.HasValue ? m_FromActorId.Value : 0;
                        collection.Add(new IntervenorCollectionItemModel(new Intervenor(Context) { ActorId = actorid, RoleId = supplierRole.Id }));
                    }
                    var supplierRespondantRole = roles.FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.SupplierResponsible);
                    if (supplierRespondantRole != null)
                        collection.Add(new IntervenorCollectionItemModel(new Intervenor(Context) { ActorId = 0, RoleId = supplierRespondantRole.Id }));
                }
            }
            else
            {
                if (context.GetManageClients())
                {
                    var clientRole = roles.FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.Client);
                    if (clientRole != null)
                    {
                        var actorid = m_FromActorId.HasValue ? m_FromActorId.Value : 0;
                        collection.Add(new IntervenorCollectionItemModel(new Intervenor(Context) { ActorId = actorid, RoleId = clientRole.Id }));
                    }
                    var clientRespondantRole = roles.FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.ClientResponsible);
                    if (clientRespondantRole != null)
                        collection.Add(new IntervenorCollectionItemModel(new Intervenor(Context) { ActorId = 0, RoleId = clientRespondantRole.Id }));
                }
                else
                {
                    // When clients are not managed, one row is added for each offered role whose
                    // SystemId is in ClientsRoleIds, all with the same actor id. For example, two
                    // matching roles give two rows.
                    var clientsRoles = roles.Where(x => IntervenorRoleSystemIds.ClientsRoleIds.Contains(x.SystemId));
                    foreach (var clientsRole in clientsRoles)
                    {
                        var actorid = m_FromActorId.HasValue ? m_FromActorId.Value : 0;
                        collection.Add(new IntervenorCollectionItemModel(new Intervenor(Context) { ActorId = actorid, RoleId = clientsRole.Id }));
                    }
                }
            }

            // Reloads the parent matter to find its ERD and client intervenors. If either is
            // missing, its actor id falls back to 0.
            var fromMatter = MatterCreator.Instance.Create(m_FromMatterId, Context);
            var erdinterv = BTIntervenor.GetERD(fromMatter);
            var erdactorid = erdinterv != null ? erdinterv.ActorId : 0;
            var clientintervs = BTIntervenor.GetClient(fromMatter);
            var clientactorid = clientintervs != null ? clientintervs.ActorId : 0;

            // These four rows are added after the type-specific rows, in this order. The
            // matter-responsible row takes the parent's ERD actor, the external-matter-client row
            // takes the parent's client actor, and the other two start at 0.
            var responsableRole = roles.FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.MatterResponsible);
            if (responsableRole != null)
                collection.Add(new IntervenorCollectionItemModel(new Intervenor(Context) { ActorId = erdactorid, RoleId = responsableRole.Id }));

            var clientRespondantRoleARemplir = roles.FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.ClientRespondant);
            if (clientRespondantRoleARemplir != null)
                collection.Add(new IntervenorCollectionItemModel(new Intervenor(Context) { ActorId = 0, RoleId = clientRespondantRoleARemplir.Id }));
            var responsableRoleAMatter = roles.FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.ExternalMatterResponsible);
            if (responsableRoleAMatter != null)
                collection.Add(new IntervenorCollectionItemModel(new Intervenor(Context) { ActorId = 0, RoleId = responsableRoleAMatter.Id }));
            var clientRoleAMatter = roles.FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.ExternalMatterClient);
            if (clientRoleAMatter != null)
                collection.Add(new IntervenorCollectionItemModel(new Intervenor(Context) { ActorId = clientactorid, RoleId = clientRoleAMatter.Id }));
        }

        #endregion protected methods
    }
}
