/*
 * Holds three relative API route strings for actors, their filters and saving filters; the class
 * declares no methods.
 */
using OBVATO.Core.DataObjects;
using OBVATO.WebApi.Client;
using Newtonsoft.Json;

namespace AlvoBex.Client
{
    public class ATActor
    {
        #region URL's
        public const string c_ActorListURL = "api/actors";
        public const string c_ActorFiltersURL = "api/actors/filters";
        public const string c_ActorSaveFilterURL = "api/actors/save-filters";
        #endregion
    }
}
