using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A row of the register of the directors: the actor, name and address, the position held
    /// and the period it was held.
    /// </summary>
    public class DirectorReportItem : BaseReportItem
    {
        public DirectorReportItem(JCAttributeCollection attributes, Context context)
            : base(attributes, context)
        {
        }

        public int ActorId => Attributes[DirectorReportAttributes.ActorId].CastTo<int>();
        public string Name => Attributes[DirectorReportAttributes.Name].CastTo<string>();
        public string Address => Attributes[DirectorReportAttributes.Address].CastTo<string>();
        public DateTime? StartDate => Attributes[DirectorReportAttributes.StartDate].CastTo<DateTime?>();
        public DateTime? EndDate => Attributes[DirectorReportAttributes.EndDate].CastTo<DateTime?>();
        public string Position => Attributes[DirectorReportAttributes.Position].CastTo<string>();
    }
}
