using OBVATO.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// User control to display selectable date
    /// </summary>
    public partial class JCBasicDateControl : JCCoreControl
    {
        /// <summary>
        /// Dependency property registration for Date
        /// </summary>
        public static readonly DependencyProperty DateProperty = DependencyProperty.Register("SelectedDate", typeof(DateTime?), typeof(JCBasicDateControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault) { });

        /// <summary>
        /// Dependency property registration for selected font size
        /// </summary>
        public static readonly DependencyProperty DateFontSizeProperty = DependencyProperty.Register("DateFontSize", typeof(double), typeof(JCBasicDateControl),
            new FrameworkPropertyMetadata(Singleton<JCCoreResource>.Instance.DefaultFontSize, FrameworkPropertyMetadataOptions.None));


        /// <summary>
        /// Dependency property registration for selected font family
        /// </summary>
        public static readonly DependencyProperty DateFontFamilyProperty = DependencyProperty.Register("DateFontFamily", typeof(FontFamily), typeof(JCBasicDateControl),
            new FrameworkPropertyMetadata(Application.Current.Resources["DefaultFontFamily"] as FontFamily, FrameworkPropertyMetadataOptions.None));


        /// <summary>
        /// ctor - register eventhandler at control load
        /// </summary>
        public JCBasicDateControl()
        {
            InitializeComponent();

            Loaded += JCBasicDateControl_Loaded;
        }

        private void JCBasicDateControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Sets this control as the TextBlock's data context so its SelectedDate binding
            // resolves to this control's own SelectedDate.
            if (PART_SelecteDate != null)
                PART_SelecteDate.DataContext = this; // the xaml binding: {Binding SelectedDate} will referes to this
        }

        #region Accesors
        /// <summary>
        /// Selected date
        /// </summary>
        public DateTime? SelectedDate
        {
            get { return (DateTime?)GetValue(DateProperty); }
            set { SetValue(DateProperty, value); }
        }

        /// <summary>
        /// Font size for the text part (day of the week, date, and ) control
        /// </summary>
        public int DateFontSize
        {
            // The property stores a double; the getter truncates it to int, so a stored value of
            // 12.7 reads back as 12.
            get { return (int)(double)GetValue(DateFontSizeProperty); }
            // Cast to double before storing because the registered property type is double, and an
            // int would be rejected by SetValue.
            set { SetValue(DateFontSizeProperty, (double)value); }
        }


        public FontFamily DateFontFamily
        {
            get { return (FontFamily)GetValue(DateFontFamilyProperty); }
            set { SetValue(DateFontFamilyProperty, value); }
        }
        #endregion


        #region Event handlers
        public void PreviousDay_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedDate.HasValue)
            {
                // With no date selected both buttons do nothing. Stepping back from
                // DateTime.MinValue throws ArgumentOutOfRangeException.
                SelectedDate = SelectedDate.Value.AddDays(-1);
            }
        }

        public void NextDay_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedDate.HasValue)
            {
                // Stepping forward from DateTime.MaxValue throws ArgumentOutOfRangeException. The
                // change reaches bound sources because the property binds two-way by default.
                SelectedDate = SelectedDate.Value.AddDays(1);
            }
        }
        #endregion
    }
}
