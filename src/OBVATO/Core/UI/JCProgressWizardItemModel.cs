/*
 * Extends the standard wizard step with a progress object and an IsLast flag, which notifies on
 * change like the base step's flags.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using OBVATO.Core;
using OBVATO.Core.Interfaces;
using OBVATO.Utilities;
using JCProgress = OBVATO.Core.Types.JCProgress;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// 
	/// </summary>
	public class JCProgressWizardItemModel : JCStandardWizardItemModel
	{
		private JCProgress m_Progress;
		private bool m_IsLast;

		public JCProgressWizardItemModel(string name, int number, ICommand command, bool isLast = false) : base(name, number, command)
		{
			IsLast = isLast;
		}

		public JCProgress Progress
		{
			get
			{
				// The progress object is created on first read and the same instance is returned
				// afterwards; with no setter it is never replaced.
				if (m_Progress == null)
					m_Progress = new JCProgress();

				return m_Progress;
			}
		}

		public bool IsLast
		{
			get
			{
				return m_IsLast;
			}
			set
			{
				if (m_IsLast != value)
				{
					m_IsLast = value;
					NotifyPropertyChanged("IsLast");
				}
			}
		}
	}
}
