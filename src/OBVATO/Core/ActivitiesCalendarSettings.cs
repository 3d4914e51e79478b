namespace OBVATO.Core
{
    /// <summary>
    /// A user's settings of the activities calendar (shown hours, week, default start and length
    /// of a new activity), kept as a setting value.
    /// </summary>
    public class ActivitiesCalendarSettings : BaseMetaData
    {
        public ActivitiesCalendarSettings()
        {
            TimeStart = "08:00";
            TimeEnd = "18:00";
            IsWorkWeek = true;
            DisplayMondayFirst = true;
            DefaultStartTime = "09:00";
            DefaultDuration = 15;
        }

        public string TimeStart { get; set; }
        public string TimeEnd { get; set; }
        public bool IsWorkWeek { get; set; }
        public bool DisplayMondayFirst { get; set; }
        public string DefaultStartTime { get; set; }

        /// <summary>
        /// In minutes.
        /// </summary>
        public int DefaultDuration { get; set; }

        public ActivitiesCalendarSettings Clone()
        {
            return new ActivitiesCalendarSettings
            {
                TimeStart = TimeStart,
                TimeEnd = TimeEnd,
                IsWorkWeek = IsWorkWeek,
                DisplayMondayFirst = DisplayMondayFirst,
                DefaultStartTime = DefaultStartTime,
                DefaultDuration = DefaultDuration
            };
        }
    }

    public class ActivitiesCalendarSettingsMetaDataFactory : MetaDataFactoryRegister<ActivitiesCalendarSettings>
    {
        public ActivitiesCalendarSettingsMetaDataFactory()
            : base(() => new ActivitiesCalendarSettings())
        {
        }
    }
}
