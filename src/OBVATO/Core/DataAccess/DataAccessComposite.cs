/*
 * Data access made of several parts, which fans loading, saving, deletion and attribute-collection
 * building out to the data-access objects in m_otherDAs alongside its own base behaviour.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
	abstract class DataAccessComposite : DataAccessBase
	{
		/// <summary>
		/// Subclasses fill this; the constructor starts it empty.
		/// </summary>
		protected List<DataAccessBase> m_otherDAs = null;

		public DataAccessComposite(Enum entity, DbStorage storage)
			:base(entity, storage)
		{
			m_otherDAs = new List<DataAccessBase>();
		}
		#region DataAccessBase implementation

		public override JCAttributeCollection BuildAttributeCollection()
		{
			JCAttributeCollection attrs = base.BuildAttributeCollection();
			foreach (DataAccessBase dao in m_otherDAs)
			{
				attrs.Merge(dao.BuildAttributeCollection());
			}
			return attrs;
		}

		/// <summary>
		/// The others load first; the first non-Success status is returned at once, and the base
		/// load runs only if all succeed.
		/// </summary>
		internal override Status DoLoad(int id, JCAttributeCollection attributes)
		{
			foreach (DataAccessBase da in m_otherDAs)
			{
				Status status = da.DoLoad(id, attributes);
				if (status != Status.Success)
				{
					return status;
				}
			}
			return base.DoLoad(id, attributes);
		}

		/// <summary>
		/// The others save before the base, and each receives the same isNew flag.
		/// </summary>
		internal override void DoSave(JCAttributeCollection attributes, bool isNew)
		{
			foreach (DataAccessBase da in m_otherDAs)
			{
				da.DoSave(attributes, isNew);
			}
			base.DoSave(attributes, isNew);
		}

		/// <summary>
		/// Deletion is forwarded to each entry in list order.
		/// </summary>
		internal override void DoDelete(int id, string deletedBy = null, bool hardDelete = false)
		{
			foreach (DataAccessBase da in m_otherDAs)
			{
				da.DoDelete(id, deletedBy, hardDelete);
			}
		}
		#endregion
	}
}
