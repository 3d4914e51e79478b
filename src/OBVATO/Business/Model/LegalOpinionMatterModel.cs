/*
 * Matter model for legal-opinion matters; it adds no behavior and only passes the matter on to the
 * MatterModel constructor.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.ESCompatibility;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Classes;
using OBVATO.Core.ESCompatibility.Web.Services;
using OBVATO.Utilities;
using OBVATO.Core;

namespace OBVATO.Business.Model
{
    public class LegalOpinionMatterModel : MatterModel 
    {
        #region Constructors
        
        public LegalOpinionMatterModel(Matter matter) : base(matter)
        {            
        }
        
        #endregion
    }
}
