/*
 * Imports activities from a semicolon-separated CSV file whose header must match a fixed list of
 * column names. The public Import checks the context, the file and the header, then reads the rows
 * one at a time and passes each one to the private Import. That method builds an Activity by
 * resolving the matter, assignee, activity definition, times and optional periodicity. It either
 * saves the activity or, in test mode, only validates it. Success and failure counts for the last
 * file are kept in fields, reset at the start of each file import and read back through the
 * properties. GetFormatHelp describes the expected layout to users.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OBVATO.Classes;
using System.IO;

namespace OBVATO.ImportExport
{
    public class ActivityCSV
    {
        /// <summary>
        /// Column names of the import file. The same strings index each CsvRow and, in the order
        /// the constructor uses, form the required header.
        /// </summary>
        public const string c_MatterNumber = "matter_number";
        public const string c_AssigneeEmail = "assignee_email";
        public const string c_ActivityCode = "activity_code";
        public const string c_Description = "description";
        public const string c_StartTime = "start_time";
        public const string c_EndTime = "end_time";
        public const string c_PeriodicityType = "periodicity_type";
        public const string c_PeriodicityFrequency = "periodicity_frequency";
        public const string c_PeriodicityEndingDate = "periodicity_ending_date";
        public const string c_PeriodicityCalcMethod = "periodicity_calc_method";
        public const string c_PeriodicityStatutoryHolidaysSysId = "periodicity_statutory_holidays_sys_id";

        /// <summary>
        /// Rows imported successfully during the last file Import (in test mode, rows that passed
        /// validation). It is reset at the start of each call.
        /// </summary>
        private int m_NumberSucceededImport;
        /// <summary>
        /// Failed rows of the last file Import, each stored as "(line n) " followed by the row
        /// re-joined with semicolons. The list is created by Import, so it is null until the first
        /// call.
        /// </summary>
        private List<string> m_FailedImport;
        private Context m_Context;
        private string m_CsvHeader;
        private Logger m_logger;


        public ActivityCSV(Context context)
        {
            m_Context = context;
            // Joins the columns in this exact order, giving
            // "matter_number;assignee_email;...;periodicity_statutory_holidays_sys_id". This is
            // the text IsValid checks against and GetFormatHelp prints.
            m_CsvHeader = String.Join(";", new string[]{c_MatterNumber,
                                                        c_AssigneeEmail,
                                                        c_ActivityCode,
                                                        c_Description,
                                                        c_StartTime,
                                                        c_EndTime,
                                                        c_PeriodicityType,
                                                        c_PeriodicityFrequency,
                                                        c_PeriodicityEndingDate,
                                                        c_PeriodicityCalcMethod,
                                                        c_PeriodicityStatutoryHolidaysSysId
                                                        });
        }

        /// <summary>
        /// Returns Error without reading any rows when the context, file name or file is missing or
        /// the header check fails. Otherwise it returns Succeeded only if every row imports, and
        /// Failled if any row fails, while later rows are still processed. With testOnly set, rows
        /// are validated but not saved.
        /// </summary>
        public Status Import(string fileName, Encoding encoding = null, bool testOnly = false)
        {
            m_NumberSucceededImport = 0;
            m_FailedImport = new List<string>();
            if (encoding == null)
            {
                // The Windows-1252 code page is used when no encoding is given. IsValid applies
                // the same default, so the header check and the row reading decode the file the
                // same way.
                encoding = Encoding.GetEncoding(1252);
            }


            if (m_Context == null)
            {
                Log.Error("m_Context is not defined!");
                return Status.Error;
            }
            if (encoding == null)
            {
                Log.Error("encoding is not defined!");
                return Status.Error;
            }
            if (String.IsNullOrWhiteSpace(fileName))
            {
                Log.Error("fileName is empty!");
                return Status.Error;
            }

            if (File.Exists(fileName) == false)
            {
                Log.Error("{0} does not exist!", fileName);
                return Status.Error;
            }
            if (IsValid(fileName, encoding) == false)
            {
                Log.Error("\"{0}\" is not a valid  CSV file for activities!", fileName);
                return Status.Error;
            }

             Status status = Status.Succeeded;
            // The progress total comes from the row count CsvUtils reports for the file, and one
            // step is taken per non-null row read.
            ProgressLogger progressLogger = LoggerHelper.GetProgress(Log, CsvUtils.GetNumberOfRows(fileName, true), 0);
            using (CsvReader reader = new CsvReader(fileName, true, encoding, ';'))
            {
                

                CsvRow ligne = null;
                // In a do-while, continue jumps to the while test, so the null that ReadRow
                // returns at the end stops the loop without counting that row or stepping
                // progress.
                do
                {
                    ligne = reader.ReadRow();
                    if (ligne==null)
                    {
                        continue;
                    }
                    if (Import(ligne,testOnly) != Status.Succeeded)
                    {
                        status=Status.Failled;
                        // Number+1 is the same line number LogError prints, so a failed entry can
                        // be matched with its logged reason.
                        m_FailedImport.Add(String.Format("(line {0}) {1}", ligne.Number+1, ligne.ToString(';',false)));
                    }else
                    {
                        m_NumberSucceededImport++;
                    }
                    progressLogger.PerformStep();
                } while (ligne != null);
            }

            return status;
        }

        /// <summary>
        /// Checks only the file against m_CsvHeader, with semicolon separators, through CsvUtils.
        /// Row values are checked later, one row at a time, in the private Import.
        /// </summary>
        public bool IsValid(string fileName, System.Text.Encoding encoding = null)
        {
            if (encoding == null)
            {
                encoding = Encoding.GetEncoding(1252);
            }

            if (!CsvUtils.IsValid(fileName, m_CsvHeader, ';', encoding, true, null))
            {
                return false;
            }
            

            return true;
        }

        /// <summary>
        /// The allowed values are listed from the PeriodictyType and DateCalculationMethods enums
        /// at run time, so the help text follows those enums.
        /// </summary>
        public string GetFormatHelp()
        {
            StringBuilder asb = new StringBuilder();

            asb.AppendLine("The activity CSV file must be separated by semicolon (';') and must have the following header:");

            asb.AppendLine(m_CsvHeader);
            asb.AppendLine();
            asb.AppendFormatLine("{0} : Matter number.", c_MatterNumber);
            asb.AppendFormatLine("{0} : Email address of the assignee.", c_AssigneeEmail);
            asb.AppendFormatLine("{0} : The code of the activity.", c_ActivityCode);
            asb.AppendFormatLine("{0} : The description if the description contains semicolon the description must be in enquoted with double quotes. If empty it takes the activity code description.", c_Description);
            asb.AppendFormatLine("{0} : Starting time formated as YYYY-MM-DD h:mm.", c_StartTime);
            asb.AppendFormatLine("{0} : Ending time formated as YYYY-MM-DD h:mm.", c_EndTime);
            asb.AppendFormatLine("{0} : Periodicity type. Can be empty or must be one of the following values ({1}).", c_PeriodicityType, String.Join(", ", Enum.GetNames(typeof(PeriodictyType))));
            asb.AppendFormatLine("{0} : Peridocity frequence.", c_PeriodicityFrequency);
            asb.AppendFormatLine("{0} : Periodicity ending date formated as YYYY-MM-DD.", c_PeriodicityEndingDate);
            asb.AppendFormatLine("{0} : Calculation method. Can be empty or must be one of the following values ({1}).", c_PeriodicityCalcMethod, String.Join(", ", Enum.GetNames(typeof(DateCalculationMethods))));
            asb.AppendFormatLine("{0} : Statutory holidays system id. 1 => Quebec holidays , 2 => Quebec non legal days", c_PeriodicityStatutoryHolidaysSysId);

            return asb.ToString();
        }

        public int NumberSucceededImport
        {
            get { return m_NumberSucceededImport; }
        }

        /// <summary>
        /// Counts the entries in m_FailedImport, so Import must have run first for the list to
        /// exist.
        /// </summary>
        public int NumberFailedImport
        {
            get { return m_FailedImport.Count; }
        }

        public IEnumerable<string> FailedImport
        {
            get { return m_FailedImport; }
        }

        public string CsvHeader
        {
            get { return m_CsvHeader; }
        }

        /// <summary>
        /// Resolves the columns in order and stops at the first required one that fails: matter,
        /// assignee, activity code, then start time. Each failing lookup has already logged its
        /// reason with the line number, so this method only returns Failled.
        /// </summary>
        private Status Import(CsvRow activityRow, bool testOnly)
        {
            

            Activity newActivity = new Activity(m_Context);
            newActivity.Matter = GetMatter(activityRow);

            if (newActivity.Matter == null)
                return Status.Failled;

            Actor assignee = GetAssignee(activityRow);
            
            if (assignee == null)
                return Status.Failled;
            newActivity.Assignees.Add(new ActivityAssignee(m_Context) { Actor = assignee });

            newActivity.Definition = GetActivityDefinition(activityRow);

            if (newActivity.Definition == null)
                return Status.Failled;

            string description = GetDescription(activityRow);
            // The definition must be resolved before this line because a blank description falls
            // back to the definition's description.
            newActivity.Description = String.IsNullOrWhiteSpace(description) ? newActivity.Definition.Description.Value : description;

            DateTime? startTime = GetStartTime(activityRow);
            
            if (startTime.HasValue==false)
                return Status.Failled;
            newActivity.StartTime = startTime.Value;

            // End time is optional. A blank value and an unparseable one both leave it null, the
            // second after logging, and the row goes on.
            newActivity.EndTime = GetEndTime(activityRow);
            PeriodictyType? periodicityType = GetPeriodicityType(activityRow);
            // A blank or unknown periodicity type leaves the activity without a periodicity. The
            // frequency, ending date, calculation method and holidays columns are read only when a
            // type is set.
            if (periodicityType != null)
            {
                // The periodicity starts at the activity's start time. Its ending date is null
                // when that column is blank or unparseable.
                newActivity.Periodicity = new Periodicity(m_Context) { StartingDate = newActivity.StartTime, EndingDate = GetPeriodicityEndingDate(activityRow), Definition = PeriodicityDefinition.Create(m_Context, periodicityType.Value) };

                // An empty or invalid frequency or calculation method while a periodicity type is
                // set makes the row return Failled.
                int? frequency = GetPeriodicityFrequency(activityRow);
                DateCalculationMethods? calcMethod = GetPeriodicityCalcMethods(activityRow);
                if (frequency == null || calcMethod == null)
                    return Status.Failled;
                newActivity.Periodicity.Definition.Frequencies = frequency.Value;
                newActivity.Periodicity.Definition.CalculationMethod = calcMethod.Value;
                // The holidays id is 0 when the column is blank, non-numeric or not a known system
                // id; none of these cases fail the row.
                newActivity.Periodicity.Definition.StatutoryHolidaysId = GetPeriodicityStatutoryHolidaysId(activityRow);
            }

            if (testOnly)
            {
                // Test mode returns the entity's own validity without setting a state or calling
                // Save.
                return newActivity.IsValid() ? Status.Succeeded : Status.Failled;
            }

            // The state is set only now, once the start and end times are final, because SetState
            // compares them with the current time.
            SetState(newActivity);

            // The status returned by Save becomes this row's result in the file-level loop.
            return newActivity.Save();
        }

        /// <summary>
        /// Marks the activity Done when its end time has already passed, otherwise Scheduled. With
        /// no end time, its start time is taken.
        /// </summary>
        private void SetState(Activity activity)
        {
            int classicationId = ActivityStatusIds.Scheduled;
            // For example, an activity that started an hour ago but ends tomorrow stays Scheduled,
            // because a set end time replaces the start time in this comparison.
            if ( (activity.EndTime ?? activity.StartTime) < DateTime.Now )
            {
                classicationId = ActivityStatusIds.Done;
            }

            activity.ActivityState = BTActivity.GetDefaultStatusClassification(activity.Context, classicationId);
        }

        private Matter GetMatter(CsvRow activityRow)
        {
            string matterNumber = activityRow[c_MatterNumber];

            // The matter is looked up by the exact number text through BTMatter. No match logs the
            // error and fails the row.
            Matter matter = BTMatter.GetByNumber(matterNumber, m_Context);
            if (matter == null)
            {
                LogError( activityRow, "Unknown matter {0}!",  matterNumber);
                return null;
            }
            return matter;
        }

        private Actor GetAssignee(CsvRow activityRow)
        {
            string email = activityRow[c_AssigneeEmail];

            // A null result means no actor has this email. Several ids mean the email is shared
            // and must be narrowed down below.
            IEnumerable<int> assigneesIds = BTActor.GetActorIdsByEmail(email, m_Context);

            if (assigneesIds == null)
            {
                LogError( activityRow, "Unknown email address {0}!",  email);
                return null;
            }

            if (assigneesIds.Count() > 1)
            {
                // Any exception from the login lookup is swallowed. The ids then stay unchanged,
                // so the check below reports the row as ambiguous.
                try
                {
                    // With several actors, the user login whose user name equals the email
                    // decides, provided it exists and is linked to an actor (ActorId not 0).
                    UserLogin userLogin = BTUserLogin.FindByUserName(email, false, m_Context);

                    if (userLogin != null && userLogin.ActorId != 0)
                    {
                        assigneesIds = new int[] { userLogin.ActorId };
                    }
                }
                catch
                {
                }

                if (assigneesIds.Count() > 1)
                {
                    LogError( activityRow, "More than one person has the email address {0}!",  email);
                    return null;
                }
            }


            // The single remaining id is turned into an Actor through
            // Singleton<ActorCreator>.Instance.
            return Singleton<ActorCreator>.Instance.Create(assigneesIds.First(), m_Context);
        }

        private ActivityDefinition GetActivityDefinition(CsvRow activityRow)
        {
            string activityCode = activityRow[c_ActivityCode];

            // All definitions with this code are fetched so that both a missing code and an
            // ambiguous one fail the row.
            IList<ActivityDefinition> activityDefinition = BTActivityDefinition.GetActivityDefinitionFromCode(activityRow[c_ActivityCode], m_Context);
            if (activityDefinition == null || activityDefinition.Count == 0)
            {
                LogError( activityRow, "Unknown activity code {0}!",  activityCode);
                return null;
            }
            if (activityDefinition.Count > 1)
            {
                LogError( activityRow, "More than one activity code {0}!",  activityCode);
                return null;
            }
            return activityDefinition.FirstOrDefault();

        }

        private string GetDescription(CsvRow activityRow)
        {
            return activityRow[c_Description];
        }

        private DateTime? GetStartTime(CsvRow activityRow)
        {
            string startTimeStr = activityRow[c_StartTime];
            DateTime startTimeObj;

            // Two exact formats are tried, without and then with seconds, under the installed UI
            // culture. H takes a 24-hour hour of one or two digits, so 9:30 and 14:30:15 both
            // parse, while 2:30 PM does not.
            if (!DateTime.TryParseExact(startTimeStr, "yyyy-MM-dd H:mm", System.Globalization.CultureInfo.InstalledUICulture, System.Globalization.DateTimeStyles.None, out startTimeObj)
                && !DateTime.TryParseExact(startTimeStr, "yyyy-MM-dd H:mm:ss", System.Globalization.CultureInfo.InstalledUICulture, System.Globalization.DateTimeStyles.None, out startTimeObj))
            {
                LogError( activityRow, "Unable to parse start time {0}!",  startTimeStr);
                return null;
            }
            return  startTimeObj;

        }

        private DateTime? GetEndTime(CsvRow activityRow)
        {
            string endTimeStr = activityRow[c_EndTime];
            if (String.IsNullOrWhiteSpace(endTimeStr))
            {
                return null;
            }

            DateTime endTimeObj;
            if (!DateTime.TryParseExact(endTimeStr, "yyyy-MM-dd H:mm", System.Globalization.CultureInfo.InstalledUICulture, System.Globalization.DateTimeStyles.None, out endTimeObj)
                && !DateTime.TryParseExact(endTimeStr, "yyyy-MM-dd H:mm:ss", System.Globalization.CultureInfo.InstalledUICulture, System.Globalization.DateTimeStyles.None, out endTimeObj))
            {
                    LogError( activityRow, "Unable to parse end time {0}!",  endTimeStr);
                return null;
            }
            return endTimeObj;
        }

        private PeriodictyType? GetPeriodicityType(CsvRow activityRow)
        {
            string periodicityTypeStr = activityRow[c_PeriodicityType];

            if (string.IsNullOrWhiteSpace(periodicityTypeStr))
            {
                return null;
            }

            PeriodictyType periodicityTypeObj;
            // Enum.TryParse here is case-sensitive and also accepts numeric strings. An unknown
            // name is logged along with the possible values, and the row continues without a
            // periodicity.
            if (!Enum.TryParse(periodicityTypeStr, out periodicityTypeObj))
            {
                LogError( activityRow, "Unknown periodicity type {0}!",  periodicityTypeStr);
                Log.Info("Possible values: {0}", String.Join(", ", Enum.GetNames(typeof(PeriodictyType))));
                return null;

            }

            return periodicityTypeObj;
        }

        private int? GetPeriodicityFrequency(CsvRow activityRow)
        {
            string periodicityStr = activityRow[c_PeriodicityFrequency];
            if (string.IsNullOrWhiteSpace(periodicityStr))
            {
                return null;
            }

            int periodictyObj;
            // Non-integer text is logged and returns null, which makes the caller fail the row.
            if (!int.TryParse(periodicityStr, out periodictyObj))
            {
                LogError( activityRow, "Unknown periodicity type {0}!",  periodicityStr);
                return null;
            }

            return periodictyObj;
        }

        private DateTime? GetPeriodicityEndingDate(CsvRow activityRow)
        {
            string periodicityStr = activityRow[c_PeriodicityEndingDate];

            if (string.IsNullOrWhiteSpace(periodicityStr))
            {
                return null;
            }
            DateTime periodictyObj;
            // Only a date without a time part is accepted for the ending date.
            if (!DateTime.TryParseExact(periodicityStr, "yyyy-MM-dd", System.Globalization.CultureInfo.InstalledUICulture, System.Globalization.DateTimeStyles.None, out periodictyObj))
            {
                LogError( activityRow, "Unable to parse periodicity end time {0}!",  periodicityStr);
                return null;
            }
            return periodictyObj;
        }

        private DateCalculationMethods? GetPeriodicityCalcMethods(CsvRow activityRow)
        {
            string periodicityCalcStr = activityRow[c_PeriodicityCalcMethod];

            if (string.IsNullOrWhiteSpace(periodicityCalcStr))
            {
                return null;
            }
            DateCalculationMethods periodictyCalc;
            // Accepts a case-sensitive name or a numeric string. On failure it logs the possible
            // values and returns null, which fails the row because a periodicity type is set.
            if (!Enum.TryParse(periodicityCalcStr, out periodictyCalc))
            {
                LogError( activityRow, "Unknown calculation mode {0}!",  periodicityCalcStr);
                Log.Info("Possible values: {0}", String.Join(", ", Enum.GetNames(typeof(DateCalculationMethods))));
                return null;
            }
            return periodictyCalc;
        }

        /// <summary>
        /// Returns the Id of the StatutoryHolidays record found by the system id in the column, not
        /// the system id itself. 0 means no holidays record.
        /// </summary>
        private int GetPeriodicityStatutoryHolidaysId(CsvRow activityRow)
        {
            string periodicityStatutoryHolidaysIdStr = activityRow[c_PeriodicityStatutoryHolidaysSysId];
            if (string.IsNullOrWhiteSpace(periodicityStatutoryHolidaysIdStr))
            {
                return 0;
            }

            int sysId;
            if (!int.TryParse(periodicityStatutoryHolidaysIdStr, out sysId))
            {
                LogError( activityRow, "{0} must be a valid number!",  activityRow[c_PeriodicityStatutoryHolidaysSysId]);
                return 0;
            }

            StatutoryHolidays statutoryHolidays = BTStatutoryHolidays.GetBySystemId(sysId, m_Context);

            
                

            if (statutoryHolidays == null)
            {
                LogError( activityRow, "{0} is not a known holidays system id!",  activityRow[c_PeriodicityStatutoryHolidaysSysId]);
                return 0;
            }

            return statutoryHolidays.Id;


        }

        /// <summary>
        /// Formats the message with its arguments, then prefixes the row's Number+1 as the line
        /// number shown to the user.
        /// </summary>
        private void LogError(CsvRow row, String message, params object[] args)
        {
            string msg=String.Format(message, args);
            Log.Error("(line {0}) {1}", row.Number+1, msg );

        }

        /// <summary>
        /// The logger named "ActivityCSV" is created on first use and reused after that.
        /// </summary>
        private Logger Log
        {
            get
            { 
                if ( m_logger == null)
                    m_logger =Logger.GetLogger("ActivityCSV");
                return m_logger;
            }
        }
    }
}
