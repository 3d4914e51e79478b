using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects.Event;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A timetable template: the events (Items) a planning schedules from a reference date, with
    /// the defaults of their delays (unit, how a date falling on a holiday moves, the calendar of
    /// statutory holidays), and who is responsible for the plannings made from it.
    /// </summary>
    public class TimetableTemplate : BusinessObject, TimetableTemplate_1_0
    {
        private LocalizableString m_Name;
        private LazyBusinessObject<StatutoryHolidays> m_DefaultStatutoryHolidays;
        private LazyBusinessObjectCollection<EventTemplateCollection> m_Items;

        public TimetableTemplate(Context context = null) : base(context)
        {
        }

        public TimetableTemplate(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public TimetableTemplate(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_DefaultStatutoryHolidays = new LazyBusinessObject<StatutoryHolidays>(Singleton<StatutoryHolidaysCreator>.Instance, this, TimetableTemplateAttributes.DefaultStatutoryHolidaysId, false, Context);
            m_Items = CreateLazyDependency(Singleton<EventTemplateCollectionCreator>.Instance, EventTemplateAttributes.TimetableeId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DATimetableTemplate(Context.Storage);
        }

        public override string ToString()
        {
            return Name != null ? Name.Value : string.Empty;
        }

        public string Language
        {
            get { return Attributes[TimetableTemplateAttributes.Language] as string; }
            set { SetAttribute(TimetableTemplateAttributes.Language, value); }
        }

        /// <summary>
        /// The name, a localizable string of the "timetable_template_name" list.
        /// </summary>
        public LocalizableString Name
        {
            get
            {
                if (m_Name == null && Attributes[TimetableTemplateAttributes.Name] != null)
                    m_Name = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeNames.TimetableTemplateName, Convert.ToInt32(Attributes[TimetableTemplateAttributes.Name]), Context);
                return m_Name;
            }
            set { SetAttribute(TimetableTemplateAttributes.Name, value, ref m_Name); }
        }

        public int SystemId
        {
            get { return Convert.ToInt32(Attributes[TimetableTemplateAttributes.SystemId]); }
            set { SetAttribute(TimetableTemplateAttributes.SystemId, value); }
        }

        /// <summary>
        /// The version of the template (as published), kept as its text.
        /// </summary>
        public Version Version
        {
            get
            {
                Version version;
                return Version.TryParse(Attributes[TimetableTemplateAttributes.Version] as string, out version) ? version : null;
            }
            set { SetAttribute(TimetableTemplateAttributes.Version, value?.ToString()); }
        }

        public bool IsActive
        {
            get { return Convert.ToBoolean(Attributes[TimetableTemplateAttributes.IsActive]); }
            set { SetAttribute(TimetableTemplateAttributes.IsActive, value); }
        }

        public TimeUnits DefaultDelayUnit
        {
            get { return (TimeUnits)Convert.ToInt32(Attributes[TimetableTemplateAttributes.DefaultDelayUnit] ?? 0); }
            set { SetAttribute(TimetableTemplateAttributes.DefaultDelayUnit, (int)value); }
        }

        public DateCalculationMethods DefaultDateCalculation
        {
            get { return (DateCalculationMethods)Convert.ToInt32(Attributes[TimetableTemplateAttributes.DefaultDateCalculation] ?? 0); }
            set { SetAttribute(TimetableTemplateAttributes.DefaultDateCalculation, (int)value); }
        }

        /// <summary>
        /// A date falling on a holiday is moved to a business day (unless the template keeps the
        /// dates as computed).
        /// </summary>
        public bool ForceDatesNotHolidays
        {
            get { return DefaultDateCalculation == DateCalculationMethods.NextBusinessDay || DefaultDateCalculation == DateCalculationMethods.PreviousBusinessDay; }
        }

        /// <summary>
        /// The id of the holidays calendar; 0 when there is none.
        /// </summary>
        public int DefaultStatutoryHolidaysId
        {
            get { return (Attributes[TimetableTemplateAttributes.DefaultStatutoryHolidaysId] as int?) ?? 0; }
            set
            {
                if (SetNullableAttribute(TimetableTemplateAttributes.DefaultStatutoryHolidaysId, value != 0 ? value : (int?)null))
                {
                    m_DefaultStatutoryHolidays.Reset();
                    NotifyPropertyChanged(nameof(DefaultStatutoryHolidays));
                }
            }
        }

        /// <summary>
        /// The calendar of the holidays the dates avoid.
        /// </summary>
        public StatutoryHolidays DefaultStatutoryHolidays
        {
            get { return m_DefaultStatutoryHolidays.Value; }
            set { SetObjectProperty(nameof(DefaultStatutoryHolidays), m_DefaultStatutoryHolidays, value); }
        }

        /// <summary>
        /// A planning made from the template is to be agreed by the parties.
        /// </summary>
        public bool NeedsAgreement
        {
            get { return Convert.ToBoolean(Attributes[TimetableTemplateAttributes.NeedsAgreement]); }
            set { SetAttribute(TimetableTemplateAttributes.NeedsAgreement, value); }
        }

        /// <summary>
        /// The licence the template was published under.
        /// </summary>
        public string License
        {
            get { return Attributes[TimetableTemplateAttributes.License] as string; }
            set { SetAttribute(TimetableTemplateAttributes.License, value); }
        }

        /// <summary>
        /// How the responsible of a planning is found: a role in the matter, a fixed employee, the
        /// current employee.
        /// </summary>
        public EventTAssigneeTypes ResponsibleType
        {
            get { return (EventTAssigneeTypes)Convert.ToInt32(Attributes[TimetableTemplateAttributes.ResponsibleType] ?? 0); }
            set { SetAttribute(TimetableTemplateAttributes.ResponsibleType, (int)value); }
        }

        /// <summary>
        /// The fixed employee's actor, or the role in the matter (ResponsibleMatterRole).
        /// </summary>
        public int ResponsibleId
        {
            get { return Convert.ToInt32(Attributes[TimetableTemplateAttributes.ResponsibleId]); }
            set { SetAttribute(TimetableTemplateAttributes.ResponsibleId, value); }
        }

        public MatterRole ResponsibleMatterRole
        {
            get { return (MatterRole)ResponsibleId; }
            set { ResponsibleId = (int)value; }
        }

        /// <summary>
        /// The events of the template.
        /// </summary>
        public EventTemplateCollection Items
        {
            get { return m_Items.Value; }
        }

        /// <summary>
        /// A new template with the same settings and a copy of each event (the copy is not a
        /// system template and has its own copy of the name).
        /// </summary>
        public TimetableTemplate Clone()
        {
            TimetableTemplate copy = new TimetableTemplate(Context);
            copy.CopyFrom(this, true, TimetableTemplateAttributes.Name, TimetableTemplateAttributes.SystemId);
            if (Name != null)
            {
                Dictionary<string, string> texts = new Dictionary<string, string>();
                foreach (string language in new[] { "fr", "en" })
                {
                    if (!string.IsNullOrEmpty(Name[language]))
                        texts[language] = Name[language];
                }
                copy.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString(ListTypeNames.TimetableTemplateName, texts, Context);
            }

            foreach (EventTemplate item in Items.Where(x => !x.IsDeleted))
            {
                EventTemplate itemCopy = new EventTemplate(Context);
                itemCopy.CopyFrom(item, true, EventTemplateAttributes.TimetableeId);
                copy.Items.Add(itemCopy);
            }
            return copy;
        }
    }
}
