/*
 * Combo box that lists enum values with display text. Setting EnumType fills ItemsSource with the
 * enum's values, optionally bounded by MinValue and MaxValue and reversed. Any items source whose
 * first item is an enum is then replaced by wrapper objects that carry the value and its converted
 * text, and SelectedValuePath and DisplayMemberPath point at those wrapper properties. The
 * m_ApplyingWarper flag suppresses the nested ItemsSource change that this replacement triggers.
 */
using OBVATO.Utilities.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
    public class JCEnumComboBox : JCFilteredComboBox
    {
        #region Fields
        /// <summary>
        /// This flag is true only while ItemsSource is being swapped for the wrapper list, so the
        /// re-entrant OnItemsSourceChanged call does nothing, not even the base call.
        /// </summary>
        private bool m_ApplyingWarper = false;
        private JCEnumConverter m_EnumConverter = new JCEnumConverter();

        #endregion

        #region Constructors
        public JCEnumComboBox()
        {
            // SelectedValue yields the enum value itself, while the list shows the converted text,
            // both read from the wrapper properties.
            this.SelectedValuePath = "Value";
            this.DisplayMemberPath = "StringValue";
        }
        #endregion

        #region Base Overrides
        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            try
            {
                base.OnIsKeyboardFocusWithinChanged(e); ;
            }
            catch
            { }
        }
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (!m_ApplyingWarper)
            {
                if (newValue != null)
                {
                    var enumerator = newValue.GetEnumerator();
                    // Only the first item is inspected. An empty source or one already made of
                    // wrappers passes through unchanged.
                    if (enumerator.MoveNext() && enumerator.Current is Enum)
                    {
                        //This is an enum collection. Create a wrapper collection, and set it as the items source. 
                        //Apply warper flag to prevent an infinity loop.
                        m_ApplyingWarper = true;
                        this.ItemsSource = GetWrappedList(newValue);
                        m_ApplyingWarper = false;
                    }
                }
                // This runs for the outer call only, and it passes this.ItemsSource instead of
                // newValue, so the base sees the wrapper list when one was just created.
                base.OnItemsSourceChanged(oldValue, this.ItemsSource);
            }
        }
        #endregion

        /// <summary>
        /// This handler is shared by EnumType, MinValue, MaxValue and IsReversed, so changing any
        /// of them rebuilds the list. Nothing is built until EnumType is set.
        /// </summary>
        private static void OnEnumTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var me = d as JCEnumComboBox;
            if (me != null && me.EnumType != null)
            {
                me.ItemsSource = me.GetValues();
            }
        }
        #region Properties
        public Type EnumType
        {
            get { return (Type)GetValue(EnumTypeProperty); }
            set { SetValue(EnumTypeProperty, value); }
        }

        public static readonly DependencyProperty EnumTypeProperty = DependencyProperty.Register("EnumType", typeof(Type), typeof(JCEnumComboBox), new UIPropertyMetadata(null, OnEnumTypeChanged));


        
        public IValueConverter EnumConverter
        {
            get { return (IValueConverter)GetValue(EnumConverterProperty); }
            set { SetValue(EnumConverterProperty, value); }
        }

        /// <summary>
        /// The default converter instance lives in the property metadata, so every combo box that
        /// does not set its own shares that one object.
        /// </summary>
        public static readonly DependencyProperty EnumConverterProperty = DependencyProperty.Register("EnumConverter", typeof(IValueConverter), typeof(JCEnumComboBox), new UIPropertyMetadata(new JCEnumConverter()));


        public string MinValue
        {
            get { return (string)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        /// <summary>
        /// The value is the name of an enum member and is read with Enum.Parse when the list is
        /// rebuilt. An unknown name throws there.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(string), typeof(JCEnumComboBox), new UIPropertyMetadata(null, OnEnumTypeChanged));


        public string MaxValue
        {
            get { return (string)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(string), typeof(JCEnumComboBox), new UIPropertyMetadata(null, OnEnumTypeChanged));


        public bool IsReversed
        {
            get { return (bool)GetValue(IsReversedProperty); }
            set { SetValue(IsReversedProperty, value); }
        }

        /// <summary>
        /// Reversal is applied only on the bounded path of GetValues. With neither MinValue nor
        /// MaxValue set, the values keep the order of Enum.GetValues.
        /// </summary>
        public static readonly DependencyProperty IsReversedProperty = DependencyProperty.Register("IsReversed", typeof(bool), typeof(JCEnumComboBox), new UIPropertyMetadata(false, OnEnumTypeChanged));



        #endregion

        #region ItemWrapper
        public class JCEnumComboBoxItemWrapper
        {
            public JCEnumComboBoxItemWrapper(object value, string stringValue)
            {
                this.Value = value;
                this.StringValue = stringValue;
            }

            public object Value
            {
                get;
                set;
            }

            public string StringValue
            {
                get;
                set;
            }

            /// <summary>
            /// Returning the display text makes the wrapper read correctly wherever it is shown
            /// without DisplayMemberPath.
            /// </summary>
            public override string ToString()
            {
                return StringValue;
            }
        }
        #endregion

        #region Private Methods


        private List<JCEnumComboBoxItemWrapper> GetWrappedList(IEnumerable enums)
        {
            var list = new List<JCEnumComboBoxItemWrapper>();
            foreach (var enumVal in enums)
            {
                // Display text comes from the current EnumConverter, called with no target type,
                // parameter or culture, and the result's ToString is used.
                list.Add(new JCEnumComboBoxItemWrapper(enumVal, this.EnumConverter.Convert(enumVal, null, null, null).ToString()));
            }
            return list;
        }

        private Array GetValues()
        {
            // Enum.GetValues orders members by their underlying value.
            Array items = Enum.GetValues(this.EnumType);

            if (this.MinValue == null && this.MaxValue == null)
            {
                return items;
            }

            var minObj = this.MinValue != null ? Enum.Parse(this.EnumType, this.MinValue) : null;
            var maxObj = this.MaxValue != null ? Enum.Parse(this.EnumType, this.MaxValue) : null;
            var min = minObj.CastTo(int.MinValue);
            var max = maxObj.CastTo(int.MaxValue);

            var list = new ArrayList();
            foreach (var item in items)
            {
                int val = item.CastTo<int>();
                // Each member is compared as an int against inclusive bounds. For example, with
                // A=0, B=1, C=2, MinValue "B" and MaxValue "C", the list is B, C.
                if (val >= min && val <= max)
                {
                    list.Add(item);
                }
            }

            if (this.IsReversed)
            {
                // The filtered list is flipped in place; for example, B, C becomes C, B.
                list.Reverse();
            }
            return list.ToArray();
        }

        #endregion
    }




}
