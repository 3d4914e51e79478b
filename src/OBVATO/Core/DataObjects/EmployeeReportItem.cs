/*
 * Presents one employee row of a report, combining actor details with employee details such as
 * bureau, employment dates and colour. Every property reads the base attribute collection by an
 * EmployeeReportAttributes key and converts it on each access. IsLawyer is the only derived value,
 * and it is built on the role id list.
 */
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;
using System;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    public class EmployeeReportItem : BaseReportItem
    {
        public EmployeeReportItem(JCAttributeCollection attributes, Context context)
        : base(attributes, context)
        {
        }

        public ActorType Type => this.Attributes[EmployeeReportAttributes.ActorType].CastTo<ActorType>();
        public Gender Gender => this.Attributes[EmployeeReportAttributes.ActorGender].CastTo<Gender>();
        /// <summary>
        /// Actor and employee start and end dates convert to DateTime?, so either bound may be
        /// absent.
        /// </summary>
        public DateTime? ActorStart => this.Attributes[EmployeeReportAttributes.ActorStart].CastTo<DateTime?>();
        public DateTime? ActorEnd => this.Attributes[EmployeeReportAttributes.ActorEnd].CastTo<DateTime?>();
        public int? ActorLawyerId => this.Attributes[EmployeeReportAttributes.ActorLawyerId].CastTo<int?>();
        public int[] ActorSystemRolesIds => this.Attributes[EmployeeReportAttributes.ActorSystemRolesIds].CastTo<int[]>();
        public string ActorName => this.Attributes[EmployeeReportAttributes.ActorName].CastTo<string>();
        public bool ActorIsRestricted => this.Attributes[EmployeeReportAttributes.ActorIsRestricted].CastTo<bool>();

        public int ActorId => this.Attributes[EmployeeReportAttributes.ActorId].CastTo<int>();
        public int InfoBureauId => this.Attributes[EmployeeReportAttributes.InfoBureauId].CastTo<int>();
        public string InfoBureauIdentifiant => this.Attributes[EmployeeReportAttributes.InfoBureauIdentifiant].CastTo<string>();
        public DateTime? EmployeeStart => this.Attributes[EmployeeReportAttributes.EmployeeStart].CastTo<DateTime?>();
        public DateTime? EmployeeEnd => this.Attributes[EmployeeReportAttributes.EmployeeEnd].CastTo<DateTime?>();
        public string Color => this.Attributes[EmployeeReportAttributes.Color].CastTo<string>();
        public bool IsLawyer
        {
            get
            {
                // A null role list counts as having no lawyer role, so the result is false. An
                // empty array also gives false, since Any finds no match.
                if (this.ActorSystemRolesIds != null)
                {
                    // For roles [5, ActorPropIds.Lawyer] this returns true. The role list is
                    // looked up and cast again here, separately from the null check above.
                    return this.ActorSystemRolesIds.Any(x => x == ActorPropIds.Lawyer);
                }

                return false;
            }
        }

        public string Identifiant => this.Attributes[EmployeeReportAttributes.Identifiant].CastTo<string>();
    }
}
