/*
 * Holds the state of an article lookup form: a list of (code, title) pairs loaded once from JCCAIJ
 * at construction, the selected code and the entered text. Setters raise change notifications so
 * that the title and placeholder shown in the view, which are computed from the selection,
 * refresh. ExecuteSearch reads both inputs. A "Recherche" selection with text returns the
 * configured search URL. A code found in the list returns article HTML from BTCAIJ. Anything else
 * returns an empty string, as does every search when no CAIJ data was loaded.
 */
using OBVATO.CAIJ.BusinessTools;
using OBVATO.Core.CAIJ;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Web.CoreContext;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Business.Model
{
    public class CAIJModel : JCBaseModel
	{
        #region Fields

        private const string c_UnikSearch = "recherche";
        string m_CodeArticleSelected;
		string m_Text;

		private List<Tuple<string, string>> m_Articles;
        private JCCAIJ m_CAIJ;
        private Context m_Context;

	    #endregion

		#region Constructor

		public CAIJModel(Context context)
		{
			m_CAIJ = new JCCAIJ(context);

			// With no CAIJ data the list starts empty, so no code can match and no title is found.
			if (m_CAIJ.CAIJData == null)
				m_Articles = new List<Tuple<string, string>>();
			else 
				m_Articles = m_CAIJ.CAIJData.Articles;

            m_Context = context;

        }

		#endregion

		#region Properties

		/// <summary>
		/// Get list of article code and title
		/// </summary>
		public List<Tuple<string,string>> Articles
		{
			get { return m_Articles;}
			set	{
					if (m_Articles != value)
					{
						m_Articles = value;
						NotifyPropertyChanged();
					}
				}
		}


		public string CodeArticleSelected
		{
			get
			{
				return m_CodeArticleSelected;
			}
			set
			{
				if (m_CodeArticleSelected != value)
				{
					m_CodeArticleSelected = value;
					// Notifies the names that depend on the code; the title and placeholder store
					// no value of their own and must be re-read.
					NotifyPropertyChanged("ArticleSelected");
					NotifyPropertyChanged("ArticleTitleSelected");
					NotifyPropertyChanged("TextPlaceHolderUI");
				}				
			}
		}

		public string ArticleTitleSelected
		{
			get
			{
				if(!string.IsNullOrEmpty(CodeArticleSelected))
				{
                    // Matches ignoring case, so a selected "abc" finds the pair ("ABC", title) and
                    // returns that title.
                    var tuple = Articles.FirstOrDefault(x => x.Item1.ToLower() == CodeArticleSelected.ToLower());
					if(tuple != null) return tuple.Item2;					
				}
				return string.Empty;
			}
		}

		public string TextOrNumArticle
		{
			get
			{
				return m_Text;
			}
			set
			{
				if (m_Text != value)
				{
					m_Text = value;
					NotifyPropertyChanged();
				}
			}
		}

		public string IntroHTML
		{
			get
			{
				return BTCAIJ.GetIntroArticleHTML();
			}
		}

		public string TextPlaceHolderUI
		{
			get
			{
				return IsUnikSearch ? ModelStrings.YourText : ModelStrings.ArticleNumber; 
			}
		}

		public bool IsUnikSearch
		{
			get
			{
				// Exact, case-sensitive match: "recherche" returns false here even though the
				// title lookup would accept it.
				if (!String.IsNullOrEmpty(CodeArticleSelected) && CodeArticleSelected == "Recherche")
				{
					return true;
				}
				return false;
			}
		}

		public string UnikSearchKey
		{
			get { return "Recherche"; }
		}

		public string ExecuteSearch()
		{
			if (m_CAIJ.CAIJData == null)
				return string.Empty;

            // With "Recherche" selected but no text, control falls through to the title lookup
            // below.
            if (IsUnikSearch && !string.IsNullOrEmpty(TextOrNumArticle))
		    {
                var searchUrl = m_CAIJ.CAIJData.ArticleSearchURL;
                return searchUrl;
		    }
			// Proceeds only when the selected code appears in Articles; an unknown code returns
			// empty.
			if (!string.IsNullOrEmpty(ArticleTitleSelected))
			{
				return BTCAIJ.DoGetArticleHTML(CodeArticleSelected, TextOrNumArticle,m_Context, m_CAIJ.CAIJModule);
				
			}
        return string.Empty;
		}
		#endregion
	}
}
