/*
 * Holds the settings for a report template: report parameters, filter parameters and an array of
 * allowed data parameter names, each settable.
 */
using OBVATO.Core.Filter;
using OBVATO.Core.DocGenerator.BusinessTools;
using System.Runtime.Serialization.Json;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using Newtonsoft.Json;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.DataTableExtensions;
namespace OBVATO.Core {
    public class ReportTemplateParams : JCBaseModel
    {
        /// <summary>
        /// Nothing is initialized here, so all three properties stay null until they are set.
        /// </summary>
        public ReportTemplateParams(){
        
        }
        public ReportParams ReportParams { get; set; }
        public FilterParams FilterParams { get; set; }
        public string[] AllowedDataParams{get;set; }
    }
}
