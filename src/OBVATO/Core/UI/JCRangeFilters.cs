/*
 * Range filters that keep an item when a value read from it by a delegate lies between optional
 * inclusive bounds. The generic JCRangeFilter<T> holds the bounds and raises FilterChanged
 * whenever they or the checked flag change. It checks itself when a bound is set and unchecks
 * itself when both are cleared. The int and DateTime subclasses save and restore the bounds as a
 * "min;max" string through SelectedValues, where an empty part means no bound. A flag set by each
 * subclass decides how items with no value are treated.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections;
using System.Globalization;

namespace OBVATO.Core.UI
{
    #region Range int
    public class JCRangeFilterInt : JCRangeFilter<int>
    {
        /// <summary>
        /// nullIsLow is true, so an item with no number counts as below any minimum and passes only
        /// while MinValue is unset.
        /// </summary>
        public JCRangeFilterInt(string name, JCRangeFilterFunc<int> func) : base(name, func, true)
        {

        }

        public override string SelectedValues
        {
            get
            {
                // Nullable ToString gives "" for a missing bound, so MinValue 5 with no MaxValue
                // becomes "5;".
                return string.Join(";",MinValue.ToString(), MaxValue.ToString());
            }
            set
            {
                // An empty part clears that bound. A non-numeric part makes Convert.ToInt32 throw
                // FormatException.
                var entities = value.Split(';');
                if (entities.Length >= 1 && !string.IsNullOrEmpty(entities[0]))
                {
                    // Min is assigned before Max, and each assignment can raise its own
                    // FilterChanged.
                    MinValue = Convert.ToInt32(entities[0]);
                }
                else
                    MinValue = null;

                if (entities.Length >= 2 && !string.IsNullOrEmpty(entities[1]))
                {
                    MaxValue = Convert.ToInt32(entities[1]);
                }
                else
                    MaxValue = null;
            }
        }
    }
    #endregion

    #region Range DateTime
    public class JCRangeFilterDate: JCRangeFilter<DateTime>
    {
        /// <summary>
        /// nullIsLow is false, so an item with no date passes only while MaxValue is unset.
        /// </summary>
        public JCRangeFilterDate(string name, JCRangeFilterFunc<DateTime> func) : base(name, func, false)
        {
        }

        public override string SelectedValues
        {
            get
            {
                // The "d" format with the invariant culture writes month/day/year with no time,
                // which DateTime.Parse with the same culture reads back. Any time of day in a
                // bound is lost.
                var min = MinValue.HasValue ? MinValue.Value.ToString("d", CultureInfo.InvariantCulture) : "";
                var max = MaxValue.HasValue ? MaxValue.Value.ToString("d", CultureInfo.InvariantCulture) : "";

                return string.Join(";", min, max);
            }
            set
            {
                var entities = value.Split(';');
                if (entities.Length >= 1 && !string.IsNullOrEmpty(entities[0]))
                {
                    // A part that cannot be parsed clears that bound instead of throwing.
                    try
                    {
                        MinValue = DateTime.Parse(entities[0], CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        MinValue = null;
                    }
                    
                }
                else
                    MinValue = null;

                if (entities.Length >= 2 && !string.IsNullOrEmpty(entities[1]))
                {
                    try
                    {
                        MaxValue = DateTime.Parse(entities[1], CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        MaxValue = null;
                    }
                    
                }
                else
                    MaxValue = null;
            }
        }
    }
    #endregion

    #region Range filter 
    public class JCRangeFilter<T>: JCCoreView, IJCFilter
        where T : struct, IComparable
    {
        public JCRangeFilter(string name, JCRangeFilterFunc<T> func, bool nullIsLow) : base()
        {
            Name = name;
            m_Func = func;
            NullIsLow = nullIsLow;
        }

        /// <summary>
        /// The return type uses the enclosing class's T, while T2 is the parameter callers write,
        /// as in JCRangeFilterFunc&lt;int&gt;.
        /// </summary>
        public delegate T? JCRangeFilterFunc<T2>(object item) where T2 : struct;

        #region Properties
        public string Name {
            get {
                return m_Name;
            }
            set {
                if (m_Name != value) {
                    m_Name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Like GetCurrentCultureName, this prefers the NameFunc result over Name when a NameFunc
        /// is set.
        /// </summary>
        public virtual string Key
        {
            get
            {
                var res = m_Name;
                if (m_NameFunc != null)
                {
                    res = m_NameFunc();
                }                
                return res;
            }
        }
        public JCFilter.GetNameFunc NameFunc
        {
            get
            {
                return m_NameFunc;
            }
            set
            {
                m_NameFunc = value;
            }
        }


        public virtual string GetCurrentCultureName()
        {
            if (NameFunc != null)
            {
                return NameFunc();
            }
            return Name;
        }


        public T? MinValue {
            get {
                return m_MinValue;
            }
            set {
                // Nullable Equals compares both presence and value, so setting the same bound
                // again does nothing. The IsChecked setter raises FilterChanged itself, so the
                // branches below yield one FilterChanged per real change. For example, setting
                // MinValue to 10 while unchecked turns IsChecked on and fires once.
                if (!m_MinValue.Equals(value)) {
                    m_MinValue = value;
                    NotifyPropertyChanged("MinValue");

                    if (m_MinValue == null&&m_MaxValue==null && IsChecked)
                    {
                        IsChecked = false;
                    }
                    else if (!IsChecked && (m_MinValue != null || m_MaxValue != null))
                    {
                        IsChecked = true;
                    }
                    else
                    {
                        NotifyFilterChanged();
                    }
                    
                }
            }
        }
        public T? MaxValue {
            get {
                return m_MaxValue;
            }
            set {
                if (!m_MaxValue.Equals(value)) {
                    m_MaxValue = value;
                    NotifyPropertyChanged("MaxValue");
                    if (m_MinValue == null && m_MaxValue == null && IsChecked)
                    {
                        IsChecked = false;
                    }
                    else if (!IsChecked && (m_MinValue != null || m_MaxValue != null))
                    {
                        IsChecked = true;
                    }
                    else
                    {
                        NotifyFilterChanged();
                    }
                }
            }
        }

        public bool IsChecked
        {
            get
            {
                return m_IsChecked;
            }
            set
            {
                if (m_IsChecked != value)
                {
                    m_IsChecked = value;
                    NotifyPropertyChanged("IsChecked");
                    NotifyFilterChanged();
                }
            }
        }

        public virtual string SelectedValues
        {
            get
            {
                // Writes "min;max" with an empty part for each missing bound; the int and date
                // subclasses override this property.
                return string.Join(";",MinValue.ToString(), MaxValue.ToString());
            }
            set
            {
                var entities = value.Split(';');
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Requires both the checked flag and at least one bound.
        /// </summary>
        public bool IsSet()
        {
            if (IsChecked)
            {
                return MinValue != null || MaxValue != null;
            }
            return false;
        }
        
        /// <summary>
        /// Bounds are inclusive: with MinValue 10 and MaxValue 20, the values 10 and 20 pass and 21
        /// fails. This method does not look at IsChecked.
        /// </summary>
        public bool Filter(Object item)
        {
            var value = m_Func(item);

            var res = true;
            if (value == null)
            {
                // With NullIsLow, an item without a value passes only when there is no minimum;
                // otherwise it passes only when there is no maximum. For example, an int filter
                // with MinValue 1 rejects such items, while one with only MaxValue 5 keeps them.
                res = NullIsLow ? MinValue == null : MaxValue == null;
            }
            else
            {
                if (MinValue != null)
                {
                    res &= value.Value.CompareTo(MinValue.Value) >= 0;
                }
                if (MaxValue != null)
                {
                    res &= value.Value.CompareTo(MaxValue.Value) <= 0;
                }
            }

            return res;
        }

        public void Clean()
        {
          
        }

        public Task BuildCustomFilters(IEnumerable l)
        {
            return null;
        }

        #endregion

        #region Events
        public event EventHandler FilterChanged;
        void NotifyFilterChanged()
        {
            if (FilterChanged != null)
            {
                // The event is raised with null EventArgs, so handlers get nothing from e.
                FilterChanged(this, null);
            }
        }
        #endregion

        private string m_Name;
        private JCFilter.GetNameFunc m_NameFunc;

        private bool NullIsLow;
        private T? m_MinValue;
        private T? m_MaxValue;
        private bool m_IsChecked;
        private JCRangeFilterFunc<T> m_Func;
    }
    #endregion
}
