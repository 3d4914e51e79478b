/*
 * Fills in the default reference persons when a matter is created through the wizard. An info
 * bureau's actor is added under the client roles, and the current user is added under the
 * responsible role. Roles come only from those allowed for the matter's type and external flag, so
 * a role that is not in that list is silently skipped. The client actor is the matter's own info
 * bureau, or else the default info bureau.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccessLayer.CoreST;
using OBVATO.Core.DataObjects;
using OBVATO.Classes;
using OBVATO.Utilities;
using OBVATO.Business.Model;

namespace OBVATO.Business.Model
{
  public class JurisZoneMatterWizardModel : MatterWizardModel
  {
    #region Constructors

    public JurisZoneMatterWizardModel(Context context, int? matterTypeSystemId = null)
      : base(context, matterTypeSystemId)
    { }

    public JurisZoneMatterWizardModel(Context context, ClassificationItem matterType = null)
      : base(context, matterType)
    { }

    #endregion

    protected override void AddDefautReferencePerson()
    {
      // Without a matter model there is no collection to fill, so nothing is added.
      if (MatterModel == null) return;

      CoreModule coreModule = CoreModule.GetCoreModule(Context);
      List<ClassificationItem> classificationItems = BTIntervenor.GetReferencePersonRoles(Context, MatterModel.TypeSystemId, MatterModel.IsExternal);
      var intervenors = MatterModel.ReferencePersonCollectionModel;
      // Stays 0 when neither the matter nor the default lookup yields an info bureau, and the
      // client intervenors are then still added with actor id 0.
      int actorId = 0;
      if (MatterModel.InfoBureauRef != null)
      {
        actorId = MatterModel.InfoBureauRef.ActorId;
      }
      else
      {
        InfoBureau infoBureau = BTInfoBureau.GetDefaultInfoBureau(Context);
        if (infoBureau != null)
        {
          actorId = infoBureau.ActorId;
        }
      }
      // With client management on, one intervenor is added under the single Client role. Otherwise
      // one intervenor per allowed role in ClientsRoleIds is added, all for the same actor; two
      // matching roles give two intervenors.
      if (coreModule.GetManageClients())
      {
        ClassificationItem clientRole = classificationItems.FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.Client);
        if (clientRole != null) intervenors.Add(new IntervenorCollectionItemModel(new Intervenor(Context) { ActorId = actorId, RoleId = clientRole.Id }));
      }
      else
      {
        var rolesClients = classificationItems.Where(x => IntervenorRoleSystemIds.ClientsRoleIds.Contains(x.SystemId));
        foreach (var role in rolesClients)
        {
          intervenors.Add(new IntervenorCollectionItemModel(new Intervenor(Context) { ActorId = actorId, RoleId = role.Id }));
        }
      }
   
      //add current user as Ref person with Resp role
      var currentUserActorId = Context.GetCurrentUserActorId();      
      // The current user is added only if MatterResponsible is among the allowed roles.
      var responsibleRole = classificationItems.FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.MatterResponsible);
      if (responsibleRole != null) intervenors.Add(new IntervenorCollectionItemModel(new Intervenor(Context) { ActorId = currentUserActorId, RoleId = responsibleRole.Id }));
    }
  }
}
