/*
 * Gathers a matter's lifetime data for reports. This covers the opening, activation, reopening,
 * deactivation and closing dates, plus start and end dates chosen through the matter's date
 * driver. It also holds the activation delay and the names of the opening, closing and reopening
 * natures. Derived types add payers, statistics or corporate details on top of these values.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.ValriRio.Fields;
using System;

namespace OBVATO.Reporting
{
    // key::.RpMatterFullInfos
    public class RpMatterFullInfos
    {
        #region Properties

        public decimal ActivationDelay { get; set; }

        public DateTime? Opened { get; set; }

        public DateTime? ActivatedOn { get; set; }

        public DateTime? DeactivatedOn { get; set; }

        /// <summary>
        /// Input
        /// </summary>
        public DateTime? Start { get; set; }

        /// <summary>
        /// Input
        /// </summary>
        public DateTime? End { get; set; }

        /// <summary>
        /// Input
        /// </summary>
        public DateTime? ReOpened { get; set; }

        public DateTime? Closed { get; set; }

        /// <summary>
        /// Output - Input
        /// </summary>
        public Driver LifetimeDateType { get; set; }

        public string NatureOfOpening { get; set; }

        public string NatureOfClosing { get; set; }

        public string NatureOfReOpening { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Leaves every property at its default; derived parameterless constructors rely on it.
        /// </summary>
        public RpMatterFullInfos() { }

        public RpMatterFullInfos(Matter matter)
        {
            // A null matter leaves all dates null, ActivationDelay at zero and the nature strings
            // null.
            if (matter != null)
            {
                LifetimeDateType = matter.LifetimeDateType;
                ActivationDelay = matter.ActivationDelay;

                // _Activity Start
                this.Opened = matter.StartDate;
                // Only active activities that are time, fee or outlay entries count here, so other
                // activity kinds never set ActivatedOn.
                this.ActivatedOn = matter.Activities.FindAll(x => x.IsTimeOrFeeOrOutlay).ActiveOnly().FirstCreationDateOptional;
                this.ReOpened = matter.ReOpenedOn;
                this.Start = matter.ApplyDateDriver();

                // _Activity End
                this.DeactivatedOn = matter.DeactivatedOn;
                this.Closed = matter.ClosedOn;
                // End applies the closing-date driver, while Start uses ApplyDateDriver with no
                // argument.
                this.End = matter.ApplyDateDriver(DateDriver.ClosingDate);

                // Nature
                this.NatureOfOpening = BTMatter.GetMatterNatureValue(matter, matter.StartNatureLink);
                this.NatureOfClosing = BTMatter.GetMatterNatureValue(matter, matter.EndNatureLink);
                this.NatureOfReOpening = BTMatter.GetMatterNatureValue(matter, matter.ReOpenedNatureLink);
            }
        }

        #endregion
    }
}
