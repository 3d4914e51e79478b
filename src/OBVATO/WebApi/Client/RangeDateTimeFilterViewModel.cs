/*
 * Date-range filter with optional lower and upper bounds, each raising a change notification only
 * when its value actually changes. The bounds are turned into a FilterForm under the base Key.
 */
using System;
using System.Linq;

namespace OBVATO.WebApi.Client
{
    public class RangeDateTimeFilterViewModel : FilterViewModel
    {
        private DateTime? m_Min;
        private DateTime? m_Max;

        public RangeDateTimeFilterViewModel()
            : base() { }

        public DateTime? Min
        {
            get { return m_Min; }
            set
            {
                // Nullable comparison: assigning null over null, or the same date again, raises no
                // notification.
                if (m_Min != value)
                {
                    m_Min = value;
                    NotifyPropertyChanged("Min");
                }
            }
        }
        public DateTime? Max
        {
            get { return m_Max; }
            set
            {
                if (m_Max != value)
                {
                    m_Max = value;
                    NotifyPropertyChanged("Max");
                }
            }
        }

        public override FilterForm GetFilterForm()
        {
            // Values always has two slots in Min, Max order, even when a bound is null; Value is a
            // comma-joined text form of the same two bounds.
            return new FilterForm()
            {
                Key = this.Key,
                Values = new object[] { this.Min, this.Max },
                Value = string.Join(",", new object[] { this.Min, this.Max })
            };
        }

        public override bool HasValues()
        {
            // A single bound is enough for the filter to count as active.
            return this.Min.HasValue || this.Max.HasValue;
        }

        public override void Clean()
        {
            // Goes through the setters, so each cleared bound raises its own change notification.
            this.Min = null;
            this.Max = null;
        }
    }
}
