/*
 * Recomputes the spread of every applied detail row, as the 1.16 step of the ledger component.
 * Migrate counts the rows and walks them in Id order, 999 at a time. For each batch it loads the
 * applied-to references in one call, spreads each row's amount by ratio and saves the row. It
 * reports progress per row and stops at the first failed save.
 */
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.Types;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
  //************************************************************************
  /// <summary>
  /// Component Ledger 1.16 schema class
  /// </summary>
  public sealed class LedgerSchema_1_16: Schema
  {
    public LedgerSchema_1_16():
      base("ledger")
    {
      this.AddParent("LedgerSchema_1_15");
    }

    //----------------------------------------------------------------------
    /// <summary>
    /// Target schema related data access object.
    /// </summary>
    internal override DASchema GetDataAccessInstance(DbStorage storage)
    {
      return new DALedgerSchema_1_16(storage);
    }

    protected override Status Migrate(DbStorage storage, IJCProgress progress)
    {
      Status status = Status.Success;

      Context context = new Context();
      context.Storage = storage;
      context.CurrentUserCode = "jcupdate";
      context.Mode = ContextMode.Migration;

      // Batch size: batch i is loaded with offset i * 999 and limit 999.
      uint size = 999;
      if (progress != null)
      {
        progress.Reset(CoreStrings.StepAppOptimization);
        progress.IncrementValue(null, "Mise à jour des répartitions...");
      }

      AppliedDetailCollection tempCollection = new AppliedDetailCollection(context);
      // The count comes from a separate, unfiltered collection and sets both the progress maximum
      // and the number of batches.
      long totalCount = tempCollection.QueryCount();

      if (progress != null)
      {
        progress.Value = 0;
        progress.Maximum = totalCount;
      }

      // One batch is always added to the division. For example, 2000 rows give 2000 / 999 = 2,
      // plus 1, so 3 batches at offsets 0, 999 and 1998, the last holding 2 rows. 1998 rows also
      // give 3 batches, the last starting at 1998 where no rows remain. 0 rows give one batch at
      // offset 0.
      int nbBacthes = (int)(totalCount / size) + 1;

      for (int i = 0; i < nbBacthes; i++)
      {
        AppliedDetailCollection collection = new AppliedDetailCollection(context);
        // Ascending Id order keeps offset paging consistent from one batch to the next.
        collection.SortDescriptor.Add(
          LedgerEntity.AppliedDetail,
          StandardAttributes.Id,
          SortOrder.Ascending,
          SortNullOptions.Default);
        collection.Load((uint)i * size, size);
        // References are loaded once per batch and assigned to all of its rows before any row is
        // spread.
        collection.AssignAppliedToRefs(collection.LoadAppliedToRefs());
        foreach (AppliedDetail obj in collection)
        {
          obj.SpreadAmountByRatio(false);
          status = obj.Save();
          if (status != Status.Success)
          {
            return status;
          }
          // Progress advances only after a successful save, so after a failure its value equals
          // the number of rows saved.
          if (progress != null)
          {
            progress.Value++;
          }
        }
      }

      return status;
    }

    //----------------------------------------------------------------------
    /// <summary>
    /// Component Ledger 1.16 schema logger
    /// </summary>
    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.LedgerSchema_1_16");
        }
        return m_logger;
      }
    }
    private Logger m_logger;
  } 
  //************************************************************************
}
