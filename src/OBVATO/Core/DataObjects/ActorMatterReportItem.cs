/*
 * Wraps one row of the actor–matter report that is read from an attribute collection. Scalar
 * properties read their attribute directly. Actor, Matter, IndexedMatter and ParentIndexedMatter
 * build business objects from stored ids through singleton creators. SetOtherResultFromSearchWords
 * matches search words against the caret-separated SearchString and collects the matching
 * SearchParts entries into OtherResult. Setting Actor or OtherResult raises a property-change
 * notification only when the value actually changes.
 */
using System;
using System.Text;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
	public class ActorMatterReportItem : ActorMatterBaseReportItem
	{
		#region Fields

		private IndexedMatter m_IndexedMatter;

        private IndexedMatter m_ParentIndexedMatter;

		private Actor m_Actor;
		private Matter m_Matter;
		private string m_OtherResult;

		/// <summary>
		/// Splits SearchString into columns; the column index is reused to read SearchParts, so the
		/// two must line up.
		/// </summary>
		private const string c_SearchStringSeparator = "^";
		/// <summary>
		/// Columns before this index are never matched against search words.
		/// </summary>
		private const int c_NumPredetermineColumns = 2;

		#endregion	Fields

		#region Constructors

		public ActorMatterReportItem(JCAttributeCollection attributes, Context context)
			: base (attributes, context)
		{
			// The as-cast leaves RelationsTypeIds null when the attribute is not a string array.
			RelationsTypeIds = Attributes[ActorMatterReportAttributes.RelationsIds] as string[];
		}

		#endregion Constructors

		#region Properties

		public Actor Actor
		{
			get
			{
				// The actor is loaded once and cached; with a non-positive id the getter returns
				// whatever is cached, possibly null.
				if (m_Actor == null && ActorId > 0)
				{
					m_Actor = Singleton<ActorCreator>.Instance.Create(ActorId, Context);
				}				
				return m_Actor;
			}
			set
			{
				if (m_Actor != value)
				{
					m_Actor = value;
					NotifyPropertyChanged(nameof(Actor));
				}
			}
		}

		public int ActorId => Attributes[ActorMatterReportAttributes.ActorId].CastTo<int>();

		public string ActorName => Attributes[ActorMatterReportAttributes.ActorName].CastTo<string>();

        public Matter Matter
		{
			get
			{
				// Unlike Actor, a new Matter is created on every get while MatterId is positive;
				// the field keeps only the last one.
				if (MatterId > 0)
				{
					m_Matter = Singleton<MatterCreator>.Instance.Create(MatterId, Context);
				}
				return m_Matter;
			}
		}


        public IndexedMatter IndexedMatter
        {
            get
            {
                if (MatterId > 0)
                {
					// Same re-creation on every get as Matter; the creator's result is converted
					// with CastTo.
					m_IndexedMatter = Singleton<IndexedMatterCreator>.Instance.Create(MatterId, this.Context).CastTo<IndexedMatter>();
                }
                return m_IndexedMatter;
            }
        }

        public int MatterId => Attributes[ActorMatterReportAttributes.MatterId].CastTo<int>();

		public string MatterDescription => Attributes[ActorMatterReportAttributes.MatterNumber].CastTo<string>();

		public int[] ClassificationDefIds => Attributes[ActorMatterReportAttributes.RelationsClassDefIds].CastTo<int[]>();

		public int[] RelationsIds => Attributes[ActorMatterReportAttributes.RelationsIds] as int[];

		public int[] RelationsTypes => Attributes[ActorMatterReportAttributes.RelationsType] as int[];

        public string[] SearchParts => Attributes[StandardIndexedAttributes.SearchParts] as string[];

        public string SearchString => Attributes[StandardIndexedAttributes.SearchString].CastTo<string>();

		public string OtherResult 
		{
			get { return m_OtherResult; }
			set
			{
				if (m_OtherResult != value)
				{
					m_OtherResult = value;
					NotifyPropertyChanged(nameof(OtherResult));
				}
			}
		}

		public IndexedMatter ParentIndexedMatter
		{
			get
			{
				if (ParentMatterId > 0)
				{
					m_ParentIndexedMatter = Singleton<IndexedMatterCreator>.Instance.Create(ParentMatterId, this.Context).CastTo<IndexedMatter>();
				}
				return m_ParentIndexedMatter;
			}
		}


		public int ParentMatterId => Attributes[ActorMatterReportAttributes.ParentMatterId].CastTo<int>();

		public string ParentMatterNumber => Attributes[ActorMatterReportAttributes.ParentMatterNumber].CastTo<string>();

		#endregion	Properties

		#region Public Methods

		/// <summary>
		/// Null input leaves OtherResult unchanged. For example, with SearchString
		/// "x^y^smith^jones" and the word "Smi", the word becomes "smi", column 2 "smith" contains
		/// it, and SearchParts[2] is appended. A column hit by two words is appended twice.
		/// </summary>
		public void SetOtherResultFromSearchWords(string[] values)
		{
			if (values == null)
			{
				return;
			}

			var otherResults = new StringBuilder();
			foreach (var sw in values)
			{
				// Only the search word is normalized; SearchString is compared as stored, with the
				// case-sensitive Contains.
				string strippedSW = sw.RemoveDiatrics().ToLowerInvariant();
				// StringSplitOptions.None keeps empty columns, so indexes stay aligned with
				// SearchParts.
				string[] searchParts = SearchString.Split(new string[] {c_SearchStringSeparator}, StringSplitOptions.None);
				for (int i = c_NumPredetermineColumns; i < searchParts.Length; ++i)
				{
					if (searchParts[i].Contains(strippedSW))
					{
						if (otherResults.Length > 0)
						{
							otherResults.Append(", ");
						}
						otherResults.Append(SearchParts[i]);
					}
				}
			}
			// When nothing matches, OtherResult becomes an empty string.
			OtherResult = otherResults.ToString();
		}

		#endregion Public Methods
	}
}
