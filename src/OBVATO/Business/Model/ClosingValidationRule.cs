/*
 * Holds the result of one closing check: the rule text, whether it passed and the reasons it
 * failed, with each change raising a property notification.
 */
using System.Collections.Generic;

using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
	public class ClosingValidationRule : JCBaseModel
	{
		private bool m_Successful;
		private string m_Rule;
		private List<string> m_FailReasons;

		public ClosingValidationRule(string rule, bool success)
		{
			Successful = success;
			Rule = rule;
		}

		public ClosingValidationRule(string rule, bool success, string fail)
		{
			Successful = success;
			Rule = rule;
			// FailReasons creates its list on first access, so a single reason can be added
			// without any setup.
			FailReasons.Add(fail);
		}	

		public ClosingValidationRule(string rule, bool success, List<string> fail)
		{
			Successful = success;
			Rule = rule;
			// The given list is used as is, not copied. A null argument leaves FailReasons to
			// create a fresh empty list on the next read.
			FailReasons = fail;
		}

		public bool Failed
		{
			get  { return !Successful; }
		}

		public bool Successful
		{
			get { return m_Successful; }
			set
			{
				if (m_Successful != value)
				{
					m_Successful = value;
					this.NotifyPropertyChanged("Successful");
				}
			}
		}

		public string Rule
		{
			get { return m_Rule; }
			set
			{
				if (m_Rule != value)
				{
					m_Rule = value;
					this.NotifyPropertyChanged("Rule");
				}
			}
		}

		public List<string> FailReasons
		{
			get { return m_FailReasons ?? (m_FailReasons = new List<string>()); }
			set
			{
				if (m_FailReasons != value)
				{
					m_FailReasons = value;
					this.NotifyPropertyChanged("FailReasons");
				}
			}
		}
	}
}
