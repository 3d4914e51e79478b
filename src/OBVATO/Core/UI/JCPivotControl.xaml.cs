/*
 * Pivot selector code-behind: after loading, it focuses the filter text box and selects its text
 * when the bound collection view reports the filter window open.
 */
using OBVATO.Utilities.Logging;
using System.Windows.Controls;
using System.Windows;

namespace OBVATO.Core.UI {
	public partial class JCPivotControl : JCSelectorControl {
		private Logger m_logger;
		public JCPivotControl() {
			this.InitializeComponent();
			Loaded += JCPivotControl_Loaded;
		}

		private void JCPivotControl_Loaded(object sender, RoutedEventArgs e) {
			JCCollectionView collectionView = DataContext as JCCollectionView;
			if (collectionView != null && collectionView.FilterWindowIsOpen) {
				Focus();
				PART_FilterTxt.Focus();
				PART_FilterTxt.SelectAll();
			}
		}

		~JCPivotControl() { }

		/// <summary>
		/// Logger is fetched on first access and cached in m_logger.
		/// </summary>
		private Logger Log {
			get {
				if (m_logger == null) {
					m_logger = Logger.GetLogger("JCPivotControl");
				}
				return m_logger;
			}
		}
	}
}
