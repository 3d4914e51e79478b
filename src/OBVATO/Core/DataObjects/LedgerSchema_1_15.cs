/*
 * Aligns the general-ledger accounts of GST/HST taxes with those of the GST tax, as the 1.15 step
 * of the ledger component. Migrate loads all taxes once and takes the GST tax as the source. It
 * copies that tax's paid and received account ids onto each other tax that BTTax.IsGSTOrHST
 * accepts, and saves those taxes one by one.
 */
using System.Data;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.Types;
using OBVATO.Core.Filter;
using OBVATO.Classes;
using OBVATO.Core.MetaData;
using OBVATO.Core.BusinessTools.Ledger;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
  //************************************************************************
  /// <summary>
  /// Component Ledger 1.15 schema class
  /// </summary>
  public sealed class LedgerSchema_1_15: Schema
  {
    public LedgerSchema_1_15():
      base("ledger")
    {
      this.AddParent("LedgerSchema_1_14");
    }

    //----------------------------------------------------------------------
    /// <summary>
    /// Target schema related data access object.
    /// </summary>
    internal override DASchema GetDataAccessInstance(DbStorage storage)
    {
      return new DALedgerSchema_1_15(storage);
    }

    protected override Status Migrate(DbStorage storage, IJCProgress progress)
    {
      Status status = Status.Success;

      Context context = new Context();
      context.Storage = storage;
      context.CurrentUserCode = "jcupdate";
      context.Mode = ContextMode.Migration;

      TaxCollection taxCollection = new TaxCollection(context);
      taxCollection.Load();
      // FirstOrDefault takes the first tax with the GST system id in load order. If there is none,
      // the loop is skipped and Success is returned.
      Tax gstTax = taxCollection.FirstOrDefault(x => x.SystemId == TaxSystemId.GST);

      if (gstTax != null)
      {
        // The SystemId check keeps GST taxes out of the loop, so only non-GST taxes that
        // IsGSTOrHST accepts are rewritten. For example, one GST tax plus two accepted others
        // gives two saves.
        foreach (Tax tax in taxCollection.Where(x => x.SystemId != TaxSystemId.GST && BTTax.IsGSTOrHST(x.SystemId)))
        {
          tax.PaidGLAccountId = gstTax.PaidGLAccountId;
          tax.ReceivedGLAccountId = gstTax.ReceivedGLAccountId;
          status = tax.Save();
          // A failed save ends the step with that status, and the remaining taxes are not updated.
          if (status != Status.Success)
          {
            return status;
          }
        }
      }

      return status;
    }

    //----------------------------------------------------------------------
    /// <summary>
    /// Component Ledger 1.15 schema logger
    /// </summary>
    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.LedgerSchema_1_15");
        }
        return m_logger;
      }
    }
    private Logger m_logger;
  } 
  //************************************************************************
}
