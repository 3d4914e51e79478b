using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Represents the schema for the ledger structure
  /// </summary>
  public sealed class LedgerSchema_1_0 : Schema
  { 
    #region Public Constants

    /// <summary>
    /// Public name of the schema
    /// </summary>
    public const string c_name = "ledger";

    #endregion
    #region Private Properties

    /// <summary>
    /// Store the logger this class uses
    /// </summary>
	  private OBVATO.Utilities.Logging.Logger m_logger;
    
    /// <summary>
    /// Get the Logger
    /// </summary>
    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.LedgerSchema_1_0");
        }
        return m_logger;
      }
    }

    #endregion
    #region Constructors

    /// <summary>
    /// Create a new instance of LedgerSchema_1_0
    /// </summary>
	  public LedgerSchema_1_0() : base(c_name) 
	  {
		  // This is the first ledger version, so it has no parent; the base and business schemas
		  // must exist first.
		  AddDependency("BaseSchema_1_9");
      AddDependency("BusinessSchema_1_14");
      return;
	  }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Gets the specific DASchema instance for this schema
    /// </summary>
    /// <param name="storage">The storage to use</param>
    /// <returns>The DASchema instance</returns>
    internal override DASchema GetDataAccessInstance(DbStorage storage)
    {
      return new DALedgerSchema_1_0(storage);
    }

    /// <summary>
    /// Migrate from previous <see cref="Schema"/> version.
    /// </summary>
    /// <param name="storage">The storage to migrate</param>
    /// <param name="progress">The optional progress indicator</param>
    /// <returns><see cref="Status.Success"/> if migration succeeded, another <see cref="Status"/> otherwise.</returns>
    protected override Status Migrate(DbStorage storage, IJCProgress progress)
    {
      // A base failure stops the migration before any sequence is saved.
      Status status = base.Migrate(storage, progress);
      if (status != Status.Success)
      {
        return status;
      }

      // Always Jurisdiction context belonging to law firm's jurisdiction
      Context jurisdictionContext = new Context() { Storage = storage, CurrentUserCode = "jctest", Mode = ContextMode.Migration };

      // Add new sequences
      // Sequence for Facture numbers
      status = new SequenceDef(jurisdictionContext)
      {
        Name = "SequenceFacture",
        IncrementValue = 1,
        InitialValue = 1
      }.Save();

      // Each sequence must exist before its number expression refers to it, so the migration stops
      // at the first failure.
      if (status != Status.Success)
      {
        return status;
      }

      // Numbering expression for Facture
      // Will be something like 01234 per jurisdiction (Montreal, Sherbrooke etc.)
      status = new NumberExpression(jurisdictionContext)
      {
        Name = "Facture",
        ObjectClassId = ClassIds.Get(typeof(SubLedgerTransaction)),
        Expression = "{SequenceFacture:5}",
        Comment = "Numérotation des factures sur 5 chiffres basée sur la séquence «SequenceFacture»"
      }.Save();

      // Number expressions are saved in pairs after their sequences; stopping here leaves earlier
      // pairs already created.
      if (status != Status.Success)
      {
        return status;
      }

      // Sequence for Paiement numbers
      status = new SequenceDef(jurisdictionContext)
      {
        Name = "SequencePaiement",
        IncrementValue = 1,
        InitialValue = 1
      }.Save();

      // For example, a sequence with an initial value of 1 and an increment of 1 numbers payments
      // 1, 2, 3.
      if (status != Status.Success)
      {
        return status;
      }

      // Numbering expression for Paiement
      // Will be something like 01234 per jurisdiction (Montreal, Sherbrooke etc.)
      status = new NumberExpression(jurisdictionContext)
      {
        Name = "Paiement",
        ObjectClassId = ClassIds.Get(typeof(SubLedgerTransaction)),
        Expression = "{SequencePaiement:5}",
        Comment = "Numérotation des paiement sur 5 chiffres basée sur la séquence «SequencePaiement»"
      }.Save();

      // An expression of the form {Name:5} pads the sequence value to five digits, for example
      // 00001.
      if (status != Status.Success)
      {
        return status;
      }

      // Sequence for D-903 Operation numbers
      status = new SequenceDef(jurisdictionContext)
      {
        Name = "SequenceJournalGeneral",
        IncrementValue = 1,
        InitialValue = 1
      }.Save();

      // The general journal sequence must be saved before GLJournalGeneral refers to it.
      if (status != Status.Success)
      {
        return status;
      }

      // Numbering expression for D-903 Operation
      // Will be something like JG1234 per jurisdiction (Montreal, Sherbrooke etc.)
      status = new NumberExpression(jurisdictionContext)
      {
        Name = "GLJournalGeneral",
        ObjectClassId = ClassIds.Get(typeof(SubLedgerTransaction)),
        Expression = "JG{SequenceJournalGeneral}",
        Comment = "Numérotation des transaction au journal général basée sur la séquence «SequenceJournalGeneral»"
      }.Save();

      // Without padding, the value follows the prefix directly, for example JG1.
      if (status != Status.Success)
      {
        return status;
      }

      #region GL For Client
      // Sequence for D-903 GL Client
      status = new SequenceDef(jurisdictionContext)
      {
        Name = "SequenceGLClient",
        IncrementValue = 1,
        InitialValue = 1
      }.Save();

      // The client sequence must be saved before GLClient refers to it.
      if (status != Status.Success)
      {
        return status;
      }

      // Numbering expression for GL Client
      // Will be something like CR1234 per jurisdiction (Montreal, Sherbrooke etc.)
      status = new NumberExpression(jurisdictionContext)
      {
        Name = "GLClient",
        ObjectClassId = ClassIds.Get(typeof(SubLedgerTransaction)),
        Expression = "CR{SequenceGLClient}",
        Comment = "Numérotation des transaction client au journal général basée sur la séquence «SequenceGLClient»"
      }.Save();

      // Stops before the supplier sequence if the client numbering could not be saved.
      if (status != Status.Success)
      {
        return status;
      }
      #endregion
      #region GL for Fournisseur
      // Sequence for D-903 GL Fournisseur
      status = new SequenceDef(jurisdictionContext)
      {
        Name = "SequenceGLFournisseur",
        IncrementValue = 1,
        InitialValue = 1
      }.Save();

      // The supplier sequence must be saved before GLFournisseur refers to it.
      if (status != Status.Success)
      {
        return status;
      }

      // Numbering expression for GL Fournisseur
      // Will be something like CP1234 per jurisdiction (Montreal, Sherbrooke etc.)
      status = new NumberExpression(jurisdictionContext)
      {
        Name = "GLFournisseur",
        ObjectClassId = ClassIds.Get(typeof(SubLedgerTransaction)),
        Expression = "CP{SequenceGLFournisseur}",
        Comment = "Numérotation des transaction fournisseur au journal général basée sur la séquence «SequenceGLFournisseur»"
      }.Save();

      // Stops before the receipt sequences if the supplier numbering could not be saved.
      if (status != Status.Success)
      {
        return status;
      }
      #endregion
      //Sequence for Receipts
      status = new SequenceDef(jurisdictionContext)
      {
        Name = "SequenceReceipt",
        IncrementValue = 1,
        InitialValue = 1
      }.Save();

      // The receipt sequence must be saved before LedgerReceipt refers to it.
      if (status != Status.Success)
      {
        return status;
      }

      // Numbering expression for Receipts
      status = new NumberExpression(jurisdictionContext)
      {
        Name = "LedgerReceipt",
        ObjectClassId = ClassIds.Get(typeof(SubLedgerTransaction)),
        Expression = "{SequenceReceipt}",
        Comment = "Numérotation des reçus"
      }.Save();

      // Stops before the client asset numbering if the receipt numbering could not be saved.
      if (status != Status.Success)
      {
        return status;
      }

      //Sequence for client assets Receipts
      status = new SequenceDef(jurisdictionContext)
      {
        Name = "SequenceClientAssetReceipt",
        IncrementValue = 1,
        InitialValue = 1
      }.Save();

      // The client asset sequence must be saved before its expression refers to it.
      if (status != Status.Success)
      {
        return status;
      }

      // Numbering expression for Client assets Receipts
      status = new NumberExpression(jurisdictionContext)
      {
        Name = "ClientAssetReceipt",
        ObjectClassId = ClassIds.Get(typeof(ClientAssetTransaction)),
        Expression = "{SequenceClientAssetReceipt}",
        Comment = "Numérotation des reçus des biens"
      }.Save();


      // The result of the last expression save is returned directly.
      return status;
    }

    #endregion
  }
}
