/*
 * Holds the string keys that name the corporate report parameters: legal form, country code,
 * province code, variant and corporate actor title.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DocGenerator.BusinessTools
{
    public static class CorpoReportParams
    {
        public const string LegalForm = "FORME_JURIDIQUE";
        public const string CountryCode = "CODE_PAYS";
        public const string DivisionCode = "CODE_PROVINCE";
        public const string Variante = "VARIANTE";
        public const string CorpoActorTitle = "CORPO_ACTOR_TITLE";
    }
}
