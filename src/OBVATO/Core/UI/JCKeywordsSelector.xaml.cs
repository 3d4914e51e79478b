/*
 * Lets the user type keyword names separated by commas or semicolons and links matching keywords
 * from Keywords into KeywordLinks. Closing the drop-down, losing focus and the add command all
 * pass the input through ProcessTags, which links known names and leaves only the unmatched ones
 * in KeywordInput. The add command then offers to create, save and link those unmatched names
 * after a yes/no prompt. Deleting and adding are disabled while IsReadOnly is set, and a separate
 * command opens a modal editor over the same keyword collection.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Interaction logic for JCKeywordsSelector.xaml
	/// </summary>
	public partial class JCKeywordsSelector : JCCoreControl
	{
		private System.Windows.Controls.ComboBox m_combo;
		public JCKeywordsSelector()
		{
			InitializeComponent();
			this.Loaded += JCKeywordsSelector_Loaded;
		}
		
		/// <summary>
		/// The combo box reference is taken on load; AddKeywords uses m_combo, so it relies on this
		/// having run. The drop-down handlers are not attached in the designer.
		/// </summary>
		private void JCKeywordsSelector_Loaded(object sender, RoutedEventArgs e)
		{
			m_combo = this.m_Combobox;
			if (!DesignerProperties.GetIsInDesignMode(this))
			{
				m_combo.DropDownOpened += ComboDropDownOpened;
				m_combo.DropDownClosed += ComboDropDownClosed;
			}
		}
		private void ComboDropDownClosed(object sender, EventArgs e)
		{
			ProcessTags();
		}

		bool m_addButtonAdded = false;

		private void ComboDropDownOpened(object sender, EventArgs e)
		{
			if (!m_addButtonAdded)
				InsertAddButtonToDropdown();
		}

		private void InsertAddButtonToDropdown()
		{
		}

		#region Keywords
		public KeywordCollection Keywords
		{
			get { return (KeywordCollection)GetValue(KeywordsProperty); }
			set { SetValue(KeywordsProperty, value); }
		}

		public static readonly DependencyProperty KeywordsProperty =
			DependencyProperty.Register("Keywords", typeof(KeywordCollection), typeof(JCKeywordsSelector));

		public KeywordLinkCollection KeywordLinks
		{
			get { return (KeywordLinkCollection)GetValue(KeywordLinksProperty); }
			set { SetValue(KeywordLinksProperty, value); }
		}

		public static readonly DependencyProperty KeywordLinksProperty =
			DependencyProperty.Register("KeywordLinks", typeof(KeywordLinkCollection), typeof(JCKeywordsSelector));


		public string KeywordInput
		{
			get { return (string)GetValue(KeywordInputProperty); }
			set { SetValue(KeywordInputProperty, value); }
		}

		public static readonly DependencyProperty KeywordInputProperty =
			DependencyProperty.Register("KeywordInput", typeof(string), typeof(JCKeywordsSelector));

		/// <summary>
		/// Splits on ',' and ';' and trims each part, so "red; Blue ,green" yields red, Blue and
		/// green. Names are matched to Keywords by Key ignoring case; matches not yet linked go to
		/// newkeys, names with no match go to invalids, and matches already linked go to neither
		/// list.
		/// </summary>
		private  void SplitInput(List<Keyword> newkeys, List<string> invalids)
		{
			var input = KeywordInput;
			if (String.IsNullOrEmpty(input))
			{
				return;
			}

			var tags = input.Split(",;".ToArray(), StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim());
			foreach (var tag in tags)
			{
				var kw = Keywords.FirstOrDefault(x => x.Key.Equals(tag, StringComparison.CurrentCultureIgnoreCase));
				if (kw != null && newkeys != null)
				{
					if (!KeywordLinks.Any(x => x.KeywordId == kw.Id))
					{
						newkeys.Add(kw);
					}
				}
				else if (invalids != null)
				{
					invalids.Add(tag);
				}

			}

		}

		/// <summary>
		/// Example: with red and blue in Keywords and blue already linked, the input "red, Blue,
		/// xyz" links red and leaves KeywordInput as "xyz".
		/// </summary>
		private void ProcessTags()
		{
			if (String.IsNullOrEmpty(KeywordInput)) return;

			List<string> invalidKeywords = new List<string>();
			List<Keyword> newKeywords = new List<Keyword>();
			SplitInput(newKeywords, invalidKeywords);
			foreach (var kw in newKeywords)
			{
					this.KeywordLinks.Add(new KeywordLink(kw, null));
			}
			if (invalidKeywords.Count > 0)
			{
				this.KeywordInput = String.Join(", ", invalidKeywords.ToArray());
			}
			else
			{
				this.KeywordInput = "";
			}
		}

        private RelayCommand m_DelKeywordCommand;
        public System.Windows.Input.ICommand DelKeywordCommand
        {
            get
            {
                // Created once on first read; the parameter is expected to be a KeywordLink, any
                // other value is ignored by DelKeyword, and the command cannot run while
                // IsReadOnly is set.
                if (m_DelKeywordCommand == null)
                    m_DelKeywordCommand = new RelayCommand(p => this.DelKeyword(p as KeywordLink), p => !IsReadOnly);
                return m_DelKeywordCommand;
            }
        }

		private void DelKeyword(KeywordLink link)
		{
			if(link != null)
			{
				this.KeywordLinks.Remove(link);
			}
		}

		private RelayCommand m_AddKeywordCommand;
		public System.Windows.Input.ICommand AddKeywordCommand
		{
			get
			{
				// Can run only when there is input and the control is not read-only.
				if (m_AddKeywordCommand == null)
					m_AddKeywordCommand = new RelayCommand(p => this.AddKeywords(), p => !String.IsNullOrEmpty(this.KeywordInput) && !IsReadOnly);
				return m_AddKeywordCommand;
			}
		}

		// Add Button Command 
		private void AddKeywords()
		{	
			// ProcessTags runs first so known names are linked and KeywordInput keeps only unknown
			// ones; the second SplitInput then returns those unknown names as invalids.
			var invalidKeywords = new List<string>();
			var newKeywords = new List<Keyword>();
			ProcessTags();
			SplitInput(newKeywords, invalidKeywords);
			foreach (var tag in invalidKeywords)
			{
				// Each unknown name becomes a new Keyword in the same context, class and group as
				// Keywords; a name differing only in case from one already queued is skipped, so
				// "xyz, XYZ" gives one keyword.
				var kw = new Keyword(this.Keywords.Context) { Key = tag, BOClassId = this.Keywords.BOClassId , GroupId = this.Keywords.GroupId };
				var  newkw  = newKeywords.Find(p => string.Compare(p.Key, kw.Key, true) == 0);
				if (newkw == null)
				{
					newKeywords.Add(kw);
				}
			}
			// Nothing is saved before a Yes answer; a keyword is added and linked only if IsValid
			// passes and Save returns Status.NONE, and the others are left out without a message.
			// On No, KeywordInput keeps the unknown names.
			if (ShouldAddKeywords(newKeywords))
			{
				foreach (var kw in newKeywords)
				{
					if (kw.IsValid() && kw.Save() == Status.NONE)
					{
						this.Keywords.Add(kw);
						this.KeywordLinks.Add(new KeywordLink(kw, null));
					}
				}

				this.KeywordInput = "";
				m_combo.IsDropDownOpen = false;
				m_combo.Focus();
			}
		}


		private bool ShouldAddKeywords(List<Keyword> keywords)
		{
			// An empty list returns false without showing the prompt; the message is singular or
			// plural by count and lists the keywords joined with commas.
			if (keywords.Count == 0) { return false; }
			String final = string.Format("{0}\n\n{1}",
				keywords.Count > 1 ? UIStrings.AddKeywordsMessage : UIStrings.AddKeywordMessage, 
				string.Join(", ", keywords));
			var answer = JCMsgBox.ShowYesNo(final, MessageBoxYesNoAction.Add, "", MessageBoxImage.Question);
			return answer == MessageBoxResult.Yes;
		}



		#endregion Keywords


		#region Event handlers
		private void ComboBox_LostFocus(object sender, RoutedEventArgs e)
		{
			this.ProcessTags();
		}
		#endregion
		
		private RelayCommand m_KeywordConfigCommand;
		public System.Windows.Input.ICommand KeywordConfigCommand
		{
			get
			{
				if (m_KeywordConfigCommand == null)
					m_KeywordConfigCommand = new RelayCommand(p => this.KeywordConfig(), p => true);
				return m_KeywordConfigCommand;
			}
		}

		private void KeywordConfig()
		{	
			// Both models are built on this control's Keywords collection and its BOClassId and
			// GroupId, and the grouped list control is shown inside a modal window.
			KeywordCollectionModel cmodel = new KeywordCollectionModel(Keywords,false);
			KeywordModel kmodel = new KeywordModel(null, null, Keywords.BOClassId,Keywords.GroupId,false);
			JCEditItemsModel edit = new JCEditItemsModel(cmodel, kmodel);
			edit.ContainerManager.CanCloseParentWindow = true;
			edit.ContainerManager.ShowModal(new JCEmptyWindow(), "Gestion des mots-clés",
				new JCEditItemsControl { Content = new JCItemsGroupListControl(),  DataContext = edit }, edit);
		}

		private void JCCoreControl_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Closing the drop-down can change KeywordInput, so the typed text is captured first
			// and written back afterwards.
			if(e.Key == Key.Return)
			{
				var strinput = KeywordInput;
				this.m_combo.IsDropDownOpen = false;
				KeywordInput = strinput;
			}
		}
	}
}
