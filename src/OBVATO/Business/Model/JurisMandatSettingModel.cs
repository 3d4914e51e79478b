/*
 * Manages an entity database's public visitor access. Load checks whether the database's data kind
 * is JurisMandat and looks up the invited-users login with access type "JMANONYMOUS". From that
 * login it sets the enabled flag, the actor, the actor's display name and a hub URL. Save
 * validates, activates or deactivates the visitor user against both the entity and hub contexts,
 * and then reloads. Load should run before Save, because validation relies on the login id that
 * Load records.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Business.Model
{
    public class JurisMandatSettingModel : ValidableObjectModel
    {
        private Context m_EntityContext;
        private Context m_HubContext;

        private string m_EntityKey;
        private string m_HubApiUrl;
        /// <summary>
        /// Id of the visitor login found by Load, or 0 when none exists; validation excludes this
        /// login so the current visitor's own actor is not reported as taken.
        /// </summary>
        private int m_FreeUserId;

        /// <summary>
        /// Filled on the first read and never reset, so later Load or Save calls do not refresh it.
        /// </summary>
        private IEnumerable<KeyValuePair<int, string>> m_AvailableFormGroups; 

        public JurisMandatSettingModel(Context entityContext, Context hubContext, string entityKey, string hubApiUrl)
        {
            m_EntityContext = entityContext;
            m_HubContext = hubContext;
            m_EntityKey = entityKey;
            m_HubApiUrl = hubApiUrl;
        }

        public bool IsJurisMandatDatabase { get; set; }
        public bool PublicAccessEnabled { get; set; }
        public string PublicAccessUrl { get; set; }
        public int PublicAccessActorId { get; set; }
        public string PublicAccessActorName { get; set; }

        public IEnumerable<KeyValuePair<int, string>> AvailableFormGroups
        {
            get
            {
                // Only enabled form groups are loaded, as id and name pairs; ToList makes the
                // query run once.
                if(m_AvailableFormGroups == null)
                {
                    FormGroupCollection coGroups = new FormGroupCollection(m_EntityContext);
                    coGroups.Load(new Criterion(BusinessEntity.FormGroup, FormGroupAttributes.Enabled, true));
                    m_AvailableFormGroups = coGroups.Select(x => new KeyValuePair<int, string>(x.Id, x.Name.Value)).ToList();
                }
                return m_AvailableFormGroups;
            }
        }

        public void Load()
        {
            var coreModule = Core.CoreModule.GetCoreModule(m_EntityContext);
            IsJurisMandatDatabase = string.Equals(coreModule.GetDataKind(), "JCDb_JurisMandat", System.StringComparison.InvariantCultureIgnoreCase);

            var enterpriseInvitedUser = Core.BusinessTools.BTUserLogin.GetByRoleSystemId(Classes.RoleSystemId.InvitedUsers, m_EntityContext);
            // Null when the role yields no logins or none has the anonymous access type; otherwise
            // the first matching login.
            UserLogin invitedUser = (enterpriseInvitedUser != null && enterpriseInvitedUser.Any()) ? enterpriseInvitedUser.FirstOrDefault(x => x.AccessTypeCode == "JMANONYMOUS") : null;

            PublicAccessEnabled = invitedUser != null && invitedUser.IsEnabled;
            PublicAccessActorId = invitedUser != null ? invitedUser.ActorId : 0;
            PublicAccessActorName = invitedUser != null && invitedUser.Actor != null ? invitedUser.Actor.DisplayName : "";
            // PublicAccessEnabled being true implies invitedUser is non-null here. Each query
            // value is escaped, and m_HubApiUrl is joined directly before "api/", so it has to end
            // with a slash. For key "K" the entry value is "public/K/form-wizard".
            PublicAccessUrl = PublicAccessEnabled ? string.Format("{0}api/public-url?entity={1}&user={2}&entry={3}", m_HubApiUrl, System.Uri.EscapeUriString(m_EntityKey), System.Uri.EscapeUriString(invitedUser.UserName), System.Uri.EscapeUriString("public/" + m_EntityKey + "/form-wizard")) : "";

            m_FreeUserId = (invitedUser != null ? invitedUser.Id : 0);
        }

        public Core.DataObjects.Status Save()
        {
            if (IsValid())
            {
                // For other databases nothing is written, yet the model still reloads and reports
                // OK.
                if (IsJurisMandatDatabase)
                {
                    if (PublicAccessEnabled)
                    {
                        var result = Core.MultiEntities.BusinessTools.BTAccount.ActivateJurisMandatVisitorUser(m_EntityContext, m_HubContext, PublicAccessActorId);
                        // A null result stops before Load, so the edited values stay in the
                        // properties.
                        if (result == null)
                            return Core.DataObjects.Status.Failed;
                    }
                    else
                        Core.MultiEntities.BusinessTools.BTAccount.DeactivateJurisMandatVisitorUser(m_EntityContext, m_HubContext);
                }

                // Reloading replaces the edited values and m_FreeUserId with what is now stored.
                Load();

                return Core.DataObjects.Status.OK;
            }

            return Core.DataObjects.Status.RuleViolation;

        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();

            // The rule is keyed by property name, so its error attaches to PublicAccessActorId.
            ValidationManager.Register("PublicAccessActorId", new Core.DataObjects.ValidationRuleMethod(ValidatePublicAccessActorId));
        }

        private void ValidatePublicAccessActorId(Core.DataObjects.ValidationResult result)
        {
            if (PublicAccessEnabled)
            {
                // 0 means no actor was chosen.
                if (PublicAccessActorId == 0)
                    result.ErrorMessage = ModelStrings.JurisMandatSettingEmptyActorError;
                else
                {
                    var coUsers = new UserLoginCollection(m_EntityContext);
                    Criteria filter = new Criteria();
                    filter.Add(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.ActorId, PublicAccessActorId), Criteria.LogicalOperartors.And);
                    // Counts other logins already bound to this actor; any nonzero count rejects
                    // the choice.
                    filter.Add(new Criterion(CoreLoginEntity.UserLogin, Core.DataObjects.StandardAttributes.Id, m_FreeUserId, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
                    if(coUsers.QueryCount(filter) != 0)
                        result.ErrorMessage = ModelStrings.JurisMandatSettingExistingActorError;
                }
            }
        }
    }
}
