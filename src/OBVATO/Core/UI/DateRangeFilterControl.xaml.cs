/*
 * Code-behind that only builds its markup-defined content and adds no members beyond those
 * JCCoreControl provides.
 */
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Interaction logic for DateRangeFilterControl.xaml
    /// </summary>
    public partial class DateRangeFilterControl : JCCoreControl
    {

        public DateRangeFilterControl()
        {
            InitializeComponent();
        }

    }  
}
