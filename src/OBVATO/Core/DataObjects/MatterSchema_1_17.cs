/*
 * Copies the number expression configured for each matter's class and matter type onto the
 * matter's own number-expression metadata, as the 1.17 step of the matter component. Migrate
 * builds a migration context with indexation turned off and hands it to
 * SetMatterNumberExpressionMetadata. That method counts matters and pages through them 999 at a
 * time in Id order. It saves only matters for which an expression is found, and stops at the first
 * failed load or save.
 */
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.BusinessTools;
using OBVATO.Classes;
using OBVATO.Core.MetaData;
using OBVATO.Core.Types;

namespace OBVATO.Core.DataObjects
{
  //************************************************************************
  /// <summary>
  /// Component Matter 1.17 schema class
  /// </summary>
  public sealed class MatterSchema_1_17: Schema
  {
    public MatterSchema_1_17():
      base("matter")
    {
      this.AddParent("MatterSchema_1_16");
    }

    //----------------------------------------------------------------------
    /// <summary>
    /// Target schema related data access object.
    /// </summary>
    internal override DASchema GetDataAccessInstance(DbStorage storage)
    {
      return new DAMatterSchema_1_17(storage);
    }

    //----------------------------------------------------------------------
    protected override Status Migrate(DbStorage storage, IJCProgress progress)
    {
      Context context = new Context();
      context.Storage = storage;
      context.CurrentUserCode = "jcupdate";
      context.Mode = ContextMode.Migration;
      // Indexation is turned off on this context before any matter is saved, and every save below
      // goes through this context.
      context.DisableIndexation();

      return SetMatterNumberExpressionMetadata(context, progress);
    }
    private Status SetMatterNumberExpressionMetadata(Context context, IJCProgress progress)
    {
      Status status = Status.Success;

      // Batch size: batch i covers offset i * 999 with limit 999.
      uint size = 999;

      MatterCollection tempCollection = new MatterCollection(context);
      tempCollection.SortDescriptor.Add(MatterEntity.Matter, StandardAttributes.Id);
      long totalCount = tempCollection.QueryCount();
      // One batch is always added to the division. For example, 1500 matters give 1500 / 999 = 1,
      // plus 1, so 2 batches at offsets 0 and 999. With 0 matters, a single batch loads from
      // offset 0.
      int nbBacthes = (int)(totalCount / size) + 1;

      // Progress is set up after counting, so its maximum equals the total matter count.
      if (progress != null)
      {
        progress.Reset(CoreStrings.StepAppOptimization);
        progress.IncrementValue(null, "Mise à jour des dossiers..");
        progress.Value = 0;
        progress.Maximum = totalCount;
      }

      for (uint i = 0; i < nbBacthes; i++)
      {
        MatterCollection collection = new MatterCollection(context);
        collection.SortDescriptor.Add(MatterEntity.Matter, StandardAttributes.Id);
        // A failed load ends the step with that status before any matter in the batch is touched.
        status = collection.Load((i * size), size);
        if (status != Status.Success)
        {
          return status;
        }

        foreach (Matter matter in collection)
        {
          // The lookup key is the matter's class id together with its matter type system id in the
          // MatterTypes classification.
          NumberExpression numberExpression = BTNumberExpression.Get(
            matter.ClassId,
            context,
            ClassificationSystemIds.MatterTypes,
            matter.MatterTypeSystemId);

          // Matters without a configured expression are not saved, but they still advance
          // progress.
          if (numberExpression != null)
          {
            // A metadata object is created only when missing, so existing metadata keeps its other
            // values and only Expression is overwritten.
            if (matter.MatterNumberExpression == null)
            {
              matter.MatterNumberExpression = new MatterNumberExpressionMetaData();
            }
            matter.MatterNumberExpression.Expression = numberExpression.Expression;
            status = matter.Save();
            if (status != Status.Success)
            {
              return status;
            }
          }

          if (progress != null)
          {
            progress.Value++;
          }
        }
        // Releases the reference to the finished batch before the next one is loaded.
        collection = null;
      }

      return status;
    }

    //----------------------------------------------------------------------
    /// <summary>
    /// Component Matter 1.17 schema logger
    /// </summary>
    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.MatterSchema_1_17");
        }
        return m_logger;
      }
    }
    private Logger m_logger;
  } 
  //************************************************************************
}
