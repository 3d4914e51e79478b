/*
 * Adds the matter's payers to the lifetime data, wrapping each payer first in a
 * PayerCollectionItemModel and then in an RpPayerItem.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    public class RpMatterFullInfosWithPayers : RpMatterFullInfos
    {
        public RpMatterFullInfosWithPayers() { }

        public RpMatterFullInfosWithPayers(Matter matter) : base(matter)
        {
            // Payers is created before the null check, so it is never null, and PayersCount is 0
            // for a null matter or one without payers.
            this.Payers = new List<RpPayerItem>();

            if (matter != null)
            {
                List<OBVATO.Business.Model.PayerCollectionItemModel> payers = BTIntervenor.GetPayers(matter).Select(x => new OBVATO.Business.Model.PayerCollectionItemModel(x)).ToList();

                if (payers.Any())
                {
                    this.Payers.AddRange(payers.Select(x => new RpPayerItem(x)));
                }
            }

            this.PayersCount = this.Payers.Count;
        }

        #region Properties

        public List<RpPayerItem> Payers { get; set; }

        public int PayersCount { get; set; }

        #endregion
    }
}
