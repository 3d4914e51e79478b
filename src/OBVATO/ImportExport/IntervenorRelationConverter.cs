	/*
	 * Converts the relations of an intervenor between DCIntervenorRelation and IntervenorRelation.
	 * Import resolves the contract's ActorId into RelatedToId through GetId, using the actor class
	 * id. It returns false when that yields zero. Otherwise it converts the classification list
	 * with the relation as parent. Export writes RelatedToId back as a string only when it is
	 * nonzero, then converts the classifications.
	 */
	using System;
	using OBVATO.Utilities.Logging;
	using OBVATO.Utilities;
	using OBVATO.Core.DataObjects;
	using OBVATO.DataContracts;
	using OBVATO.Classes;
namespace OBVATO.ImportExport
{
	public class IntervenorRelationConverter : ObjectConverter<DCIntervenorRelation, IntervenorRelation>
	{
		public IntervenorRelationConverter(ConverterContext context): base(context)
		{
		}
		protected override IntervenorRelation CreateObject(DCIntervenorRelation dcIntervenorRelation, BusinessObject parent)
		{
			IntervenorRelation IntervenorRelation = new IntervenorRelation( Context );
			// A parent that is not an Intervenor leaves the relation's Intervenor null.
			IntervenorRelation.Intervenor = parent as Intervenor;
			return IntervenorRelation;
		}
		protected override DCIntervenorRelation CreateObject(IntervenorRelation IntervenorRelation)
		{
			return new DCIntervenorRelation();
		}
		protected override IntervenorRelation LoadObject(int id)
		{
			return Singleton<IntervenorRelationCreator>.Instance.Create(id, Context);
		}
		protected override bool DoConvert(DCIntervenorRelation dcIntervenorRelation, IntervenorRelation IntervenorRelation, 
			BusinessObject parent)
		{
			bool convertSucceeded = base.DoConvert(dcIntervenorRelation, IntervenorRelation, parent);
			using(MethodLogger methodLogger = LoggerHelper.CreateMethodLogger(Log, "DoConvert(DCIntervenorRelation dcIntervenorRelation, IntervenorRelation IntervenorRelation, ...)"))
			{
				IntervenorRelation.RelatedToId = GetId(dcIntervenorRelation.ActorId, ObjectConverter<DCActor, Actor>.GetClassId());
				// Zero means the actor could not be resolved, so the classifications are skipped
				// and the conversion fails. The using block disposes the logger on this early
				// return.
				if(IntervenorRelation.RelatedToId == 0)
				{
					return false;
				}
				ConvertHelpers.Convert(dcIntervenorRelation.Classifications, IntervenorRelation.Classifications, IntervenorRelation, Context);
			}
			return convertSucceeded;
		}

		protected override void DoConvert(IntervenorRelation IntervenorRelation, DCIntervenorRelation dcIntervenorRelation)
		{
			base.DoConvert(IntervenorRelation, dcIntervenorRelation);
			if (IntervenorRelation.RelatedToId != 0) dcIntervenorRelation.ActorId = IntervenorRelation.RelatedToId.ToString();
			dcIntervenorRelation.Classifications = ConvertHelpers.Convert<DCClassificationItemLink>(IntervenorRelation.Classifications, Context);
		}

		/// <summary>
		/// Creates the logger on first use and reuses it afterwards.
		/// </summary>
		private Logger Log
		{
			get
			{
				if (m_logger == null)
					m_logger = Logger.GetLogger("OBVATO.ImportExport.IntervenorRelationConverter");
				return m_logger;
			}
		}
		private Logger m_logger = null;
	}
}
