/*
 * Three report entries for a corporation. Each one builds a ShareholderReportGenerator from the
 * corporation's data when it runs, computes one report, and puts a new collection view of the
 * result into the container.
 */
using OBVATO.Core.Types;
using OBVATO.Core.UI;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using System.Windows;

namespace OBVATO.Business.UI
{
    public class JCValidCertificatesMenuItem : JCReportBaseMenuModel
    {
        public JCValidCertificatesMenuItem(JCCorporationInfoModel corporationInfoModel, Context context, JCContainerManager containerManager = null)
            : base(corporationInfoModel, UIStrings.MenuCurrentsCertificate, context, containerManager)
        {
            Icon = new JCIcon("ActionCertificateIcon");
            // This replaces the command set by the base constructor, so the base Do and CanDo are
            // not used for this item; the private Do here hides them and does not override them.
            DoCommand = new RelayCommand(x => Do(x));
        }

        private void Do(object parameter)
        {
            // Selection is set and expansion toggled on each run, the same way the base Do does
            // it.
            IsSelected = true;
            IsExpanded = !IsExpanded;
            // The report is recomputed from CorporationInfoModel.Data on every run, with no
            // caching between clicks.
            var holder = new ShareholderReportGenerator(CorporationInfoModel.Data);
            var certificates = holder.GetValidCertificates();

            // Unlike the base Do, this always sets fresh content and never asks the container to
            // refresh what it already shows.
            this.ContainerManager.SetContent(new ShareCertificateCollectionModel(certificates, this.ContainerManager).ControlView);

        }
    }

    public class JCVotesPerCategoryPerShareholderMenuItem : JCReportBaseMenuModel
    {
        public JCVotesPerCategoryPerShareholderMenuItem(JCCorporationInfoModel corporationInfoModel, Context context, JCContainerManager containerManager = null)
            : base(corporationInfoModel, UIStrings.MenuVotesByCateg, context, containerManager)
        {
            Icon = new JCIcon("VotePercentageIcon");
            // The base DoCommand is replaced here too, so CanDo is never consulted for this item.
            DoCommand = new RelayCommand(x => Do(x));
        }

        private void Do(object parameter)
        {
            IsSelected = true;
            IsExpanded = !IsExpanded;
            var holder = new ShareholderReportGenerator(CorporationInfoModel.Data);
            var report = holder.GetVotesPerCategoryPerShareholder();
            // Only report.Results goes to the collection model; the rest of the report object is
            // dropped.
            this.ContainerManager.SetContent(new VotesPerCategoryPerShareholderCollectionModel(report.Results, this.ContainerManager).ControlView);

        }
    }

    public class JCSharePerCategoryPerShareholderMenuItem : JCReportBaseMenuModel
    {
        public JCSharePerCategoryPerShareholderMenuItem(JCCorporationInfoModel corporationInfoModel, Context context, JCContainerManager containerManager = null)
            : base(corporationInfoModel, UIStrings.MenuShareByCateg, context, containerManager)
        {
            Icon = new JCIcon("ActionCategoryIcon");
            // As with the other items, this command has no can-execute check.
            DoCommand = new RelayCommand(x => Do(x));
        }

        private void Do(object parameter)
        {
            IsSelected = true;
            IsExpanded = !IsExpanded;
            var holder = new ShareholderReportGenerator(CorporationInfoModel.Data);
            var report = holder.GetSharesPerCategoryPerShareholder();
            // A new collection model and view are created on every run, so no earlier state
            // carries over.
            this.ContainerManager.SetContent(new SharesPerCategoryPerShareholderCollectionModel(report.Results, this.ContainerManager).ControlView);
        }
    }
}
