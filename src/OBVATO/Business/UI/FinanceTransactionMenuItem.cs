/*
 * Lists finance transaction menu entries as a plain enum, not flags. The 28 members take values 0
 * to 27 in declaration order, so inserting one mid-list renumbers every later member wherever
 * values are stored as integers.
 */
namespace OBVATO.Business.UI
{
    public enum FinanceTransactionMenuItem
    {
        Facture,
        CancelWIP,
        NoteCredit,
        Interets,
        ChequeSansProvision,
        AvanceRecue,
        AvanceUtilise,
        PaiementClient,
        RemboursementClient,
        ProvisionMauvaiseCreances,
        RadiationMauvaiseCreances,
        FournisseurAchat,
        FournisseurAchatLater,
        FournisseurDebours,
        FournisseurCredit,
        FournisseurCreditLater,
        FournisseurRemise,
        BordereauDepot,
        GrandLivre,
        JournalGeneral,
        Conciliation,
        FidComptes,
        EtatsComptes,
        FacturationProvisoire,
        RapportRemiseTaxes,
        AnnulationCheque,
        JournalGeneralFid,
        ClientInvoiceAccounting
    }
}
