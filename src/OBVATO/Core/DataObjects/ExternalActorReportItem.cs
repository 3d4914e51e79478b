#region

using OBVATO.Core;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

#endregion

namespace OBVATO.Core.DataObjects
{
    public class ExternalActorReportItem : BaseReportItem
    {
        #region Constructors

        /// <summary>
        /// Hands the attribute collection and context to the base class unchanged.
        /// </summary>
        public ExternalActorReportItem(JCAttributeCollection attributes, Context context) : base(
            attributes, context)
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Every property in this class is a string read through ExternalActorReportAttributes.
        /// Each one is converted with CastTo on each access.
        /// </summary>
        public string ExternalId
        {
            get { return Attributes[ExternalActorReportAttributes.ExternalId].CastTo<string>(); }
        }

        public string ActorName
        {
            get { return Attributes[ExternalActorReportAttributes.ActorName].CastTo<string>(); }
        }

        public string Source
        {
            get { return Attributes[ExternalActorReportAttributes.Source].CastTo<string>(); }
        }

        public string SearchString
        {
            get { return Attributes[ExternalActorReportAttributes.SearchString].CastTo<string>(); }
        }

        #endregion Properties
    }
}
