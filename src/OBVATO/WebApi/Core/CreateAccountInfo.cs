using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System;
using System.Web;

namespace OBVATO.WebAPI.Core
{
    /// <summary>
    /// Request to create an account for an entity; Account carries the person or organisation data.
    /// </summary>
    public class CreateAccountInfo
    {
        /// <summary>
        /// Identifiant de l'application à utiliser pour la création du compte. Généralement MVC ou API
        /// </summary>
        public string ApplicationId { get; set; }
        public AccountInfo Account { get; set; }
        public string EntityName { get; set; }
        public string EntityActivationURL { get; set; }
    }
}
