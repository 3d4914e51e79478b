/*
 * Turns a SoquijOpDossierResult into a successful JCSoquijResponse, sending ContenuDossier to HTML
 * when it contains the case-sensitive text DOCTYPE html and to PlainText otherwise, and copying
 * the result's Message.
 */
using OBVATO.Core.SOQUIJ.REST;

namespace OBVATO.Core.SOQUIJ
{
    public static class JCSoquijResponseExtensions
    {
        public static JCSoquijResponse ToSoquijResp(this SoquijOpDossierResult result)
        {
            var containsHTML = result.ContenuDossier.Contains("DOCTYPE html");
            var resp = new JCSoquijResponse { Status = ConnectionStatus.Ok, Message = result.Message };
            if (containsHTML)
            {
                resp.HTML = result.ContenuDossier;
            }
            else
            {
                resp.PlainText = result.ContenuDossier;
            }
            return resp;
        }
    }
}
