using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Edits a client write-off (radiation): an amount of the client's matter that will not be
    /// collected, applied to its invoices and booked like a credit note (ClientCreditNoteModel:
    /// its balance and accounting entry are made when it is first saved).
    /// </summary>
    public class ClientRadiationModel : ClientCreditNoteModel
    {
        public ClientRadiationModel(SubLedgerTransaction radiation)
            : base(radiation)
        {
        }
    }
}
