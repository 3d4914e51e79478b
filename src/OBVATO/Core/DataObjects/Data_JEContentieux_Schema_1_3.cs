/*
 * Migrates "data_je_contentieux" to this level by running the inherited migration. It then creates
 * and saves one intervenor role classification item, EMPIM, under a migration context for user
 * code "jcupdate". The parent is Data_JEContentieux_Schema_1_2, and data access comes from a
 * DAData_JEContentieux_Schema_1_3.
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
  public sealed class Data_JEContentieux_Schema_1_3 : Schema
  {
    /// <summary>
    /// Filled on the first read of Log; Migrate uses it to report a failed save.
    /// </summary>
    private Logger m_logger;
    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.Data_JE_Schema_1_3");
        }
        return m_logger;
      }
    }

    public Data_JEContentieux_Schema_1_3() : base("data_je_contentieux")
    {
      AddParent("Data_JEContentieux_Schema_1_2");
    }

    internal override DASchema GetDataAccessInstance(DbStorage storage)
    {
      return new DAData_JEContentieux_Schema_1_3(storage);
    }

    protected override Status Migrate(DbStorage storage, IJCProgress progress)
    {
      base.Migrate(storage, progress);

      Context context = new Context() { Storage = storage };
      context.CurrentUserCode = "jcupdate";
      context.Mode = ContextMode.Migration;

      // The matter type items are read before the intervenor role definition, and both are passed
      // into item creation.
      ClassificationItemCollection matterClassification = BTClassification.GetClassificationDef(context, ClassificationSystemIds.MatterTypes).Items;

      // The EMPIM helper carries an empty id array, unlike the helpers added by the 1_2 migration.
      List<ClassificationItemCreatorHelper> pendingMatterTypeItemsCoreSystem = new List<ClassificationItemCreatorHelper>()
      {
        new ClassificationItemCreatorHelper("EMPIM", "Employé impliqué au dossier", "Employee involved in matter", OBVATO.Classes.IntervenorRoleSystemIds.EmployeeInvolvedInMatter, new int[]{})
      };

      ClassificationDef classification = BTClassification.GetClassificationDef(context, ClassificationSystemIds.IntervenorRole, false);

      // A failed save is logged with the item's French value and its status is returned; otherwise
      // Success is returned once the list is done.
      foreach (ClassificationItemCreatorHelper clsItem in pendingMatterTypeItemsCoreSystem)
      {
        ClassificationItem existingItem = Data_JEContentieux_Schema_1_0.CreateClassificationItem(clsItem, context, matterClassification, classification);
        Status status = existingItem.Save();
        if (status != Status.Success)
        {
          this.Log.Error("Unable to create the IntervenorRoleClassification - " + existingItem.Value.Values["fr"]);
          return status;
        }
      }

      return Status.Success;
    }
  }
}
