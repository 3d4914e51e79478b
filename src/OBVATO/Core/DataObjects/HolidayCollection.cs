/*
 * Reads holidays from a semicolon-separated text and stores them. ImportFromCSV collects the
 * non-blank lines and maps each header column to a HolidayAttributes member. It then fills one new
 * Holiday per data line through its typed properties, adds it to the collection, and saves the
 * whole collection with a single Save call. Items that the base collection creates come from the
 * HolidayCreator singleton and are stored through DAHoliday.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Holidays. ImportFromCSV reads them from a CSV text: a header line naming the columns after
    /// HolidayAttributes (Name;SystemId;Type;FixedDate;AlternativeFixedDate;RelativeMonth;
    /// RelativeDate;RelativekDay;RelativeCount, in any order, separated by ';'), then one holiday
    /// a line; dates are written yyyy-MM-dd, Type by its HolidayTypes name or value.
    /// </summary>
    public class HolidayCollection : BusinessObjectCollection<Holiday>
    {
        public HolidayCollection(Context context = null) : base(context)
        {
        }

        public HolidayCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Holiday> InstanceCreator
        {
            get { return Singleton<HolidayCreator>.Instance; }
        }

        /// <summary>
        /// A holiday read by the collection carries its own values only.
        /// </summary>
        protected override void InitializeInstance(Holiday instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAHoliday(Context.Storage);
        }

        /// <summary>
        /// Adds the holidays of the CSV text and saves them.
        /// </summary>
        public Status ImportFromCSV(Stream stream)
        {
            List<string> lines = new List<string>();
            // The encoding is taken from a byte order mark when one is present, and disposing the
            // reader also closes the caller's stream.
            using (StreamReader reader = new StreamReader(stream, true))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Blank lines are dropped here, so the header is the first non-blank line and
                    // blank lines never create empty holidays.
                    if (!string.IsNullOrWhiteSpace(line))
                        lines.Add(line);
                }
            }
            // An empty or all-blank text returns InvalidArguments without saving anything; a
            // header with no data lines adds nothing and still goes on to Save.
            if (lines.Count == 0)
                return Status.InvalidArguments;

            string[] header = lines[0].Split(';').Select(x => x.Trim()).ToArray();
            foreach (string line in lines.Skip(1))
            {
                // Values are split on every ';' with no quoting, so a name containing ';' shifts
                // all later columns.
                string[] values = line.Split(';');
                Holiday holiday = new Holiday(Context);
                // Only positions present in both the header and the line are read: a short line
                // leaves later attributes unset, and extra values are ignored.
                for (int index = 0; index < header.Length && index < values.Length; index++)
                {
                    HolidayAttributes attribute;
                    string value = values[index].Trim();
                    // Empty values and columns whose header is not a HolidayAttributes name are
                    // skipped, and this TryParse overload matches names case-sensitively.
                    if (value.Length == 0 || !Enum.TryParse(header[index], out attribute))
                        continue;

                    switch (attribute)
                    {
                        case HolidayAttributes.Name:
                            holiday.Name = value;
                            break;
                        case HolidayAttributes.Type:
                            // Type accepts a name in any case or a number. An unknown name throws,
                            // as do the int and date parses below; the exception leaves Save
                            // uncalled, while the earlier lines stay added to the collection.
                            holiday.Type = (HolidayTypes)Enum.Parse(typeof(HolidayTypes), value, true);
                            break;
                        case HolidayAttributes.FixedDate:
                            holiday.FixedDate = ParseDate(value);
                            break;
                        case HolidayAttributes.AlternativeFixedDate:
                            holiday.AlternativeFixedDate = ParseDate(value);
                            break;
                        case HolidayAttributes.RelativeDate:
                            holiday.RelativeDate = ParseDate(value);
                            break;
                        case HolidayAttributes.SystemId:
                            holiday.SystemId = int.Parse(value, CultureInfo.InvariantCulture);
                            break;
                        case HolidayAttributes.RelativeMonth:
                            holiday.RelativeMonth = int.Parse(value, CultureInfo.InvariantCulture);
                            break;
                        case HolidayAttributes.RelativekDay:
                            holiday.RelativekDay = int.Parse(value, CultureInfo.InvariantCulture);
                            break;
                        case HolidayAttributes.RelativeCount:
                            holiday.RelativeCount = int.Parse(value, CultureInfo.InvariantCulture);
                            break;
                    }
                }
                // Every data line adds a holiday, even one whose values were all skipped.
                Add(holiday);
            }
            // The status returned is the status of saving the collection.
            return Save();
        }

        private static DateTime ParseDate(string value)
        {
            return DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }
}
