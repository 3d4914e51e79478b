/*
 * Exposes one row of a matter access report: a matter number, a user login id and name, and a
 * restricted flag. Each value is read from the attribute collection on every access.
 */
namespace OBVATO.Core.DataObjects
{
    using OBVATO.Core.DataAccess;
    using OBVATO.Utilities.Extensions;

    public class MatterAccessReportItem : BaseReportItem
    {
        public MatterAccessReportItem(JCAttributeCollection attributes, Context context)
            : base(attributes, context)
        {
        }

        public string MatterNumber => Attributes[MatterAccessReportAttributes.MatterNumber].CastTo<string>();

        public int UserLoginId => Attributes[MatterAccessReportAttributes.UserLoginId].CastTo<int>();

        public string UserName => Attributes[MatterAccessReportAttributes.UserName].CastTo<string>();

        public bool Restricted => Attributes[MatterAccessReportAttributes.Restricted].CastTo<bool>();
    }
}
