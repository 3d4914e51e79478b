/*
 * Code-behind for a JCCoreControl-derived control; construction runs the base constructor first
 * and then loads the markup-defined content.
 */
namespace OBVATO.Core.UI
{
    /// <summary>
    /// Interaction logic for JCReminderCollectionControl.xaml
    /// </summary>
    public partial class JCReminderCollectionControl : JCCoreControl
    {
        public JCReminderCollectionControl()
            : base()
        {
            // Named elements declared in the XAML are assigned here, so they cannot be used before
            // this call.
            this.InitializeComponent();
        }


    }
}
