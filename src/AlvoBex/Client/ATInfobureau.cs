/*
 * Holds two relative API routes: one for the infobureau list and one for its last modification
 * date.
 */
using OBVATO.WebApi.Client;
using Newtonsoft.Json;

namespace AlvoBex.Client
{
    public class ATInfobureau
    {
        #region URL's
        public const string c_InfobureauListURL = "api/infobureau/list";
        public const string c_InfobureauLastModDateURL = "api/infobureau/last-mod-date";
        #endregion
    }
}
