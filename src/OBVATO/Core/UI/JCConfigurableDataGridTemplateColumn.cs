using System.Windows.Controls;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// A grid column the user can show or hide in the column configuration; its header text is
	/// its identifier, saved with the tag of the view's model.
	/// </summary>
	public class JCConfigurableDataGridTemplateColumn : DataGridTemplateColumn
	{
		public JCConfigurableDataGridTemplateColumn()
		{
			IsEnabled = true;
		}

		/// <summary>
		/// The tag of the model whose settings keep the column's layout.
		/// </summary>
		public string ModelUniqueTag { get; set; }

		/// <summary>
		/// A column always visible cannot be hidden by the user.
		/// </summary>
		public bool AlwaysVisible { get; set; }

		/// <summary>
		/// Only enabled columns are offered in the column configuration.
		/// </summary>
		public bool IsEnabled { get; set; }

		public string GetIdentifier()
		{
			return Header == null ? null : Header.ToString();
		}
	}
}
