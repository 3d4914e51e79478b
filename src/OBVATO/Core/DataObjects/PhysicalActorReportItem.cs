using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A row of PhysicalActorReport: one person. The values are read from the row on each access.
    /// </summary>
    public class PhysicalActorReportItem : BaseActorReportItem
    {
        public PhysicalActorReportItem(JCAttributeCollection attributes, Context context)
            : base(ActorType.Physical, attributes, context)
        {
        }

        public string LastName
        {
            get { return Attributes[PhysicalActorReportAttributes.LastName] as string; }
        }

        public string FirstName
        {
            get { return Attributes[PhysicalActorReportAttributes.FirstName] as string; }
        }

        /// <summary>
        /// "Last name, first name", or the one of them that is given.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(LastName))
                    return FirstName ?? string.Empty;
                if (string.IsNullOrWhiteSpace(FirstName))
                    return LastName;
                return LastName + ", " + FirstName;
            }
        }

        /// <summary>
        /// The title of the person (its entry of the physical actor title list), in the current
        /// language; empty when none.
        /// </summary>
        public string Title
        {
            get
            {
                object titleId = Attributes[PhysicalActorReportAttributes.Title];
                if (titleId == null || titleId is DBNull)
                    return string.Empty;
                LocalizableString title = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeNames.PhysicalActorTitle, Convert.ToInt32(titleId), Context);
                return title?.Value ?? string.Empty;
            }
        }

        /// <summary>
        /// The gender, by its description (empty when none is kept).
        /// </summary>
        public string Gender
        {
            get
            {
                object gender = Attributes[PhysicalActorReportAttributes.Gender];
                if (gender == null || gender is DBNull)
                    return string.Empty;
                return ((DataObjects.Gender)Convert.ToInt32(gender)).GetEnumDescription();
            }
        }

        /// <summary>
        /// The birth date (the start of the actor's lifetime).
        /// </summary>
        public DateTime? BirthDate
        {
            get { return Attributes[PhysicalActorReportAttributes.BirthDate].CastTo<DateTime?>(); }
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
