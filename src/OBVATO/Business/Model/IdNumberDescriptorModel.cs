/*
 * Wraps an IdNumberDescriptor for editing its description, confidentiality and active state. The
 * constructor copies the description's per-language values as a baseline. RefreshDescription
 * restores the "fr" and "en" values from that baseline and saves the description only when one of
 * them had changed. Save takes a new baseline before calling the base save, so later refreshes go
 * back to the values that were just saved.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Business.Model
{
    public class IdNumberDescriptorModel : BusinessObjectModel
    {
        #region Variables

        /// <summary>
        /// A copy of Description.Values, not a reference to it, so later edits to the description
        /// do not change this baseline.
        /// </summary>
        Dictionary<string, string> m_InitialLocStringValues;

        #endregion

        #region Constructors

        public IdNumberDescriptorModel(IdNumberDescriptor descriptor) : base(descriptor)
        {
            // Reading Description here creates an empty description first when the descriptor has
            // none, so the copy always has a source.
            m_InitialLocStringValues = new Dictionary<string, string>(Description.Values);
        }

        #endregion

        #region Properties

        public LocalizableString Description
        {
            get
            {
                if (Descriptor.Description == null)
                {
                    // The empty "id_number_type" description is assigned with the descriptor's
                    // tracker paused, so this default is set outside the tracker's recording.
                    Descriptor.Tracker.Pause();
                    Descriptor.Description =
                        LocalizableStringManager.Instance.CreateLocalisableString("id_number_type", string.Empty, null, Context, false);
                    Descriptor.Tracker.Resume();
                }

                return Descriptor.Description;
            }
            set
            {
                if (Descriptor.Description != value)
                {
                    Descriptor.Description = value;
                    NotifyPropertyChanged(nameof(Description));
                }
            }
        }

        public bool IsConfidential
        {
            get
            {
                return Descriptor.IsConfidential();
            }
            set
            {
                // Setting the same value does nothing. This setter raises no property-changed
                // notification.
                if (IsConfidential != value)
                {
                    Descriptor.SetIsConfidential(value);
                }
            }
        }

        public int SystemId
        {
            get
            {
                return Descriptor.SystemId;
            }
        }

        public bool IsActive
        {
            get
            {
                return Descriptor.IsActive;
            }
            set
            {
                if (Descriptor.IsActive != value)
                {
                    Descriptor.IsActive = value;
                    NotifyPropertyChanged(nameof(IsActive));
                }
            }
        }

        #endregion

        #region Methods

        public void RefreshDescription()
        {
            // The baseline must contain both "fr" and "en" keys. First() throws when either key is
            // missing.
            string initialFrValue = m_InitialLocStringValues.Where(x => x.Key == "fr").First().Value;
            string initialEnValue = m_InitialLocStringValues.Where(x => x.Key == "en").First().Value;

            bool refresh = false;

            if (Description.Values["fr"] != initialFrValue)
            {
                Description.Values["fr"] = m_InitialLocStringValues.Where(x => x.Key == "fr").First().Value;
                refresh = true;
            }

            if (Description.Values["en"] != initialEnValue)
            {
                Description.Values["en"] = m_InitialLocStringValues.Where(x => x.Key == "en").First().Value;
                refresh = true;
            }

            // The description is saved only when a language value was actually restored. The
            // notification below is raised in every case.
            if (refresh)
                Description.Save(Context, "id_number_type");

            NotifyPropertyChanged(nameof(Description));
        }

        protected override void AttachData()
        {
            base.AttachData();
        }

        protected override void DetachData()
        {
            base.DetachData();
        }

        public override Status Save()
        {
            // The baseline is replaced before the base save runs, so RefreshDescription restores
            // to these values from now on.
            m_InitialLocStringValues = new Dictionary<string, string>(Description.Values);

            return base.Save();
        }

        #endregion

        #region Internal Properties

        internal IdNumberDescriptor Descriptor
        {
            get
            {
                return Data as IdNumberDescriptor;
            }
        }

        #endregion
    }
}
