/*
 * Edits the minute book volumes belonging to one matter as a single list.
 * MinuteBookVolumeEditModel loads the matter's volumes sorted by id the first time Volumes is read
 * and wraps them in MinuteBookVolumeCollectionModel, which builds one item model per volume and
 * passes itself to each. Items use that back-reference for rules that compare volumes with each
 * other: unique names, and an end date on every volume except the last. Save runs the combined
 * validation of the edit model and its collection and, only if it passes, saves the underlying
 * volume collection.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Business.Model
{
    public class MinuteBookVolumeEditModel : ValidableObjectModel
    {

        //
        // Private variables
        //

        private Context m_Context;
        private int m_MatterId;
        private MinuteBookVolumeCollectionModel m_Volumes;

        //
        // Constructors
        //

        public MinuteBookVolumeEditModel(Context context, int matterId)
        {
            m_Context = context;
            m_MatterId = matterId;
        }

        //
        // Public methods
        //

        public Status Save()
        {
            Status saveStatus = Status.OK;

            // IsValid is overridden below to include the volumes, so one invalid volume blocks the
            // whole save and Status.Error is returned.
            if (IsValid())
            {
                MinuteBookVolumeCollection volumeCollection = this.Volumes.GetSourceCollection();

                saveStatus = volumeCollection.Save();
            }
            else
            {
                saveStatus = Status.Error;
            }

            return saveStatus;
        }


        //
        // Public properties
        //
        public Context Context
        {
            get { return m_Context; }
        }
        public int MatterId
        {
            get { return m_MatterId; }
        }

        public MinuteBookVolumeCollectionModel Volumes
        {
            get
            {
                if (m_Volumes == null)
                {
                    MinuteBookVolumeCollection volumes = new MinuteBookVolumeCollection(m_Context);
                    // Sorting by id fixes the order ValidateEnd relies on when deciding which
                    // volume is last.
                    volumes.SortDescriptor.Add(CorporateEntities.MinuteBookVolume, StandardAttributes.Id);
                    // Only volumes whose MatterId matches this matter are loaded.
                    volumes.Load(
                        new Criterion(
                                    CorporateEntities.MinuteBookVolume,
                                    MinuteBookVolumeAttributes.MatterId,
                                    m_MatterId),
                        0,
                        0);
                    m_Volumes = new MinuteBookVolumeCollectionModel(volumes);
                }
                return m_Volumes;
            }
        }



        //
        // Protected methods
        //

        protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            // Collection errors are appended after the model's own, under the collection's name,
            // "Volumes".
            string separator = "      • ";
            base.FillErrorMsg(errors, errorLevel);
            errors.Add(Volumes.GetCollectionErrorMsg(Volumes.Name, separator, errorLevel));
        }
        public override bool IsValid()
        {
            // Both checks are evaluated even when the base check fails, instead of returning
            // early.
            bool valid = base.IsValid();
            if (!Volumes.IsValid())
            {
                valid = false;
            }
            return valid;
        }
    }



    public class MinuteBookVolumeCollectionItemModel : LifetimeBusinessObjectModel
    {

        //
        // Private variables
        //

        private MinuteBookVolumeCollectionModel m_Collection;

        //
        // Constructor
        //
        public MinuteBookVolumeCollectionItemModel(MinuteBookVolume volume, MinuteBookVolumeCollectionModel collection)
            : base(volume)
        {
            // Kept so validation can look at sibling volumes in the same collection.
            m_Collection = collection;
        }

        //
        //  Public Properties
        //

        public int MatterId
        {
            get { return Volume.MatterId; }
            set
            {
                if (Volume.MatterId != value)
                {
                    Volume.MatterId = value;
                    NotifyPropertyChanged("MatterId");
                }
            }
        }
        public int JaltetroDocId
        {
            get { return Volume.JaltetroDocId; }
        }
        public string VolumeName
        {
            get { return Volume.VolumeName; }
            set
            {
                if (Volume.VolumeName != value)
                {
                    Volume.VolumeName = value;
                    NotifyPropertyChanged("VolumeName");
                }
            }
        }
        public bool NeedUpdate
        {
            get { return Volume.NeedUpdate; }
            set
            {
                if (Volume.NeedUpdate != value)
                {
                    Volume.NeedUpdate = value;
                    NotifyPropertyChanged("NeedUpdate");
                }
            }
        }

        //
        //  Internal properties
        //

        internal MinuteBookVolume Volume
        {
            get { return Data as MinuteBookVolume; }
        }

        //
        //  Protected mehtods
        //
        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register("VolumeName", ValidateVolumeName);
            // End is validated here although its value comes from the base class.
            ValidationManager.Register("End", ValidateEnd);
        }

        //
        //  Validation methods
        //

        public void ValidateEnd(ValidationResult result)
        {
            // Every volume except the last one in the collection must have an end date: with three
            // volumes loaded in id order, the first two need an End while the third may stay open.
            // Any volume that has both dates must start strictly before it ends.
            if (m_Collection.LastOrDefault() != this && !End.HasValue)
            {
                result.ErrorMessage = OBVATO.Core.CoreStrings.ErrorEndNotDefined;
            }
            else if (Start.HasValue && End.HasValue && Start >= End)
            {
                result.ErrorMessage = OBVATO.Core.CoreStrings.ErrorStartDateGreaterThanEnd;
            }
        }
        private void ValidateVolumeName(ValidationResult result)
        {
            if (string.IsNullOrWhiteSpace(VolumeName))
            {
                result.ErrorMessage = OBVATO.Core.CoreStrings.ErrorMinuteBookVolumeEmptyName;
            }
            else if (m_Collection.Any(x => x != this && x.VolumeName == VolumeName))
            {
                result.ErrorMessage = OBVATO.Core.CoreStrings.ErrorMinuteBookVolumeDuplicateName;
            }
        }
    }

    public class MinuteBookVolumeCollectionModel : BusinessObjectCollectionModel<MinuteBookVolumeCollectionItemModel, MinuteBookVolume>
    {
        //
        //  Constructors
        //
        public MinuteBookVolumeCollectionModel(MinuteBookVolumeCollection volumeCollection)
            : base(volumeCollection)
        {
            InitializeCollection();
        }


        //
        // Protected methods
        //
        protected override MinuteBookVolumeCollectionItemModel CreateItem(MinuteBookVolume sourceItem)
        {
            // Passing this collection lets each item run the cross-volume rules that need its
            // siblings.
            return new MinuteBookVolumeCollectionItemModel(sourceItem, this);
        }
        protected override MinuteBookVolume GetSourceItem(MinuteBookVolumeCollectionItemModel item)
        {
            return item.Volume;
        }

        //
        //  Public properties
        //

        public override string Name
        {
            get { return "Volumes"; }
        }
        public MinuteBookVolumeCollection GetSourceCollection()
        {
            // Returns the wrapped source collection for saving; the as cast yields null if it is
            // of another type.
            return m_SourceCollection as MinuteBookVolumeCollection;
        }
    }
}
