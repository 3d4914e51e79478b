/*
 * Gathers the current user's names, login, client number, language and title into one object that
 * serializes both as a data contract and as JSON with fixed version and app-id fields. Initialize
 * must run before use to fill the fields from the context. When there is no user login, it returns
 * false and leaves every field unset.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

using OBVATO.Core.DataObjects;

namespace OBVATO.Licensing
{
    [DataContract]
    public class HelpTokenForm
    {
        /// <summary>
        /// IgnoreDataMember keeps these two read-only values out of data-contract output, while
        /// Newtonsoft still writes them to JSON.
        /// </summary>
        [IgnoreDataMember]
        [JsonProperty(PropertyName = "sVersion")]
        public string Version { get { return "2.0"; }}

        [IgnoreDataMember]
        [JsonProperty(PropertyName = "sAppId")]
        public string AppId{ get { return "YOUR-APP-ID"; }}

        [DataMember]
        [JsonProperty(PropertyName = "ClientNumber")]
        public string ClientNumber { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "UserLastName")]
        public string UserLastName { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "UserFirstName")]
        public string UserFirstName { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "LoginId")]
        public string LoginId { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "LangageCode")]
        public string LangageCode { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "ActorTitle")]
        public string ActorTitle { get; set; }

        public bool Initialize(Context context)
        {
            UserLogin usrLogin = context.GetCurrentUserLogin();
            if (usrLogin == null) return false;

            // Every field gets a default first, with the login name standing in for the first
            // name, so each field holds a value even if the later lookups find nothing.
            ClientNumber = string.Empty;
            UserFirstName = usrLogin.UserName;
            UserLastName = string.Empty;
            LangageCode = string.Empty;
            ActorTitle = string.Empty;
            LoginId = usrLogin.UserName;

            LicensingModule licModule = LicensingModule.GetLicensingModule(context);
            if (licModule != null)
            {
                ClientNumber = licModule.RegClientNo;
            }


            Actor usr = context.GetCurrentUser();
            if (usr != null)
            {
                if (usr is PhysicalActor)
                {
                    PhysicalActor phyActor=(PhysicalActor)usr;

                    UserFirstName = phyActor.FirstName;
                    UserLastName = phyActor.LastName;
                    if (phyActor.Language == null)
                        LangageCode = "ND";
                    else
                        LangageCode = phyActor.Language.Code;

                    if (phyActor.Title != null)
                    {
                        // Lowercasing lets EN match. Any other code, including the ND fallback,
                        // takes the fr title.
                        if (LangageCode.ToLower() == "en")
                            ActorTitle = phyActor.Title.Values["en"];
                        else
                            ActorTitle = phyActor.Title.Values["fr"];
                    }
                }
                else
                    UserFirstName = usr.DisplayName;
            }
            return true;
        }
    }
}
