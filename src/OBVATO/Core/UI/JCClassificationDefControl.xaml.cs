/*
 * WPF code-behind for a control derived from JCCoreControl, whose content comes entirely from its
 * paired XAML.
 */
using System.Windows;
using System.Windows.Controls;

using OBVATO.Classifications.Classes.Definitions;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Interaction logic for JCClassificationDefControl.xaml
	/// </summary>
	public partial class JCClassificationDefControl : JCCoreControl
	{
		public JCClassificationDefControl()
		{
			// Builds the elements declared in the XAML markup.
			InitializeComponent();
		}
	}
}
