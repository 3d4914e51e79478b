/*
 * Wraps third-party data whose stored payload is a JCCAIJBaseMetaData and exposes its article
 * list, search URL and last-update time as properties. Each setter writes through to that payload
 * and raises a change notification only when the new value differs. The MetaData getter replaces a
 * payload of any other type with a new empty one before use.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using System;
using System.Collections.Generic;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    public class CAIJData : ThirdPartyData
	{
		public CAIJData(Context context = null) : this(0, context)
		{
		}

		public CAIJData(int internalId, Context context = null) : base(internalId, context)
		{
		}

		public CAIJData(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
		{
		}

		public List<Tuple<string, string>> Articles
		{
			get => MetaData.Articles;
			set
			{
				// This compares list references, not contents, so changing the same list in place
				// raises no notification.
				if (MetaData.Articles != value)
				{
					MetaData.Articles = value;
					NotifyPropertyChanged(nameof(Articles));
				}
			}
		}
		public string ArticleSearchURL
		{
			get => MetaData.ArticleSearchURL;
			set
			{
				if (MetaData.ArticleSearchURL != value)
				{
					MetaData.ArticleSearchURL = value;
					NotifyPropertyChanged(nameof(ArticleSearchURL));
				}
			}
		}
		public DateTime? LastUpdate
		{
			get => MetaData.LastUpdate;
			set
			{
				if (MetaData.LastUpdate != value)
				{
					MetaData.LastUpdate = value;
					NotifyPropertyChanged(nameof(LastUpdate));
				}
			}
		}

		private JCCAIJBaseMetaData MetaData
		{
			get
			{
				if (!(ObjectData is JCCAIJBaseMetaData))
					ObjectData = new JCCAIJBaseMetaData();

				return ObjectData as JCCAIJBaseMetaData; ;
			}
		}

	}
}
