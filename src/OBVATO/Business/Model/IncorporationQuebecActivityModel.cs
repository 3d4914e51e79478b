/*
 * Presents one slot of a REQActivity, which stores two activities in separate fields, as a model
 * with a single Code and Description. Index chooses the slot: 0 maps to CAE1 and
 * DescriptionActivity1, and any other value maps to CAE2 and DescriptionActivity2. Validation
 * passes straight through to the REQActivity, so both slots share one ValidationManager and one
 * IsValid result.
 */
using OBVATO.Core.DataObjects;
using OBVATO.SYRANOR;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// One of the two activities of a Quebec incorporation (index 0 for CAE1, 1 for CAE2): its code
    /// and description, written straight into the REQActivity that validates them.
    /// </summary>
    public class IncorporationQuebecActivityModel : JCBaseModel, IValidationManager
    {
        public IncorporationQuebecActivityModel(REQActivity activity, int index)
        {
            Activity = activity;
            Index = index;
        }

        public REQActivity Activity { get; private set; }

        public int Index { get; private set; }

        public string Code
        {
            get { return Index == 0 ? Activity.CAE1 : Activity.CAE2; }
            set
            {
                // Compares against the current slot value, so setting the same value raises no
                // change notification.
                if (Code != value)
                {
                    // Any index other than 0 writes the second slot; index 1 and index 5 both set
                    // CAE2.
                    if (Index == 0)
                        Activity.CAE1 = value;
                    else
                        Activity.CAE2 = value;
                    NotifyPropertyChanged("Code");
                }
            }
        }

        public string Description
        {
            get { return Index == 0 ? Activity.DescriptionActivity1 : Activity.DescriptionActivity2; }
            set
            {
                if (Description != value)
                {
                    if (Index == 0)
                        Activity.DescriptionActivity1 = value;
                    else
                        Activity.DescriptionActivity2 = value;
                    NotifyPropertyChanged("Description");
                }
            }
        }

        public ValidationManager ValidationManager
        {
            // Two models built on the same REQActivity return the same manager, so they report the
            // same messages.
            get { return Activity.ValidationManager; }
        }

        public bool IsValid()
        {
            return Activity.IsValid();
        }
    }
}
