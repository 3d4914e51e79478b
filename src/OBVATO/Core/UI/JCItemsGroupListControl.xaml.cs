/*
 * Remembers, for each group of a grouped list, whether its expander is open, taking the starting
 * state from the edit model and keeping later user toggles, and scrolls a list box to its newly
 * selected item.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

#pragma warning disable 1591
namespace OBVATO.Core.UI
{
	/// <summary>
	/// Interaction logic for JCItemsGroupListControl.xaml
	/// </summary>
	public partial class JCItemsGroupListControl : JCCoreControl
	{
		/// <summary>
		/// Expanded state keyed by group name as text; written only by the Expanded and Collapsed
		/// handlers and read back when an expander loads.
		/// </summary>
		private Dictionary<String,bool> m_expanded = new Dictionary<String, bool>();
		public JCItemsGroupListControl()
		{
			InitializeComponent();
		}

		private void Expander_Loaded(object sender, RoutedEventArgs e)
		{
			if (this.DataContext is JCEditItemsBaseModel && sender is Expander)
			{
				object name = (((Expander)sender).DataContext as System.Windows.Data.CollectionViewGroup).Name;
				if (name != null)
				{
					bool bExpanded;
					// A state the user already set in this control wins; the model's
					// GetGroupIsExpanded is asked only for names not yet in m_expanded.
					if (!m_expanded.TryGetValue(name.ToString(), out bExpanded))
					{
						bExpanded = ((JCEditItemsBaseModel)this.DataContext).GetGroupIsExpanded(name.ToString());
					}
					((Expander)sender).IsExpanded = bExpanded;
				}
			}
			
		}

		private void Expander_Collapsed(object sender, RoutedEventArgs e)
		{
			if (sender is Expander)
			{
				object name = (((Expander)sender).DataContext as System.Windows.Data.CollectionViewGroup).Name;
				if (name != null)
				{
					m_expanded[name.ToString()] = false;
				}
			}
		}

		private void Expander_Expanded(object sender, RoutedEventArgs e)
		{
			if (sender is Expander)
			{
				object name = (((Expander)sender).DataContext as System.Windows.Data.CollectionViewGroup).Name;
				if (name != null)
				{
					m_expanded[name.ToString()] = true;
				}
			}
		}

		private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (sender is System.Windows.Controls.ListBox)
			{
				ListBox listBox = sender as System.Windows.Controls.ListBox;
				if (listBox.SelectedItem != null)
				{
					// Deferred through the dispatcher so the scroll runs after the selection
					// change has been handled; UpdateLayout brings the containers up to date
					// first, and the selection is checked again because it may have been cleared
					// by then.
					listBox.Dispatcher.BeginInvoke(new Action(() =>
					{
						listBox.UpdateLayout();
						if (listBox.SelectedItem != null)
						{
							listBox.ScrollIntoView(listBox.SelectedItem);
						}
					}));
				}
			}
		}
	}
}
