/*
 * Links business objects to string keys within one mapping system through stored IdMapping
 * records, using the Context and MappingSystem set in the constructor. GetObjectKey looks up the
 * key for an object and creates a GUID key when none loads. GetObjectIdFromKey maps a key back to
 * an object id, and SetObjectKey stores a key the caller supplies.
 */
using System;

using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Core.Startup;
using OBVATO.Core.Filter;

using OBVATO.ImportExport.DataObjects;

namespace OBVATO.ImportExport
{
	public class BusinessObjectIdMapper
	{
		public BusinessObjectIdMapper(Context context, string mappingSystem)
		{
			Context = context;
			MappingSystem = mappingSystem;
		}

		public Context Context { get; set; }
		public string MappingSystem { get; set; }

		public string GetObjectKey(BusinessObject bo)
		{
			IdMapping map = new IdMapping(Context);
			Criteria crit = new Criteria();
			// ExternalClassId holds the class id as text, the same form that the create branch
			// below and SetObjectKey write.
			crit.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ExternalName, MappingSystem), Criteria.LogicalOperartors.And);
			crit.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ExternalClassId, bo.ClassId.ToString()), Criteria.LogicalOperartors.And);
			crit.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ObjectClassId, bo.ClassId), Criteria.LogicalOperartors.And);
			crit.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ObjectId, bo.Id), Criteria.LogicalOperartors.And);

			// When no record loads, a new GUID becomes the key and is saved, so later calls for
			// the same object load it. A failed save throws.
			if (map.Load(crit) != Status.NoError)
			{
				map = new IdMapping(Context);
				map.ExternalName = MappingSystem;
				map.ExternalClassId = bo.ClassId.ToString();
				map.ObjectClassId = bo.ClassId;
				map.ObjectId = bo.Id;
				map.ExternalId = Guid.NewGuid().ToString();
				if (map.Save() != Status.NoError)
					throw new Exception("Error While Saving PublishedKey");
			}

			return map.ExternalId;
		}

		public int GetObjectIdFromKey(string key)
		{
			IdMapping map = new IdMapping(Context);
			Criteria crit = new Criteria();
			// With a null or empty MappingSystem, the lookup is not limited to one mapping system.
			if (!string.IsNullOrEmpty(MappingSystem))
				crit.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ExternalName, MappingSystem), Criteria.LogicalOperartors.And);
			crit.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ExternalId, key, Criterion.Operators.Like), Criteria.LogicalOperartors.And);

			if (map.Load(crit) == Status.NoError)
				return map.ObjectId;

			// Returns 0 when no mapping record loads.
			return 0;
		}

		public Status SetObjectKey(BusinessObject bo, string key)
		{
			// An object whose Id is 0 gets Nonexistent and no record is saved.
			if (bo.Id == 0)
				return Status.Nonexistent;

			IdMapping map		= new IdMapping(Context);
			map.ExternalName	= MappingSystem;
			map.ExternalClassId	= bo.ClassId.ToString();
			map.ObjectClassId	= bo.ClassId;
			map.ObjectId		= bo.Id;
			map.ExternalId		= key;

			return map.Save();
		}
	}
}
