using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Edits a report template: its name, its categories and its custom parameters. The parameters
    /// are edited as a list of models and written back to the template's CustomParams when saved.
    /// </summary>
    public class ReportTemplateModel : BusinessObjectModel
    {
        private ObservableCollection<CustomParamsItemsModel> m_Params;
        private ClassificationItemLinkCollectionModel m_Classifications;

        public ReportTemplateModel(ReportTemplate template)
            : base(template)
        {
        }

        public ReportTemplate Template
        {
            get { return Data as ReportTemplate; }
        }

        public LocalizableString Name
        {
            get { return Template.Name; }
        }

        /// <summary>
        /// The template's categories, as the classification list edits them (built once).
        /// </summary>
        public ClassificationItemLinkCollectionModel Classifications
        {
            get
            {
                if (m_Classifications == null)
                    m_Classifications = new ClassificationItemLinkCollectionModel(Template.Classifications);
                return m_Classifications;
            }
        }

        /// <summary>
        /// The custom parameters (name, value) of the template; a change marks the template changed.
        /// </summary>
        public ObservableCollection<CustomParamsItemsModel> Params
        {
            get
            {
                if (m_Params == null)
                {
                    m_Params = new ObservableCollection<CustomParamsItemsModel>(
                        Template.CustomParams.Params.Select(x => new CustomParamsItemsModel(x.Item1, x.Item2)));
                    foreach (CustomParamsItemsModel item in m_Params)
                        item.PropertyChanged += Param_PropertyChanged;
                    m_Params.CollectionChanged += Params_CollectionChanged;
                }
                return m_Params;
            }
        }

        public override Status Save()
        {
            if (m_Params != null)
                WriteParams();
            return base.Save();
        }

        protected override void DetachData()
        {
            base.DetachData();
            m_Classifications = null;
            if (m_Params != null)
            {
                m_Params.CollectionChanged -= Params_CollectionChanged;
                foreach (CustomParamsItemsModel item in m_Params)
                    item.PropertyChanged -= Param_PropertyChanged;
                m_Params = null;
            }
        }

        /// <summary>
        /// The parameters become the template's, those without a name left out.
        /// </summary>
        private void WriteParams()
        {
            ReportCustomParams customParams = new ReportCustomParams();
            customParams.Params = m_Params.Where(x => !string.IsNullOrEmpty(x.Name))
                .Select(x => new Tuple<string, string>(x.Name, x.Value ?? string.Empty)).ToList();
            Template.CustomParams = customParams;
        }

        private void Params_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (CustomParamsItemsModel item in e.NewItems)
                    item.PropertyChanged += Param_PropertyChanged;
            if (e.OldItems != null)
                foreach (CustomParamsItemsModel item in e.OldItems)
                    item.PropertyChanged -= Param_PropertyChanged;
            WriteParams();
        }

        private void Param_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            WriteParams();
        }
    }
}
