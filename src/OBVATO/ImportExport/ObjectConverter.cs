using System;
using OBVATO.Core.DataObjects;
using OBVATO.DataContracts;
using OBVATO.Utilities.Logging;
using OBVATO.Classes;
using OBVATO.ImportExport.DataObjects;

namespace OBVATO.ImportExport
{
    /// <summary>
    /// Converts an object from type DC (data contract) to type BO (business object) and vice versa.
    /// </summary>
    /// <typeparam name="DC"></typeparam>
    /// <typeparam name="BO"></typeparam>
    public abstract class ObjectConverter<DC, BO> : IObjectConverter where DC : IDCObject where BO : BusinessObject
    {
        /// <summary>
        /// Holds the record being converted so that the saved event handler can still reach its
        /// external id; one converter instance therefore handles one import record at a time.
        /// </summary>
        private IDCObject m_CurrentDataContract;
        private Logger m_logger;

        /// <summary>
        /// Creates a new business object based on a data contract object.
        /// </summary>
        /// <param name="dataContract"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        protected abstract BO CreateObject(DC dataContract, BusinessObject parent);

        /// <summary>
        /// Loads a business object base on the given id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        protected abstract BO LoadObject(int id);

        /// <summary>
        /// Creates a new data contract object base on a business object.
        /// </summary>
        /// <param name="businessObject"></param>
        /// <returns></returns>
        protected abstract DC CreateObject(BO businessObject);

        /// <summary>
        /// Initializes a new instance of <see cref="OBVATO.ImportExport.ObjectConverter&lt;DC, BO&gt;"/>
        /// </summary>
        /// <param name="context"></param>
        public ObjectConverter(ConverterContext context)
        {
            Context = context;
        }

        /// <summary>
        /// Retrieves the class Id for class <see cref="BO"/>.
        /// </summary>
        /// <returns></returns>
        public static string GetClassId()
        {
            return ClassIds.Get(typeof(BO)).ToString();
        }

        /// <summary>
        /// Converts a data contract object into a business object.
        /// </summary>
        /// <param name="dataContract"></param>
        /// <returns></returns>
        public BO Convert(DC dataContract, BusinessObject parent)
        {
            BO businessObject = null;

            using (Log.CreateMethodLogger("Convert(DC dataContract, BusinessObject parent)"))
            {
                try
                {
                    // Must be set before the object is created or loaded, because the saved event
                    // that CreateObjectMapping relies on may fire later and reads this field.
                    m_CurrentDataContract = dataContract;

                    var objId = 0;
                    // When everything is to be imported as new, no lookup is done and the id stays
                    // 0, so the else branch always creates a fresh object.
                    if (!Context.MarkAllAsNew)
                        objId = GetId(dataContract);

                    if (objId != 0)
                    {
                        businessObject = LoadObject(objId);
                    }
                    else
                    {
                        businessObject = CreateObject(dataContract, parent);
                    }

                    if (businessObject != null)
                    {
                        // A new or changed object gets its mapping only once it is saved and has a
                        // real id; this handler records it at that point.
                        businessObject.SavedEvent += businessObject_SavedEvent;

                        if (!DoConvert(dataContract, businessObject, parent))
                        {
                            // If something goes wrong in conversion do not save the
                            // object. We assume that DoConvert() adds all the relevant notifications
                            // to a business object.
                            businessObject = null;
                        }
                        else if (!businessObject.IsDirty)
                        {
                            CreateObjectMapping(businessObject);
                        }
                    }
                }
                catch (XMLImportFailedException xmlEx)
                {
                    // Rethrow an XMLImportException to relay an interrupted import (via user interface).
                    throw xmlEx;
                }
                catch (Exception genericEx)
                {
                    businessObject = null;
                    Log.Error(genericEx, "An exception occured while converting a data contract object to a business object  (entity key: " + Context.GetEntityKey() + "). " + genericEx.Message);
                }
            }
            return businessObject;
        }

        /// <summary>
        /// Creates a new data contract base on the given business object.
        /// </summary>
        /// <param name="businessObject"></param>
        /// <returns></returns>
        public virtual DC Convert(BO businessObject)
        {
            DC dataContract = default(DC);

            using (Log.CreateMethodLogger("Convert(BO businessObject)"))
            {
                try
                {
                    dataContract = CreateObject(businessObject);
                    if (dataContract != null)
                    {
                        DoConvert(businessObject, dataContract);
                    }
                }
                catch (Exception ex)
                {
                    dataContract = default(DC);
                    Log.Error(ex, "An exception occured while converting a business object to a data contract object (entity key: " + Context.GetEntityKey() + "). " + ex.Message);
                }
            }
            return dataContract;
        }

        /// <summary>
        /// Untyped entry point used through IObjectConverter; a record of the wrong type throws
        /// InvalidCastException here, before any logging or catch.
        /// </summary>
        public BusinessObject Convert(IDCObject dataContract, BusinessObject parent)
        {
            return Convert((DC)dataContract, parent);
        }

        public IDCObject Convert(BusinessObject businessObject)
        {
            return Convert((BO)businessObject);
        }

        /// <summary>
        /// Is called before a new object is saved. Can be used to do some more inititialization etc.
        /// </summary>
        /// <returns></returns>
        protected virtual bool DoConvert(DC dataContract, BO businessObject, BusinessObject parent)
        {
            var retVal = true;

            // With business object ids in use, a non-empty external id replaces the id of the
            // loaded or created object.
            if (!string.IsNullOrEmpty(dataContract.Id))
            {
                if (Context.UseBusinessObjectlId)
                {
                    businessObject.Id = ConvertHelpers.ToBOId(dataContract.Id);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Is called before a new data contract object is created.
        /// </summary>
        /// <param name="businessObject"></param>
        /// <param name="dataContract"></param>
        protected virtual void DoConvert(BO businessObject, DC dataContract)
        {
            dataContract.Id = businessObject.Id.ToString();
        }

        /// <summary>
        /// Tries to determine the business object id for a given data contract.
        /// </summary>
        /// <param name="dataContract"></param>
        /// <returns></returns>
        protected int GetId(DC dataContract)
        {
            var id = 0;

            // In this mode the external id is read as a database id directly and the mapping table
            // is skipped; otherwise an empty id or an unknown mapping gives 0, which means create
            // a new object.
            if (Context.UseBusinessObjectlId)
            {
                id = ConvertHelpers.ToBOId(dataContract.Id);
            }
            else if (!string.IsNullOrEmpty(dataContract.Id))
            {
                IdMapping mapping = Context.IdMappings.Get(GetClassId(), dataContract.Id);
                if (mapping != null)
                {
                    id = mapping.ObjectId;
                }
            }

            return id;
        }

        /// <summary>
        /// Tries to determine the business object id for a given data contract.
        /// </summary>
        /// <param name="stringId"></param>
        /// <param name="stringClassId"></param>
        /// <returns></returns>
        protected int GetId(string stringId, string stringClassId)
        {
            var id = 0;

            if (Context.UseBusinessObjectlId)
            {
                id = ConvertHelpers.ToBOId(stringId);
            }
            else if (!string.IsNullOrEmpty(stringClassId) && !string.IsNullOrEmpty(stringId))
            {
                IdMapping mapping = Context.IdMappings.Get(stringClassId, stringId);
                if (mapping != null)
                {
                    id = mapping.ObjectId;
                }
            }

            return id;
        }

        /// <summary>
        /// Eventhandler for the saved event. Is called when the business object associated
        /// with this converter is saved for the first time.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void businessObject_SavedEvent(object sender, SavedEventArgs e)
        {
            var businessObject = sender as BusinessObject;
            CreateObjectMapping(businessObject);
        }

        /// <summary>
        /// Creates an id mapping for the given business object based on the id of the data contract.
        /// </summary>
        /// <param name="businessObject"></param>
        protected void CreateObjectMapping(BusinessObject businessObject)
        {
            var externalName = Context.ExternalName;
            var classId = GetClassId();
            // Reads the record stored by Convert, so it reflects the latest record passed to this
            // converter, not necessarily the one that belonged to this object.
            var id = m_CurrentDataContract.Id;

            // Only if we do not save database ids we create / update a mapping 
            if (!Context.UseBusinessObjectlId && !string.IsNullOrEmpty(externalName) && !string.IsNullOrEmpty(id))
            {
                var mapping = Context.IdMappings.Get(classId, id);
                // A known external id is pointed at the current object, so importing the same
                // record again updates its existing mapping instead of adding a second one.
                if (mapping == null)
                {
                    Context.IdMappings.Add(new IdMapping(Context)
                    {
                        ObjectClassId = businessObject.ClassId,
                        ObjectId = businessObject.Id,
                        ExternalName = externalName,
                        ExternalClassId = classId,
                        ExternalId = id
                    });
                }
                else
                {
                    mapping.ObjectClassId = businessObject.ClassId;
                    mapping.ObjectId = businessObject.Id;
                }
            }
        }

        /// <summary>
        /// Gets or sets the converter context.
        /// </summary>
        protected ConverterContext Context { get; set; }
        
        /// <summary>
        /// The logger is created on first use and then reused for the life of this converter.
        /// </summary>
        Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.ImportExport.ObjectConverter"));
    }
}
