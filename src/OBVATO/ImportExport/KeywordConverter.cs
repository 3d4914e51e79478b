	/*
	 * Converts keyword links between DCKeyword and KeywordLink. Import searches the keywords of
	 * the parent's class and the contract's group for the given value. It builds a link bound to
	 * the parent's class id and object id, or logs an error and returns null when no keyword
	 * matches. Export copies the group id and key from the linked keyword.
	 */
	using System;
	using System.Linq;
	using OBVATO.Utilities;
	using OBVATO.Utilities.Logging;
	using OBVATO.Core.DataObjects;
	using OBVATO.DataContracts;
	using OBVATO.Classes;
namespace OBVATO.ImportExport
{
	public class KeywordConverter : ObjectConverter<DCKeyword, KeywordLink>
	{
		public KeywordConverter(ConverterContext context) : base(context)
		{
		}

		protected override KeywordLink CreateObject(DCKeyword dcKeyword, BusinessObject parent)
		{
			KeywordLink link = null;
			using (MethodLogger methodLogger = LoggerHelper.CreateMethodLogger(Log, "CreateObject(DCKeyword dcKeyword, BusinessObject parent)"))
			{
				KeywordCollection col = KeywordCollection.GetKeysOfType(parent.ClassId, dcKeyword.GroupId, Context);
				// The comparison ignores case under the invariant culture, so a value "Urgent"
				// matches a key "URGENT". When several keys match, the first one wins.
				Keyword keyword = col.FirstOrDefault(x =>
					x.Key.Equals(dcKeyword.Value, StringComparison.InvariantCultureIgnoreCase));
				if (keyword == null)
				{
					methodLogger.Error("{0} is an unknown keyword for class id {1}!", dcKeyword.Value, parent.ClassId);
					// A null result means no link is created for this entry. Only the logged error
					// records the unknown value.
					return null;
				}
				link = new KeywordLink(keyword, Context)
				{
					BOClassId = parent.ClassId,
					BOId = parent.Id
				};

			}
			return link;
		}

		protected override DCKeyword CreateObject(KeywordLink businessObject)
		{
			return new DCKeyword();
		}

		protected override KeywordLink LoadObject(int id)
		{
			return Singleton<KeywordLinkCreator>.Instance.Create(id, Context);
		}

		/// <summary>
		/// Import adds nothing beyond the base conversion, because the keyword and its owner are
		/// already fixed in CreateObject.
		/// </summary>
		protected override bool DoConvert(DCKeyword dcKeyword, KeywordLink keyword, BusinessObject parent)
		{
			return base.DoConvert(dcKeyword, keyword, parent);
		}

		protected override void DoConvert(KeywordLink keyword, DCKeyword dcKeyword)
		{
			base.DoConvert(keyword, dcKeyword);

			dcKeyword.GroupId = keyword.KeywordRef.GroupId;
			dcKeyword.Value = keyword.KeywordRef.Key;

		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
					m_logger = Logger.GetLogger("OBVATO.ImportExport.KeywordConverter");
				return m_logger;
			}
		}

		private Logger m_logger = null;
	}
}
