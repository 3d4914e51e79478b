/*
 * Migrates the "data_je_contentieux" schema to this level. It first runs the inherited migration,
 * then adds eleven intervenor role classification items under a migration context. Each item
 * starts as a helper holding a code, French and English labels, a system id and an array of ids.
 * Data_JEContentieux_Schema_1_0.CreateClassificationItem turns each helper into an item, which is
 * then saved. The parent is Data_JEContentieux_Schema_1_1, and data access comes from a
 * DAData_JEContentieux_Schema_1_2.
 */
using System.Collections.Generic;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Data;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Types;

namespace OBVATO.Core.DataObjects
{
  public sealed class Data_JEContentieux_Schema_1_2 : Schema
  {
    /// <summary>
    /// Filled on the first read of Log and reused afterwards; Migrate uses it to report a failed
    /// save.
    /// </summary>
    private Logger m_logger;
    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.Data_JE_Schema_1_2");
        }
        return m_logger;
      }
    }


    public Data_JEContentieux_Schema_1_2() : base("data_je_contentieux")
    {
      AddParent("Data_JEContentieux_Schema_1_1");
    }

    internal override DASchema GetDataAccessInstance(DbStorage storage)
    {
      return new DAData_JEContentieux_Schema_1_2(storage);
    }

    protected override Status Migrate(DbStorage storage, IJCProgress progress)
    {
      // The inherited migration runs first, and any non-success status is returned at once, so no
      // items are added after a failed base step.
      Status status = base.Migrate(storage, progress);

      if (status != Status.Success)
      {
        return status;
      }

      // The context marks this work as a migration run under user code "jcupdate", against the
      // same storage the base step used.
      Context context = new Context() { Storage = storage };
      context.CurrentUserCode = "jcupdate";
      context.Mode = ContextMode.Migration;

      // These ids fill the helpers' int arrays; for example XPRO gets {1, 7, 13} and XPRT gets {1,
      // 2, 3, 13}.
      int employerRoleId = 1;
      int expertRoleId = 2;
      int experRoleId = 3;
      int lesseRoleId = 7;
      int Sst11Id = 13;

      // The matter type items are passed into each item creation together with the intervenor role
      // definition fetched below.
      ClassificationItemCollection matterClassification = BTClassification.GetClassificationDef(context, ClassificationSystemIds.MatterTypes).Items;
      List<ClassificationItemCreatorHelper> pendingMatterTypeItemsCoreSystem = new List<ClassificationItemCreatorHelper>()
      {
        new ClassificationItemCreatorHelper("EMPR", "Employeur", "Employer", OBVATO.Classes.IntervenorRoleSystemIds.Employer, new int[]{employerRoleId,Sst11Id}),
        new ClassificationItemCreatorHelper("OCCU", "Occupant", "Occupant", OBVATO.Classes.IntervenorRoleSystemIds.Occupant, new int[]{employerRoleId,Sst11Id}),
        new ClassificationItemCreatorHelper("XPRO", "Exproprié", "Expropriated", OBVATO.Classes.IntervenorRoleSystemIds.Expropriated, new int[]{employerRoleId,lesseRoleId,Sst11Id}),
        new ClassificationItemCreatorHelper("LESE", "Locataire", "Lessee", OBVATO.Classes.IntervenorRoleSystemIds.Lessee, new int[]{employerRoleId,lesseRoleId,Sst11Id}),
        new ClassificationItemCreatorHelper("HOSP", "Responsable de l'hôpital", "In charge of the hospital", OBVATO.Classes.IntervenorRoleSystemIds.InChargeHospital, new int[]{Sst11Id}),
        new ClassificationItemCreatorHelper("DTPY", "Tiers désigné", "Designated third party", OBVATO.Classes.IntervenorRoleSystemIds.DesignatedThirdParty, new int[]{employerRoleId,Sst11Id}),
        new ClassificationItemCreatorHelper("PSMI", "Ministre de la Sécurité publique", "Minister for Public Security", OBVATO.Classes.IntervenorRoleSystemIds.PublicSecurityMinister, new int[]{employerRoleId,Sst11Id}),
        new ClassificationItemCreatorHelper("WRKR", "Travailleur", "Worker", OBVATO.Classes.IntervenorRoleSystemIds.Worker, new int[]{employerRoleId,Sst11Id}),
        new ClassificationItemCreatorHelper("TAXC", "Conseiller fiscal", "Taxation counselor", OBVATO.Classes.IntervenorRoleSystemIds.TaxationCounsel, new int[]{employerRoleId,Sst11Id}),
        new ClassificationItemCreatorHelper("UNIC", "Conseiller syndical", "Union counselor", OBVATO.Classes.IntervenorRoleSystemIds.UnionConselor, new int[]{Sst11Id}),
        new ClassificationItemCreatorHelper("XPRT", "Expert", "Expert", OBVATO.Classes.IntervenorRoleSystemIds.Expert, new int[]{employerRoleId,expertRoleId,experRoleId, Sst11Id})
      };

      ClassificationDef classification = BTClassification.GetClassificationDef(context, ClassificationSystemIds.IntervenorRole, false);

      // Items are saved in list order; the first failed save is logged with that item's French
      // value and its status is returned, so later helpers in the list are not processed.
      foreach (ClassificationItemCreatorHelper clsItem in pendingMatterTypeItemsCoreSystem)
      {
        ClassificationItem existingItem = Data_JEContentieux_Schema_1_0.CreateClassificationItem(clsItem, context, matterClassification, classification);
        status = existingItem.Save();
        if (status != Status.Success)
        {
          this.Log.Error("Unable to create the IntervenorRoleClassification - " + existingItem.Value.Values["fr"]);
          return status;
        }
      }

      // When the loop completes, status holds the Success result of the last save.
      return status;
    }
  }
}
