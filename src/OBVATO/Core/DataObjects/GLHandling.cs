namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Implicit numbering: inserting a member anywhere but the end shifts the value of every member
    /// after it.
    /// </summary>
    public enum GLPostingAttributes
    {
        
        /// <summary>Transaction id</summary>
        TransactionId,
        
        /// <summary> Tansaction date</summary>
        TransactionDate,
        
        
        
        /// <summary>Compte id du compte affecté</summary>
        AccountId,
        
        
        /// <summary>Credit d'enregistrement</summary>
        Credit,
        
        /// <summary> Debit d'enregistrement</summary>
        Debit,
        
        /// <summary> Id de la plage horaire correspondante à cette transaction dans le temps</summary>
        InfoBureauId,
        
        /// <summary> Fake posting. Ignored balance calculation.</summary>
        IsFakePosting,

        /// <summary> Nom utilise en attribut dans l'exportation Excel</summary>
        EditedAccountDescription,

        // Another name callers give the same value: the bank account of the posting.
        BankAccountBranchId = AccountId,

        // The opening in-transit items (InTransitOpeningModel) are the postings that the opening
        // screen writes as fake postings (InTransitOpeningView: IsFakePosting = true).
        Outstanding = IsFakePosting,
    }

    /// <summary>
    /// Implicit numbering: append new attributes after Archived so the existing values stay stable.
    /// </summary>
    public enum GLTransactionAttributes
    {
        /// <summary>Number of transaction</summary>
        Number,

        /// <summary>Reference to external record</summary>
        Reference,
        
        /// <summary>Description</summary>
        Description,
        TransTypeId,
        
        /// <summary> Date between beginning (debut) and end (fin) for the operation</summary>
        TransDate,
        RefObjectClassId,
        RefObjectId,

        /// <summary>Transaction has been archived</summary>
        Archived,

        // Other names callers give the same values.
        Type = TransTypeId,
        TransactionDate = TransDate,
    }

}
