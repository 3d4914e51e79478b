/*
 * WPF code-behind for a control derived from JCCoreControl that adds nothing beyond the layout
 * declared in its paired XAML.
 */
using System.Windows;
using System.Windows.Controls;

using OBVATO.Classifications.Classes.Definitions;
using OBVATO.Classifications.Classes.Items;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Interaction logic for JCClassificationItemControl.xaml
	/// </summary>
	public partial class JCClassificationItemControl : JCCoreControl
	{
		public JCClassificationItemControl()
		{
			// Loads that markup; without this call the control shows none of it.
			InitializeComponent();
		}
	}
}
