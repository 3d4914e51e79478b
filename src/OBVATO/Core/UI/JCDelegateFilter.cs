/*
 * Filters items by the string form of a value that a caller-supplied delegate reads from each
 * item. An item passes when that string equals the Value of a checked JCFilterItem; if the value
 * is a collection, any one element's string is enough. Labels come from an optional label
 * delegate, falling back to the base class. DuplicateFilter builds a fresh filter over another
 * collection with the same delegates, gathering its items through the base Add and carrying
 * checked states across by value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Provides filter based on the result of a delegate
    /// </summary>
    public class JCDelegateFilter : JCFilter, IJCFilter
    {
        /// <summary>
        /// Marks items with no value. GetValue turns a null result into string.Empty, so such items
        /// match a filter entry whose Value is "".
        /// </summary>
        const string c_NotDefined = "";

        public JCDelegateFilter(String name, GetValueFunc func, GetLabelFunc labelFunc = null) : base()
        {
            Name = name;
            m_GetValueFunction = func;
            m_LabelFunc = labelFunc;
        }

        public GetLabelFunc LabelFunc
        {
            get
            {
                return m_LabelFunc;
            }

            set
            {
                if (m_LabelFunc != value)
                {
                    m_LabelFunc = value;
                }
            }
        }
        public override string GetLabel(object item, String value)
        {
            if (m_LabelFunc != null)
                return m_LabelFunc(item, value);

            return base.GetLabel(item, value);
        }

        /// <summary>
        /// Checked states are matched by Value against the new dictionary's keys. If "Red" was
        /// checked here and the new collection also yields "Red", it stays checked; entries not
        /// produced by the new collection are not carried over.
        /// </summary>
        public JCDelegateFilter DuplicateFilter(IEnumerable collection)
        {
            JCDelegateFilter filter = new JCDelegateFilter(Name, m_GetValueFunction, m_LabelFunc);
            var dico = new Dictionary<string, JCFilterItem>();
            foreach (var item in collection)
            {
                filter.Add(item, dico);
            }
            foreach (var item in dico.Select(x => x.Value))
            {
                filter.Items.Add(item);
            }

            foreach (var item in Items)
            {
                JCFilterItem res = null;
                if (dico.TryGetValue(item.Value, out res))
                {
                    res.Checked = item.Checked;
                }
            }
            return filter;
        }

        protected override bool DoFilter(Object item)
        {
            var itemValue = GetValue(item);
            string strValue = null;

            // A string is not an ICollection, so strings take the else branch. For a collection,
            // any non-null element matching a checked entry is enough, and an empty collection
            // passes only when the "" entry is checked.
            if (itemValue is ICollection)
            {
                var valueCol = (ICollection)itemValue;
                if (valueCol.Count == 0)
                {
                    if (Items.Where(x => x.Checked).Any(x => x.Value == c_NotDefined))
                        return true;
                }
                foreach (var value in valueCol)
                {
                    if (value == null) continue;

                    strValue = value.ToString();
                    if (Items.Where(x => x.Checked).Any(x => x.Value == strValue))
                        return true;
                }
            }
            else
            {
                // Values are compared by ToString(), so an int 3 matches an entry whose Value is
                // "3".
                var strResult = itemValue == null ? c_NotDefined : itemValue.ToString();
                if (Items.Where(x => x.Checked).Any(x => x.Value == strResult))
                    return true;
            }

            return false;
        }
        
        public delegate string GetLabelFunc(Object item, string value);
        public delegate object GetValueFunc(Object item);

        private GetLabelFunc m_LabelFunc;
        private GetValueFunc m_GetValueFunction;

        /// <summary>
        /// With no value delegate every item yields string.Empty, so only the "" entry can match.
        /// </summary>
        protected override object GetValue(object item)
        {
            object value = null;
            if (m_GetValueFunction != null)
            {
                value = m_GetValueFunction(item);
            }
            if (value == null)
                value = string.Empty;
            return value;
        }

    }
}
