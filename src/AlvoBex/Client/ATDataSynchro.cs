/*
 * Holds four relative API routes in two pairs: a list route for matters and one for matter access,
 * each paired with a route for its last modification date.
 */
using OBVATO.WebApi.Client;
using OBVATO.DataContracts;
using Newtonsoft.Json;


namespace AlvoBex.Client
{
    public class ATDataSynchro
    {
        #region URL's

        public const string c_MatterListURL = "api/synchronize/matters";
        public const string c_MattersLastModificationDateURL = "api/synchronize/matters/last-modification-date";
        public const string c_MatterAccessListURL = "api/synchronize/matters-access";
        public const string c_MatterAccessLastModificationDateURL = "api/synchronize/matters-access/last-modification-date";
        #endregion
    }
}
