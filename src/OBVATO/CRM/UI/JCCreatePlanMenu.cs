using System;
using System.Windows.Input;
using OBVATO.Core.CRM.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.CRM.UI
{
	/// <summary>
	/// Creates a plan (a proposal, starting today) for a matter and opens it in the plan editor;
	/// the plan is saved from there.
	/// </summary>
	public class JCCreatePlanMenu : JCBaseModel, IJCExecutableItem
	{
		private readonly Context m_Context;
		private readonly Matter m_Matter;

		public JCCreatePlanMenu(Context context, Matter matter)
		{
			m_Context = context;
			m_Matter = matter;
			DoCommand = new RelayCommand(x => CreatePlan(), x => m_Matter != null);
		}

		public ICommand DoCommand { get; set; }

		private void CreatePlan()
		{
			Plan plan = new Plan(0, m_Context)
			{
				MatterRef = m_Matter,
				PlanStatus = PlanStatusEnum.Proposition,
				Begin = DateTime.Today
			};
			new JCPlanModel(plan, true, null).Edit();
		}
	}
}
