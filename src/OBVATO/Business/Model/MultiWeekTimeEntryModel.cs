using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// A week of the multi-date time entry: its seven days from the first day of the week, the days
    /// picked in the calendar selected.
    /// </summary>
    public class MultiWeekTimeEntryModel : JCBaseModel
    {
        public MultiWeekTimeEntryModel(DateTime firstDayOfWeek, IEnumerable<DateTime> selectedDates, Context context)
        {
            FirstDayOfWeek = firstDayOfWeek.Date;
            Context = context;
            HashSet<DateTime> selected = new HashSet<DateTime>((selectedDates ?? Enumerable.Empty<DateTime>()).Select(x => x.Date));
            Entries = new ObservableCollection<MultiWeekTimeEntryDayModel>(
                Enumerable.Range(0, 7).Select(x => FirstDayOfWeek.AddDays(x)).Select(x => new MultiWeekTimeEntryDayModel(x, selected.Contains(x))));
        }

        public DateTime FirstDayOfWeek { get; private set; }

        public Context Context { get; private set; }

        public ObservableCollection<MultiWeekTimeEntryDayModel> Entries { get; private set; }
    }
}
