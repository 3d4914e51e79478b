/*
 * Search model for plans with one optional filter, a matter id. The Do command skips the search
 * dialog when the plan collection already holds items, and otherwise shows it modally. When the
 * collection has items or the dialog returns true, the collection's view is shown. ExecuteSearch
 * loads plans matching the filter into a new collection, assigns it to the collection model and
 * then closes the hosting container.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.CRM.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using System.Windows;


namespace OBVATO.CRM.UI
{
	public class JCPlanSearchModel : JCSearchModel
	{
		#region Private fields
		#endregion //Private fields

		#region Constructor
		public JCPlanSearchModel(PlanCollectionModel collection) : base(collection)
		{
			this.DoCommand = new RelayCommand(x => Do(x));
		}
		#endregion //Constructor

		#region Properties

		private int? m_MatterId;
		public int? MatterId
		{
			get { return m_MatterId; }
			set
			{
				if (m_MatterId != value)
				{
					m_MatterId = value;
					this.NotifyPropertyChanged("MatterId");
				}
			}
		}

		#endregion //Properties

		#region Methods


		protected override FrameworkElement GetDefaultControl()
		{
			return new JCSimpleSearchControl() { DataContext = this };
		}

		private void Do(object parameter)
		{
			// Because of the short-circuit, the modal dialog opens only when the collection is
			// empty.
			if (this.CollectionModel.Collection.Count > 0 || this.ContainerManager.ShowModal(new JCDialog(), "Search Plan", this.ControlView, this))
			{
				this.CollectionModel.ContainerManager.SetContent(this.CollectionModel.ControlView);
			}
		}

		protected override void ExecuteSearch(object parameter)
		{
			PlanCollection results = new PlanCollection(this.Context);
			PlanCollection collection = this.CollectionModel.Collection as PlanCollection;
			// The type check runs before anything is loaded, so a wrong collection type loads
			// nothing.
			if (collection == null) throw new Exception("Collection must be an PlanCollection.");
			Criteria criterias = new Criteria();
			// When MatterId is null, no criterion is added and the parameterless Load below is
			// used instead.
			if (this.MatterId.HasValue) { Criterion crit = new Criterion(CRMEntity.Plan, PlanAttributes.MatterId, this.MatterId.ToString(), Criterion.Operators.IsEqualTo); criterias.Add(crit, Criteria.LogicalOperartors.And); }
			if (criterias.Count > 0)
				results.Load(criterias);
			else results.Load();

			// The collection model gets a new collection rather than a refilled one, and custom
			// filters are cleared afterwards.
			this.CollectionModel.Collection = results;
			this.CollectionModel.ClearCustomFilters();
			this.ContainerManager.CloseContainer(true);
		}

		protected override bool CanExecuteSearch(object parameter)
		{
			return true;
		}

		#endregion //Methods
	}
}
