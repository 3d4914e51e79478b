/*
 * Holds one entity's id, key, name, web app and API URLs, environment name and version. It also
 * carries an updating flag and the next scheduled update window.
 */
using OBVATO.Utilities.Helpers;
using Newtonsoft.Json;
using System;
using System.Windows;

namespace OBVATO.AuthenticationApi.Client
{
    public class EntityViewModel 
    {
        public int Id { get; set; }
        public string Key { get; set; }
        public string Name { get; set; }
        public string WebAppUrl { get; set; }
        public string WebApiUrl { get; set; }
        public string EnvironmentName { get; set; }
        public string Version { get; set; }
        public bool IsUpdating { get; set; }

        public DateRange NextScheduledUpdateWindow { get; set; }


        /// <summary>
        /// Sets nothing, so strings start null, Id starts at zero and IsUpdating starts false.
        /// </summary>
        public EntityViewModel()
        {
            
        }
       

        
    }
}
