/*
 * Holds a court number, its jurisdiction and a flag that disables number validation.
 */
namespace OBVATO.Core.MetaData
{
    public interface ICourtNumberMetaData
    {
        string CourtNumber { get; set; }

        string Juridiction { get; set; }

        bool DisableNumberValidation { get; set; }
    }
}
