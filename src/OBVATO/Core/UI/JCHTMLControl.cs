using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Shows the HTML text of its model (JCHTMLModel.HTML) in a web browser; the document is
	/// loaded again when the text changes.
	/// </summary>
	public class JCHTMLControl : JCCoreControl
	{
		private readonly WebBrowser m_WebBrowser;
		private INotifyPropertyChanged m_Model;

		public JCHTMLControl()
		{
			m_WebBrowser = new WebBrowser();
			Content = m_WebBrowser;
			DataContextChanged += JCHTMLControl_DataContextChanged;
		}

		/// <summary>
		/// The browser that shows the document.
		/// </summary>
		public WebBrowser WebBrowser
		{
			get { return m_WebBrowser; }
		}

		private void JCHTMLControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (m_Model != null)
				m_Model.PropertyChanged -= Model_PropertyChanged;
			m_Model = e.NewValue as INotifyPropertyChanged;
			if (m_Model != null)
				m_Model.PropertyChanged += Model_PropertyChanged;
			ShowDocument();
		}

		private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "HTML")
				ShowDocument();
		}

		private void ShowDocument()
		{
			var model = DataContext as JCHTMLModel;
			// NavigateToString refuses null, so an empty model shows an empty page.
			m_WebBrowser.NavigateToString(model != null && !string.IsNullOrEmpty(model.HTML) ? model.HTML : "<html></html>");
		}
	}
}
