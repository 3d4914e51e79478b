/*
 * Gathers what a report needs about an employee matter. The summary builds an employee matter
 * model from the matter and projects its colleagues, fees and stenography entries into small row
 * types. It loads the employee actor and the employee record, then wraps the employee model in a
 * card. Login-dependent details (restriction levels, profiles and the login flag) appear only when
 * the employee has an enabled user login; otherwise they come out empty or false.
 */
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    public class RpEmployeeMatterSummary : RpMatterSummary
    {
        public RpActorCard EmployeeActorInfos { get; set; }
        public List<RpColleague> Colleagues { get; set; }
        public List<RpFee> Fees { get; set; }
        public List<RpStenography> Stenographies { get; set; }

        public RpEmployeeCard EmployeeCard { get; set; }

        public string TimeQuantityFormat { get; set; }
        public bool HasUserLogin { get; set; }

        public RpEmployeeMatterSummary(Matter matter)
            : base(matter)
        {
            var ctx = matter.Context;
            // The matter is cast to EmployeeMatter here and again for the parameters model below,
            // so this summary expects an employee matter.
            var model = new EmployeeMatterModel(matter.CastTo<EmployeeMatter>());
            // The actor and the employee are loaded separately through their creator singletons,
            // using ids the model supplies, in the matter's context.
            EmployeeActorInfos = new RpActorCard(Singleton<ActorCreator>.Instance.Create(model.EmployeeActorId, ctx));
            // Each colleague, fee and stenography entry wraps a Data object that is cast to the
            // row's source type before conversion. The lists keep the model's order.
            Colleagues = model.Colleagues.Select(x => new RpColleague(x.Data.CastTo<Colleague>())).ToList();
            Fees = model.EmployeeFees.Select(x => new RpFee(x.Data as Fee)).ToList();
            Stenographies = model.Stenographys.Select(x => new RpStenography(x.Data.CastTo<Stenography>())).ToList ();
            var emp = Singleton<EmployeeCreator>.Instance.Create(model.EmployeeId, ctx);
            var mdlEmployee = new EmployeeModel(emp);
            EmployeeCard = new RpEmployeeCard(mdlEmployee);

            EmployeeParametersModel timeFormat = new EmployeeParametersModel(matter.CastTo<EmployeeMatter>());
            if (timeFormat != null)
            {
                // The parameters are loaded before TimeQuantityFormat is read below. The report
                // shows that enum's description.
                timeFormat.Load();
            }
            TimeQuantityFormat = timeFormat != null ? timeFormat.TimeQuantityFormat.GetEnumDescription() : string.Empty;
            // False when there is no login, and also when a login exists but is disabled.
            HasUserLogin = mdlEmployee.UserLogin != null && mdlEmployee.UserLogin.IsEnabled;

        }
    }

    public class RpEmployeeCard
    {
        public RpEmployeeCard(EmployeeModel model)
        {
            Identifiant = model.Initials;
            Start = model.Start;
            End = model.End;
            HourlyRate = model.HourlyRate;
            WeeklyTime = model.WeeklyTime;
            // Each restriction level is the enum's description only with an enabled login.
            // Otherwise it is an empty string, so a disabled account shows no levels.
            TimeSheetRestrictionLevel = model.UserLogin != null && model.UserLogin.IsEnabled ? model.RestrictionTimeSheet.GetEnumDescription() : string.Empty;
            ActivitiesRestrictionLevel = model.UserLogin != null && model.UserLogin.IsEnabled ? model.RestrictionActivity.GetEnumDescription() : string.Empty;
            MatterAndActivitiesRestrictionLevel = model.UserLogin != null && model.UserLogin.IsEnabled ? model.Restriction.GetEnumDescription() : string.Empty;
            ChatRestrictionLevel = model.UserLogin != null && model.UserLogin.IsEnabled ? model.RestrictionChat.GetEnumDescription() : string.Empty;
            EmployeeRestrictionLevel = model.UserLogin != null && model.UserLogin.IsEnabled ? model.RestrictionEmployee.GetEnumDescription() : string.Empty;
            StatsReportRestrictionLevel = model.UserLogin != null && model.UserLogin.IsEnabled ? model.RestrictionStats.GetEnumDescription() : string.Empty;
            OfficeRestrictionLevel = model.UserLogin != null && model.UserLogin.IsEnabled ? model.RestrictionInfoBureau.GetEnumDescription() : string.Empty;
            UserCode = model.UserCode;
            // Profile names are taken only with an enabled login. Every list on the card is set to
            // a new empty list rather than left null, so callers can iterate it without a null
            // check.
            if (model.UserLogin != null && model.UserLogin.IsEnabled && model.Profiles.Count != 0)
            {

                Profiles = model.Profiles.Select(x => x.Name.Value).ToList();
            }
            else
            {
                Profiles = new List<string>();
            }

            if (model.Classifications.Count != 0)
            {
                Classifications = model.Classifications.Select(x => new RpClassificationItemLinkRow(x.Data as ClassificationItemLink)).ToList();
            }
            else
            {
                Classifications = new List<RpClassificationItemLinkRow>();
            }

            if (model.IdNumbers.Count != 0)
            {
                IdNumbers = model.IdNumbers.Select(x => new RpIdNumberRow(x)).ToList();
            }
            else
            {

                IdNumbers = new List<RpIdNumberRow>();
            }
        }

        public string Identifiant { get; set; }
        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }
        public decimal? HourlyRate { get; set; }
        public decimal? WeeklyTime { get; set; }
        public List<string> Profiles { get; set; }
        public string TimeSheetRestrictionLevel { get; set; }
        public string ActivitiesRestrictionLevel { get; set; }
        public string MatterAndActivitiesRestrictionLevel { get; set; }
        public string ChatRestrictionLevel { get; set; }
        public string EmployeeRestrictionLevel { get; set; }
        public string StatsReportRestrictionLevel { get; set; }
        public string OfficeRestrictionLevel { get; set; }

        public string UserCode { get; set; }

        public List<RpClassificationItemLinkRow> Classifications { get; set; }
        public List<RpIdNumberRow> IdNumbers { get; set; }

    }

    public class RpColleague
    {
        public RpColleague(Colleague colleague)
        {
            // Name is empty when the colleague has no employee reference or that reference has no
            // actor. Title is empty when there is no role.
            this.Name = colleague.EmployeeRef != null && colleague.EmployeeRef.Actor != null ? colleague.EmployeeRef.Actor.DisplayName : string.Empty;
            this.Title = colleague.Role != null ? colleague.Role.Value.Value : string.Empty;
            this.Since = colleague.Start;
        }
        public string Name { get; set; }
        public string Title { get; set; }
        public DateTime? Since { get; set; }
    }

    public class RpFee
    {
        public RpFee(Fee fee)
        {
            Code = fee.Code;
            Description = fee.Description;
            // A fee without a level gives an empty string. Rank is not set here and stays 0.
            Level = fee.Level != null ? fee.Level.Value.Value : string.Empty;
            Start = fee.Start;
            End = fee.End;
        }
        public string Code { get; set; }
        public string Description { get; set; }
        public string Level { get; set; }
        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }
        public int Rank { get; set; }
    }

    public class RpStenography
    {
        public RpStenography(Stenography steno)
        {
            Code = steno.Code;
            French = steno.DefinitionFrench;
            English = steno.DefinitionEnglish;
        }
        public string Code { get; set; }
        public string French { get; set; }
        public string English { get; set; }
    }
}
