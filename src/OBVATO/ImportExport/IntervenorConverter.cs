	/*
	 * Converts the intervenors of a matter between DCIntervenor and Intervenor. Import resolves
	 * the contract's actor reference through GetId, using the actor class id. A zero result stops
	 * the conversion with false before any other field is copied. Otherwise it copies the
	 * adverse-party flag and reference number. It then hands the classification and relation lists
	 * to ConvertHelpers, with the intervenor as their parent. Export writes the actor id back as a
	 * string only when it is nonzero, and converts both child lists.
	 */
	using System;
	using OBVATO.Utilities.Logging;
	using OBVATO.Utilities;
	using OBVATO.Core.DataObjects;
	using OBVATO.DataContracts;
	using OBVATO.Classes;
namespace OBVATO.ImportExport
{
	public class IntervenorConverter : ObjectConverter<DCIntervenor, Intervenor>
	{
		public IntervenorConverter(ConverterContext context): base(context)
		{
		}
		protected override Intervenor CreateObject(DCIntervenor dcIntervenor, BusinessObject parent)
		{
			Intervenor intervenor = new Intervenor( Context );
			// A parent that is not a Matter leaves the intervenor's Matter null.
			intervenor.Matter = parent as Matter;
			return intervenor;
		}
		protected override DCIntervenor CreateObject(Intervenor intervenor)
		{
			return new DCIntervenor();
		}
		protected override Intervenor LoadObject(int id)
		{
			return Singleton<IntervenorCreator>.Instance.Create(id, Context);
		}
		protected override bool DoConvert(DCIntervenor dcIntervenor, Intervenor intervenor, 
			BusinessObject parent)
		{
			bool convertSucceeded = base.DoConvert(dcIntervenor, intervenor, parent);
			using(MethodLogger methodLogger = LoggerHelper.CreateMethodLogger(Log, "DoConvert(DCIntervenor dcIntervenor, Intervenor intervenor, ...)"))
			{
				intervenor.ActorId = GetId(dcIntervenor.ActorId, ObjectConverter<DCActor, Actor>.GetClassId());
				// Zero means the actor reference could not be resolved. Returning here leaves the
				// flag, the reference number and both child lists unconverted. The using block
				// still disposes the method logger.
				if(intervenor.ActorId == 0)
				{
					return false;
				}

				intervenor.IsAdverseParty = dcIntervenor.IsAdverseParty;
				intervenor.ReferenceNumber = dcIntervenor.RefNumber;

				ConvertHelpers.Convert(dcIntervenor.Classifications, intervenor.Classifications, intervenor, Context);
				ConvertHelpers.Convert(dcIntervenor.Relations, intervenor.Relations, intervenor, Context);
			}
			return convertSucceeded;
		}

		protected override void DoConvert(Intervenor intervenor, DCIntervenor dcIntervenor)
		{
			base.DoConvert(intervenor, dcIntervenor);
			// When ActorId is zero, the contract's ActorId keeps its prior value.
			if (intervenor.ActorId != 0) dcIntervenor.ActorId = intervenor.ActorId.ToString(); 
			dcIntervenor.IsAdverseParty = intervenor.IsAdverseParty;
			dcIntervenor.RefNumber = intervenor.ReferenceNumber;

			dcIntervenor.Classifications = ConvertHelpers.Convert<DCClassificationItemLink>(intervenor.Classifications, Context);
			dcIntervenor.Relations =	ConvertHelpers.Convert<DCIntervenorRelation>(intervenor.Relations, Context);
		}

		/// <summary>
		/// Creates the logger on first use and reuses it for the converter's lifetime.
		/// </summary>
		private Logger Log
		{
			get
			{
				if (m_logger == null)
					m_logger = Logger.GetLogger("OBVATO.ImportExport.IntervenorConverter");
				return m_logger;
			}
		}
		private Logger m_logger = null;
	}
}
