/*
 * Holds two relative API routes: a flat folder list, and the last modification date for folder
 * templates.
 */
using OBVATO.WebApi.Client;
using Newtonsoft.Json;

namespace AlvoBex.Client
{
    public class ATJaltetroFolder
    {
        #region URL's

        public const string c_JaltetroFolderFlatListURL = "api/gdefolder/flat-list";
        public const string c_DefaultJaltetroFolderLastModDateURL = "api/gdefoldertemplate/last-mod-date";
        #endregion
    }
}
