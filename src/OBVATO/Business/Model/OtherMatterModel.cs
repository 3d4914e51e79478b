/*
 * Matter model for other matters; it only forwards the matter to MatterModel and adds nothing.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Classes;
using OBVATO.Core.ESCompatibility.Web.Services;
using OBVATO.Core;

namespace OBVATO.Business.Model
{
    public class OtherMatterModel : MatterModel
    {
        #region Constructors

        public OtherMatterModel(Matter matter) : base(matter)
        {
        }

        #endregion
    }
}
