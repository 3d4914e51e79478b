/*
 * Reuses every EditionModel field as request data and adds a ServiceApiKey.
 */
namespace OBVATO.WebApi.Client
{
    public class SynchEditionForm : EditionModel
    {
        public string ServiceApiKey { get; set; }
    }
}
