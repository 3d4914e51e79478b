/*
 * Migration step 1.37 of the data_je_contentieux schema, with 1.36 as its parent, changes one
 * entry of the OtherNameJuridictions classification. Migrate builds a migration context and scans
 * the classification's items for the one labelled Ontario in French and Alberta in English. It
 * sets both labels of that item to Ontario and saves it; if the save fails, the failure is logged
 * and its status is returned.
 */
using System.Collections.Generic;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects;

#pragma warning disable CA1708 // identifiers differ by case alone
public sealed class Data_JEContentieux_Schema_1_37 : Schema
#pragma warning restore CA1708 // identifiers differ by case alone
{
  private Logger? m_logger;

  public Data_JEContentieux_Schema_1_37()
    : base("data_je_contentieux")
  {
    AddParent("Data_JEContentieux_Schema_1_36");
  }

  internal override DASchema GetDataAccessInstance(DbStorage? storage)
  {
    return new DAData_JEContentieux_Schema_1_37(storage);
  }

  protected override Status Migrate(DbStorage? storage, IJCProgress progress)
  {
    Context context = new Context() { Storage = storage };
    // The item is saved through this context, so the change is recorded under the jcupdate user
    // code in migration mode.
    context.CurrentUserCode = "jcupdate";
    context.Mode = ContextMode.Migration;

    ClassificationDef? systemCountries = BTClassification.GetClassificationDef(context, Classes.ClassificationSystemIds.OtherNameJuridictions);

    Status result = Status.Success;
    foreach (ClassificationItem item in systemCountries.Items)
    {

      // Both labels must match, so an item that already reads Ontario in both languages is
      // skipped, and running the step again changes nothing.
      if (item.Value.Values["fr"] == "Ontario" && item.Value.Values["en"] == "Alberta")
      {
        Dictionary<string, string> label = new Dictionary<string, string>();
        label.Add("fr", "Ontario");
        label.Add("en", "Ontario");
        item.Value.SetValuesFrom(label);
        result = item.Value.Save(context, ListTypeNames.ClassificationItemValue);
        if (result == Status.Success)
        {
          // The loop stops after the first successful save, so at most one item changes; if no
          // item matches, the result stays Success.
          break;
        }
        else
        {
          Log.Error("Unable to update the OtherNameJuridictions - " + item.Value.Values["fr"]);
          return result;
        }
      }
    }
    return result;
  }

  private Logger Log
  {
    get
    {
      if (m_logger == null)
      {
        m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_37");
      }
      return m_logger;
    }
  }
}
