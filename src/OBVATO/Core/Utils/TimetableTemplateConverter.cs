using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Serialization;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Classes;

namespace OBVATO.Core.Utils
{
    /// <summary>
    /// This class converts an object that is in database to a serializable version and vice versa
    /// </summary>
    public class TimetableTemplateConverter
    {
        #region Attributes
        /// <summary>
        /// The context where the actions are done
        /// </summary>
        Context m_Context = null;
        #endregion

        #region Constructor
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="context">The context where the actions are done</param>
        public TimetableTemplateConverter(Context context=null)
        {
            m_Context = context;
        }
        #endregion

        #region Methods TimetableTemplate

        /// <summary>
        /// Converts TimetableTemplate object to serializable object
        /// </summary>
        /// <param name="timetableTemplate">The object to convert</param>
        /// <param name="license">The license associated with this TimetableTemplate</param>
        /// <returns>The converted TimetableTemplate serializable object</returns>
        public TimetableTemplate_2_0 Convert(TimetableTemplate timetableTemplate, string license = "")
        {
            TimetableTemplate_2_0 ttConverted = new TimetableTemplate_2_0();
            ttConverted.DefaultDateCalculation = timetableTemplate.DefaultDateCalculation;
            ttConverted.DefaultDelayUnit = timetableTemplate.DefaultDelayUnit;
            // DefaultStatutoryHolidays is dereferenced without a null check, so a template without
            // one throws here.
            ttConverted.DefaultStatutoryHolidaysId = timetableTemplate.DefaultStatutoryHolidays.SystemId;
            ttConverted.IsActive = timetableTemplate.IsActive;
            ttConverted.NeedsAgreement = timetableTemplate.NeedsAgreement;
            ttConverted.SystemId = timetableTemplate.SystemId;
            ttConverted.License = license;
            if(timetableTemplate.Version != null)
            {
                // A null version is left unset in the package; on import the converter then parses
                // that missing value.
                ttConverted.Version = timetableTemplate.Version.ToString();
            }
            ttConverted.ResponsibleType = timetableTemplate.ResponsibleType;
            ttConverted.ResponsibleMatterRole = timetableTemplate.ResponsibleMatterRole;

            ttConverted.Name = Convert(timetableTemplate.Name);

            // The item list is always created, so an exported template with no events serializes
            // an empty list rather than null.
            ttConverted.Items = new List<EventTemplate_2_0>();

            foreach(var item in timetableTemplate.Items)
            {
                ttConverted.Items.Add(Convert(item));
            }

            return ttConverted;
        }

        /// <summary>
        /// Converts EventTemplate object to serializable object. The Parent is NOT converted
        /// </summary>
        /// <param name="eventTemplate">The object to convert</param>
        /// <returns>The converted EventTemplate serializable object</returns>
        public EventTemplate_2_0 Convert(EventTemplate eventTemplate)
        {
            EventTemplate_2_0 etConverted = new EventTemplate_2_0();

            etConverted.AdjustedDelay = eventTemplate.AdjustedDelay;
            etConverted.AllDay = eventTemplate.AllDay;
            etConverted.DateCalculation = eventTemplate.DateCalculation;
            etConverted.Delay = eventTemplate.Delay;
            etConverted.DelayUnit = eventTemplate.DelayUnit;
            etConverted.Description = Convert(eventTemplate.Description);
            etConverted.Length = eventTemplate.Length;
            etConverted.LengthUnit = eventTemplate.LengthUnit;
            etConverted.Rank = eventTemplate.Rank;
            // StatutoryHolidays is dereferenced without a null check.
            etConverted.StatutoryHolidaysId = eventTemplate.StatutoryHolidays.SystemId;
            etConverted.EventCode = eventTemplate.EventCode;
            // 0 stands for "no default activity state"; the importer only looks a state up for
            // values above 0.
            etConverted.ActivityStatusSystemId = (eventTemplate.DefaultActivityState != null ? eventTemplate.DefaultActivityState.SystemId : 0);

            // The system id is preferred; the code is exported only when there is no system id, so
            // exactly one of the two, or neither, is written.
            if(eventTemplate.ActivityDefinition != null && eventTemplate.ActivityDefinition.SystemId.GetValueOrDefault() != 0)
            {
                etConverted.ActivityDefSystemId = eventTemplate.ActivityDefinition.SystemId;
            }
            else if(eventTemplate.ActivityDefinition != null && !string.IsNullOrWhiteSpace(eventTemplate.ActivityDefinition.Code))
            {
                etConverted.ActivityDefCode = eventTemplate.ActivityDefinition.Code;
            }
            

            // With no assignees the list stays null, which the importer accepts as "no assignees".
            if(eventTemplate.Assignees.Count > 0)
            {
                etConverted.Assignees = new List<EventTAssignee_2_0>();
                foreach (var assignee in eventTemplate.Assignees)
                {
                    // Fixed employees are dropped because employee ids do not carry over between
                    // databases; only role-based and other assignee types are exported.
                    if(assignee.Type != EventTAssigneeTypes.FixedEmployee)
                    {
                        etConverted.Assignees.Add(Convert(assignee));
                    }
                }
            }

            return etConverted;
        }

        /// <summary>
        /// Convert a serializable TimetableTemplate object to a TimetableTemplate object.
        /// In this case, if the TimetableTemplate already exist, it's updated
        /// </summary>
        /// <param name="timetableTemplate">The serializable object to convert</param>
        /// <param name="timetableTemplateNew">The timetableTemplate object (can be null)</param>
        /// <returns>The converted TimetableTemplate object</returns>
        public TimetableTemplate Convert(TimetableTemplate_2_0 timetableTemplate, TimetableTemplate timetableTemplateNew)
        {
            timetableTemplateNew = timetableTemplateNew ?? new TimetableTemplate(m_Context);
            timetableTemplateNew.DefaultDateCalculation = timetableTemplate.DefaultDateCalculation;
            timetableTemplateNew.DefaultDelayUnit = timetableTemplate.DefaultDelayUnit;
            // The holidays are looked up in the target database by the exported system id, so they
            // must share system ids across databases.
            timetableTemplateNew.DefaultStatutoryHolidays = BTStatutoryHolidays.GetBySystemId(timetableTemplate.DefaultStatutoryHolidaysId, m_Context);
            timetableTemplateNew.IsActive = timetableTemplate.IsActive;
            timetableTemplateNew.NeedsAgreement = timetableTemplate.NeedsAgreement;
            timetableTemplateNew.SystemId = timetableTemplate.SystemId;
            // The stored version is parsed without padding empty parts, unlike the comparison in
            // the import, which pads them.
            timetableTemplateNew.Version = timetableTemplate.Version.ToVersion(false, true);
            timetableTemplateNew.Name = Convert(timetableTemplate.Name, "timetable_template_name");
            timetableTemplateNew.License = timetableTemplate.License;

            timetableTemplateNew.ResponsibleType = timetableTemplate.ResponsibleType;

            if (timetableTemplate.ResponsibleMatterRole != null)
            {
                // The matter role is only overwritten when present, so updating an existing
                // template keeps its old role when the package has none.
                timetableTemplateNew.ResponsibleMatterRole = timetableTemplate.ResponsibleMatterRole.Value;
            }

            foreach (var item in timetableTemplate.Items)
            {
                // Items are appended, so the caller must clear an existing template's items first.
                timetableTemplateNew.Items.Add(Convert(item));
            }

            return timetableTemplateNew;
        }

        /// <summary>
        /// Converts a serializable EventTemplate object to a EventTemplate. The Parent is not converted
        /// </summary>
        /// <param name="eventTemplate">The serializable object to convert</param>
        /// <returns>The converted EventTemplate object</returns>
        public EventTemplate Convert(EventTemplate_2_0 eventTemplate)
        {
            EventTemplate eventTemplateNew = new EventTemplate(m_Context);
            eventTemplateNew.AdjustedDelay = eventTemplate.AdjustedDelay;
            eventTemplateNew.AllDay = eventTemplate.AllDay;
            eventTemplateNew.DateCalculation = eventTemplate.DateCalculation;
            eventTemplateNew.Delay = eventTemplate.Delay;
            eventTemplateNew.DelayUnit = eventTemplate.DelayUnit;
            eventTemplateNew.Description = Convert(eventTemplate.Description, "event_template_description");
            eventTemplateNew.Length = eventTemplate.Length;
            eventTemplateNew.LengthUnit = eventTemplate.LengthUnit;
            eventTemplateNew.Rank = eventTemplate.Rank;
            eventTemplateNew.EventCode = eventTemplate.EventCode;
            eventTemplateNew.StatutoryHolidays = BTStatutoryHolidays.GetBySystemId(eventTemplate.StatutoryHolidaysId, m_Context);

            // A value of 0 or below means no default state was exported.
            if (eventTemplate.ActivityStatusSystemId > 0)
            {
                ClassificationDef classDefActivityStatus = BTClassification.GetClassificationDef(m_Context, ClassificationSystemIds.ActivityStatus);
                if (classDefActivityStatus != null)
                {
                    eventTemplateNew.DefaultActivityState = BTClassification.Find(classDefActivityStatus, x => x.SystemId == eventTemplate.ActivityStatusSystemId);
                }
            }


            ActivityDefinition adef;
            // Mirrors the export rule: the system id when present, else the code, which may be
            // null; an unresolved definition leaves ActivityDefinitionId at its default.
            if(eventTemplate.ActivityDefSystemId.HasValue)
            {
                adef = BTActivityDefinition.GetActivityDefinition(eventTemplate.ActivityDefSystemId.Value, m_Context);
            }
            else
            {
                adef = BTActivityDefinition.GetActivityDefinition(eventTemplate.ActivityDefCode, m_Context);
            }

            if (adef != null)
            {
                eventTemplateNew.ActivityDefinitionId = adef.Id;
            }

            if (eventTemplate.Assignees != null && eventTemplate.Assignees.Count>0)
            {
                foreach (var assignee in eventTemplate.Assignees)
                {
                    eventTemplateNew.Assignees.Add(Convert(assignee));
                }
            }

            return eventTemplateNew;
        }
        #endregion
             
        #region Methods EventTAssignee
        /// <summary>
        /// Converts EventTAssignee object to serialiable object
        /// </summary>
        /// <param name="assignee">The object to convert</param>
        /// <returns>The converted EventTAssignee serialiable object</returns>
        public EventTAssignee_2_0 Convert(EventTAssignee assignee)
        {
            EventTAssignee_2_0 etaconverted = new EventTAssignee_2_0();
            etaconverted.Type = assignee.Type;
            if(assignee.Type == EventTAssigneeTypes.MatterRelated)
            {
                etaconverted.MatterRole = assignee.MatterRole;
            }
            return etaconverted;
        }

        /// <summary>
        /// Convert a serializable EventTAssignee object to a EventTAssignee object
        /// In this case the assignee in not an employee, so the AssigneeId is set to 0 unless it's a matter role
        /// </summary>
        /// <param name="assignee">The serializable object to convert</param>
        /// <returns>The converted EventTAssignee object</returns>
        public EventTAssignee Convert(EventTAssignee_2_0 assignee)
        {
            EventTAssignee eventTAssignee = new EventTAssignee(m_Context);
            eventTAssignee.Type = assignee.Type;
            if(assignee.Type == EventTAssigneeTypes.MatterRelated)
            {
                // .Value throws when a MatterRole assignee arrives without a role in the package.
                eventTAssignee.MatterRole = assignee.MatterRole.Value;
            }
            else
            {
                // Non-role assignees come back with AssigneeId 0, because employees are not
                // carried in packages.
                eventTAssignee.AssigneeId = 0;
            }
            return eventTAssignee;
        }

        #endregion

        #region Methods LocalizableString

        /// <summary>
        /// Converts LocalizableString object to serializable object
        /// </summary>
        /// <param name="localizableString">The object to convert</param>
        /// <returns>The converted LocalizableString serializable object</returns>
        public LocalizableString_2_0 Convert(LocalizableString localizableString)
        {
            LocalizableString_2_0 lsConverted = new LocalizableString_2_0();

            lsConverted.SystemId = localizableString.SystemId;
            lsConverted.IsSystem = localizableString.IsSystem;

            lsConverted.Values = new Dictionary<string, string>();

            foreach (KeyValuePair<string, string> value in localizableString.Values)
            {
                // Add throws on a duplicate culture key; the source dictionary already rules that
                // out.
                lsConverted.Values.Add(value.Key, value.Value);
            }

            return lsConverted;
        }
        /// <summary>
        /// Convert a serializable LocalizableString object to a LocalizableString object. It not only converts
        /// but saves it in the database
        /// </summary>
        /// <param name="localizableString">The serializable object to convert</param>
        /// <param name="type">The type of object</param>
        /// <returns>The converted LocalizableString object</returns>
        public LocalizableString Convert(LocalizableString_2_0 localizableString, string type)
        {
            LocalizableString localizableStringNew = null;
            //attempt to get the localizable string if it exists
            if (localizableString.IsSystem && localizableString.SystemId != 0)
            {
                localizableStringNew = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(type, localizableString.SystemId, m_Context);
            }
            else //if ls is not system type, look for the first ls containing one or all values
            {
                localizableStringNew = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString(type, localizableString.Values, m_Context,
                                                                                                            localizableString.IsSystem, localizableString.SystemId);
            }

            if (localizableStringNew != null)
            {
                foreach (KeyValuePair<string, string> value in localizableString.Values)
                {
                    // Package values overwrite or add per key, so a culture present only in the
                    // database keeps its existing text.
                    localizableStringNew.Values[value.Key] = value.Value;
                }
            }

            return localizableStringNew;
        }


        #endregion
    }
}
