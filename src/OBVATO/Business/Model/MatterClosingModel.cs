/*
 * Drives opening and closing a matter: the matter's start and end dates serve as opening and
 * closing dates, and a set closing date means the matter is closed. When data is attached, the
 * current closed state is remembered, and the box, filing, last note and closing reason are loaded
 * from the matter's activities. Save then either closes the matter with these values and the note
 * or reopens it, once validation has confirmed that closing is allowed and the dates are in order.
 * Cached activity data is dropped on detach, and the activity list also after each valid save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Classes;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
	public class MatterClosingModel : BusinessObjectModel
	{
		#region Attributes
		private string m_Box;
		private string m_Filing;
		private string m_LastNote;
		private int? m_ClosingMatterClassificationId;
		private ClassificationItemModel m_ClosingMatterClassification;
		/// <summary>
		/// Closed state captured in AttachData; compared with IsClosed to detect whether this edit
		/// closes the matter.
		/// </summary>
		private bool m_WasClosed;
		private List<BOActivityModel> m_Activities;
		private NoteModel m_NoteModel;
		#endregion

		public MatterClosingModel(Matter matter) : base(matter)
		{ }

		#region Properties

		public bool CanEdit
		{
			get { return BTMatter.CanEditMatter(MatterRef); }
		}

		public bool IsClosed
		{
			// Closed means that a closing date is set, whatever its value.
			get { return ClosingDate.HasValue; }
		}

		public bool WasClosed
		{
			get { return m_WasClosed; }
		}

		public DateTime? OpeningDate
		{
			get { return MatterRef.Start; }
			set
			{
				if (MatterRef.Start != value)
				{
					MatterRef.Start = value;
					NotifyPropertyChanged("OpeningDate");
				}
			}
		}

		public DateTime? ClosingDate
		{
			get { return MatterRef.End; }
			set
			{
				if (MatterRef.End != value)
				{
					MatterRef.End = value;
					NotifyPropertyChanged("ClosingDate");
					// IsClosed is derived from ClosingDate, so it is announced too.
					NotifyPropertyChanged("IsClosed");
				}
			}
		}

		public string Box
		{
			get { return m_Box; }
			set
			{
				if (m_Box != value)
				{
					m_Box = value;
					NotifyPropertyChanged("Box");
				}
			}
		}

		public string Filing
		{
			get { return m_Filing; }
			set
			{
				if (m_Filing != value)
				{
					m_Filing = value;
					NotifyPropertyChanged("Filing");
				}
			}
		}

		public string LastNote
		{
			get { return m_LastNote; }
			set
			{
				if (m_LastNote != value)
				{
					m_LastNote = value;
					NotifyPropertyChanged("LastNote");
				}
			}
		}

		public int? ClosingMatterClassificationId
		{
			get { return m_ClosingMatterClassificationId; }
			set
			{
				if (m_ClosingMatterClassificationId != value)
				{
					m_ClosingMatterClassificationId = value;
					// Drops the cached model so that ClosingMatterClassification loads the new
					// item on its next read.
					m_ClosingMatterClassification = null;
					NotifyPropertyChanged("ClosingMatterClassification");
					NotifyPropertyChanged("ClosingMatterClassificationId");
				}
			}
		}

		public ClassificationItemModel ClosingMatterClassification
		{
			get
			{
				// Loaded by id through the classification creator on first read; null while no id
				// is set.
				if (m_ClosingMatterClassification == null && ClosingMatterClassificationId.HasValue)
					m_ClosingMatterClassification = new ClassificationItemModel(Singleton<ClassificationItemCreator>.Instance.Create(ClosingMatterClassificationId.Value, Context));
				return m_ClosingMatterClassification;
			}
		}

		public NoteModel NoteModel
		{
			get
			{
				// A new note is created once and reused; Save passes it to the close or open call.
				if (m_NoteModel == null)
					m_NoteModel = new NoteModel(new Note(Context));

				return m_NoteModel;
			}
		}

		/// <summary>
		/// Obtient la collection des activités d'ouvertures et de fermeture du dossier.
		/// </summary>
		public List<BOActivityModel> Activities
		{
			get
			{
				if (m_Activities == null)
					m_Activities = BTMatter.GetOpeningClosingActivities(MatterRef.Id, Context).Select(x => new BOActivityModel(x)).ToList();
				return m_Activities;
			}
		}

		/// <summary>
		/// Obtient la liste des reasons de fermeture d'un dossier. Ces reasons proviennent de la classification "Fermeture de dossier".
		/// </summary>
		public List<ClassificationItemModel> MatterClosingClassifications
		{
			get
			{
				// Falls back to an empty list when the closing-reason definition is not found;
				// DetachData does not clear this cache, so it lasts for the model's lifetime.
				if (m_MatterClosingClassifications == null)
				{
					ClassificationDef classificationDef = BTClassification.GetClassificationDef(Context, ClassificationSystemIds.ClosingMatterCode, false);
					m_MatterClosingClassifications = classificationDef != null ? classificationDef.Items.GetRecursiveList().Select(x => new ClassificationItemModel(x)).ToList() : new List<ClassificationItemModel>();
				}
				return m_MatterClosingClassifications;
			}
		}

		#endregion

		#region Methods

		public bool CanSave()
		{
			bool canSave = true;

			return canSave;
		}

		/// <summary>
		/// Sauvegarder l'objet en DB
		/// </summary>
		public override Status Save()
		{
			// Invalid is returned when validation fails; once it passes, Error is the default
			// until replaced by the result of the close or open call.
			Status status = Status.Invalid;
			if (IsValid())
			{
				status = Status.Error;
				// With a closing date, the matter is closed with the note, box, filing and reason;
				// without one, it is reopened with the note.
				if (IsClosed) // Fermeture
				{
					status = BTMatter.CloseMatter(MatterRef, NoteModel.Note, Box, Filing, ClosingMatterClassificationId);
				}
				else if (!IsClosed)  // Ouverture
				{
					status = BTMatter.OpenMatter(MatterRef, NoteModel.Note);
				}
				else
				{
					status = MatterRef.Save();
				}

				// Forcer idéalemment un refresh de la liste des activités au prochain accès
				m_Activities = null;
			}
			return status;
		}

		#endregion

		#region Validation

		/// <summary>
		/// Needed to build the validations rules
		/// </summary>
		protected override void InitializeValidationManager()
		{
			base.InitializeValidationManager();

			// Rules are keyed by property name and added on top of the base rules.
			ValidationManager.Register("IsClosed", ValidateIsClosed);
			ValidationManager.Register("OpeningDate", ValidateOpeningDate);
		}

		private void ValidateIsClosed(ValidationResult result)
		{
			// Only a change from open to closed is checked; a matter that was already closed when
			// attached skips this check.
			if (!WasClosed && IsClosed)
			{
				List<string> warningMessages = new List<string>();

				// A non-null error list wins, and its messages are joined as an error while
				// warnings are ignored; with no error list, any warnings are joined and the result
				// is flagged only as a warning.
				List<string> errorMessages = BTMatter.CannotCloseMatterReasons(MatterRef, out warningMessages);

				if (errorMessages != null)
				{
					// Messages are joined with a newline followed by the level-0 separator, so two
					// reasons become two lines.
					result.ErrorMessage = string.Join(Environment.NewLine + CoreStringsHelper.GetErrorSeparator(0), errorMessages);
				}
				else if (warningMessages.Count > 0)
				{
					result.ErrorMessage = string.Join(Environment.NewLine + CoreStringsHelper.GetErrorSeparator(1), warningMessages.ToArray());
					result.ErrorLevel = (int)ValidationErrorLevel.Warning;
				}
			}
		}

		protected void ValidateOpeningDate(ValidationResult result)
		{
			// Skipped when either date is missing; equal dates are accepted.
			if (OpeningDate != null && ClosingDate != null && OpeningDate > ClosingDate)
			{
				result.ErrorMessage = CoreStrings.ErrorStartDateGreaterThanEnd;
			}
		}

		#endregion

		#region Protected

		protected Matter MatterRef
		{
			// Null if Data is not a Matter.
			get { return Data as Matter; }
		}

		protected Activity LastClosingActivity
		{
			get
			{
				if (m_LastClosingActivity == null)
				{
					// Takes the first activity whose definition system id matches the closing one,
					// so which closing activity is used depends on the order returned by
					// GetOpeningClosingActivities.
					BOActivityModel activityModel = Activities.FirstOrDefault(x => x.Activity.Definition.SystemId == ClosingActivitySystemId);
					m_LastClosingActivity = activityModel != null ? activityModel.Activity : null;
				}
				return m_LastClosingActivity;
			}
		}

		protected override void AttachData()
		{
			base.AttachData();
			// Captured before anything else, so WasClosed reflects the state as loaded and not
			// later edits.
			m_WasClosed = IsClosed;

			if (LastClosingActivity != null)
			{
				Note updatedNote = LastClosingActivity.Notes.FirstOrDefault();

				// The last note is taken from the first activity in the list, which can be an
				// opening or a closing activity, not necessarily LastClosingActivity.
				if (Activities.FirstOrDefault() != null)
				{
					Note note = Activities.FirstOrDefault().Activity.Notes.FirstOrDefault();
					if (note != null)
						LastNote = note.Value;
				}

				// Box and filing are filled only if the closing activity carries filing metadata;
				// otherwise they keep the values cleared on detach.
				FilingBoxMetaData metaData = LastClosingActivity.MetaDataCollection.GetData<FilingBoxMetaData>();
				if (metaData != null)
				{
					Box = metaData.Box;
					Filing = metaData.Filing;
				}

				// Trouver la classification "reason de fermeture"
				ClassificationItemLink reasonLink =
						LastClosingActivity.Classifications.FirstOrDefault(x => x.ClassificationItem.Definition.SystemId == ClassificationSystemIds.ClosingMatterCode);

				// Going through the property also clears the cached classification model and
				// raises notifications.
				if (reasonLink != null)
					ClosingMatterClassificationId = reasonLink.ClassificationItemId;

			}
			// A null name announces every property at once after loading.
			NotifyPropertyChanged(null);
		}

		protected override void DetachData()
		{
			base.DetachData();
			// Clears everything loaded from the previous matter; WasClosed is recomputed on the
			// next attach.
			m_NoteModel = null;
			m_Activities = null;
			m_LastClosingActivity = null;
			m_Box = null;
			m_Filing = null;
			m_LastNote = null;
			m_ClosingMatterClassificationId = null;
			m_ClosingMatterClassification = null;
		}

		#endregion

		#region Privates

		/// <summary>
		/// Definition system id that identifies the closing activity among the matter's opening and
		/// closing activities.
		/// </summary>
		private const int ClosingActivitySystemId = 2;

		private Activity m_LastClosingActivity;
		private List<ClassificationItemModel> m_MatterClosingClassifications;

		#endregion
	}
}
