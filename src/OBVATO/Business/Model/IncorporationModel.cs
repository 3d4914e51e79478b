/*
 * Wraps an IncorporationData record as a business model that drives an incorporation request
 * through a JCCRAC service. Derived classes supply the create, send and status calls, and this
 * base class turns their responses into state changes on the record and saves it.
 * CreateIncorporation records the service reference number and the order time. SendIncorporation
 * records the send time and resets the request status to New. UpdateRequestState maps a polled
 * request status to a final incorporation state. Setters write through to IncorporationData, its
 * CorpoRequestData view or the JCCRACIncorporation metadata, and raise a change notification only
 * when the value differs.
 */
using OBVATO.SYRANOR;
using OBVATO.Core.DataObjects;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Base Incorporation Model
    /// </summary>
    public abstract class IncorporationModel : BusinessObjectModel
    {

        private Logger m_logger = null;
        /// <summary>
        /// Service client cache, built on the first read of Service and reused after that.
        /// </summary>
        private OBVATO.SYRANOR.JCCRAC m_Service;

        /// <summary>
        /// Backing field for ValidationNameSearchTypeName; it lives on the model only and is not
        /// written into IncorporationData.
        /// </summary>
        protected JCNameSearchTypeName m_ValidationNameSearchTypeName;

        #region abstract

        /// <summary>
        /// UpdateRequestState casts the result's Data to JCCRACIncoStatus and reads it when
        /// HasError is false, so implementations must return that type on success.
        /// </summary>
        protected abstract OBVATO.SYRANOR.JCCRACResponseMessage GetStatusOfIncorporation();

        ///<summary>
        /// Create Incorporation
        ///</summary>
        protected abstract OBVATO.SYRANOR.JCCRACResponseMessage CreateIncorporationToService();

        /// <summary>
        /// Send Incorporation
        /// </summary>
        protected abstract OBVATO.SYRANOR.JCCRACResponseMessage SendIncorporationToService();

        #endregion

        #region IncorporationModel 

        /// <summary>
        /// The record is handed to the base model; IncorporationData and MetaData are later read
        /// back as casts of the base Data.
        /// </summary>
        public IncorporationModel(OBVATO.Core.ThirdParty.DataObjects.IncorporationData incorporationData)
            : base(incorporationData)
        {
        }
        #endregion

        #region IncorporationModel

        /// <summary>
        /// update request state
        /// </summary>
        public OBVATO.Core.DataObjects.Status UpdateRequestState()
        {
            // Without a service reference number nothing has been created remotely, so nothing is
            // polled and OK is returned without saving.
            if (!string.IsNullOrEmpty(this.ServiceRefNumber))
            {
                JCCRACResponseMessage response = GetStatusOfIncorporation();
                if (response.HasError)
                {
                    // A failed status call throws a plain Exception whose message is every
                    // response message joined on separate lines; create and send throw
                    // ExternalServiceException instead.
                    throw new Exception(
                        string.Join(
                        Environment.NewLine,
                        response.Messages.Select(x => x.FullErrorMessage)
                      ));
                }
                JCCRACIncoStatus incoStatus = response.Data as JCCRACIncoStatus;
                // The raw request status is stored before the switch, so it changes in memory for
                // every status, but only the three cases below save it.
                this.RequestStatus = incoStatus.IncoStatus;
                // Only the final outcomes map to an incorporation state and save: for example
                // Approved sets IncoStatus to Approved and returns the status from Save. Any other
                // status falls through to OK.
                switch (incoStatus.IncoStatus)
                {
                    case JCRequestStatus.Approved:
                        {
                            this.IncoStatus = JCIncorporationState.Approved;
                            return this.Save();
                        }
                    case JCRequestStatus.Adjourned:
                        {
                            this.IncoStatus = JCIncorporationState.Adjourned;
                            return this.Save();
                        }
                    case JCRequestStatus.Refused:
                        {
                            this.IncoStatus = JCIncorporationState.Refused;
                            return this.Save();
                        }
                }

            }

            return OBVATO.Core.DataObjects.Status.OK;
        }


        public List<JCCRACFinalDocument> GetFinalsDocuments()
        {
            // Queries the service directly with the metadata reference number rather than through
            // GetStatusOfIncorporation; null is returned when Data is not a JCCRACIncoStatus.
            JCCRACResponseMessage response = this.Service.GetIncoStatus(MetaData.SYRANORRefNumber,false);
            JCCRACIncoStatus incoStatus = response.Data as JCCRACIncoStatus;        
            if (incoStatus != null)
            {
                return incoStatus.FinalDocument;
            }
            return null;
        }

        public OBVATO.Core.DataObjects.Status SaveFinalDocument(List<JCCRACFinalDocument> FinalDocuments)
        {
            // Each non-empty file name is appended to the metadata list before one save covers
            // them all; a null list makes the foreach throw.
            foreach(JCCRACFinalDocument finalDocument in FinalDocuments)
            {
                if(!String.IsNullOrEmpty(finalDocument.JCFileName))
                    this.MetaData.FinalDocument.Add(finalDocument.JCFileName);

            }
            return this.Save();
        }




        public virtual OBVATO.Core.DataObjects.Status CreateIncorporation()
        {
            // Once the metadata carries a reference number the service call is skipped, so a
            // repeat call only sets the state to IncoCreated and saves.
            if (!this.IncorpoCreated)
            {
                if (IsValid())
                {
                    OBVATO.SYRANOR.JCCRACResponseMessage response = CreateIncorporationToService();
                    // HandleSYRANORServiceErrorMsg always throws, so the lines after this block
                    // run only on success.
                    if (response.HasError)
                    {
                        HandleSYRANORServiceErrorMsg(response);
                    }

                    // The reference number is read from the metadata after the call, so
                    // CreateIncorporationToService must store it there; UpdateRequestState later
                    // polls only when this copy is non-empty.
                    this.ServiceRefNumber = this.MetaData.SYRANORRefNumber;
                    this.Ordered = DateTime.Now;
                }
                else
                {
                    // Invalid data returns DataNotValidated without changing the state or saving.
                    return OBVATO.Core.DataObjects.Status.DataNotValidated;
                }
            }
            this.IncoStatus = JCIncorporationState.IncoCreated;
            return this.Save();
        }


        public OBVATO.Core.DataObjects.Status PreviewIncorporation()
        {
            return OBVATO.Core.DataObjects.Status.OK;
        }

        
        public OBVATO.Core.DataObjects.Status SendIncorporation()
        {
            // The send time is the once-only guard: the service is called only while Sent has no
            // value. A later call skips the service but still sets IncoStatus back to Sent and
            // saves, even after an outcome was recorded.
            if (!this.Sent.HasValue)
            {
                JCCRACResponseMessage response = SendIncorporationToService();
                if (response.HasError)
                {
                    HandleSYRANORServiceErrorMsg(response);
                }
                this.Sent = DateTime.Now;
                // New records that the request has gone out and no outcome has been polled yet.
                this.RequestStatus = JCRequestStatus.New;
            }
            this.IncoStatus = JCIncorporationState.Sent;
            return this.Save();
        }

        public OBVATO.SYRANOR.JCCRAC Service
        {
            get
            {
                if (m_Service == null)
                {
                    // Built with the model's Context and two true flags.
                    m_Service = new JCCRAC(Context,true,true);
                }
                return m_Service;
            }
        }

        /// <summary>
        /// Workflow state kept on IncorporationData; the wizard's SaveIncorporation uses this
        /// setter to roll back after a failed save.
        /// </summary>
        public JCIncorporationState IncoStatus
        {
            get
            {
                return this.IncorporationData.IncoStatus;
            }
            set
            {
                if (this.IncorporationData.IncoStatus != value)
                {
                    this.IncorporationData.IncoStatus = value;
                    NotifyPropertyChanged("IncoStatus");
                }
            }
        }

        public int ActorId
        {
            get
            {
                return this.IncorporationData.ActorId;
            }
            set
            {
                if (this.IncorporationData.ActorId != value)
                {
                    this.IncorporationData.ActorId = value;
                    NotifyPropertyChanged("ActorId");
                }
            }
        }

        public int MatterId
        {
            get
            {
                return this.IncorporationData.MatterId;
            }
            set
            {
                if (this.IncorporationData.MatterId != value)
                {
                    this.IncorporationData.MatterId = value;
                    NotifyPropertyChanged("MatterId");
                }
            }
        }


        public JCRequestStatus RequestStatus
        {
            get
            {
                // These request properties cast IncorporationData to CorpoRequestData, so a record
                // of another type throws InvalidCastException here.
                return ((CorpoRequestData)this.IncorporationData).RequestStatus;
            }
            set
            {
                if (((CorpoRequestData)this.IncorporationData).RequestStatus != value)
                {
                    ((CorpoRequestData)this.IncorporationData).RequestStatus = value;
                    NotifyPropertyChanged("RequestStatus");
                }
            }
        }

        public string ServiceRefNumber
        {
            get
            {
                return ((CorpoRequestData)this.IncorporationData).ServiceRefNumber;
            }
            set
            {
                if (((CorpoRequestData)this.IncorporationData).ServiceRefNumber != value)
                {
                    ((CorpoRequestData)this.IncorporationData).ServiceRefNumber = value;
                    NotifyPropertyChanged("ServiceRefNumber");
                }
            }
        }

        public string MatterRefNumber
        {
            get
            {
                // The matter reference number is stored in the metadata, not in the request
                // record.
                return this.MetaData.RefNumber;
            }
            set
            {
                if (this.MetaData.RefNumber != value)
                {
                    this.MetaData.RefNumber = value;
                    NotifyPropertyChanged("MatterRefNumber");
                }
            }
        }
        public DateTime? Ordered
        {
            get
            {
                return ((CorpoRequestData)this.IncorporationData).Ordered;
            }
            set
            {
                if (((CorpoRequestData)this.IncorporationData).Ordered != value)
                {
                    ((CorpoRequestData)this.IncorporationData).Ordered = value;
                    NotifyPropertyChanged("Ordered");
                }
            }
        }
        public DateTime? Sent
        {
            get
            {
                // Sent reads and writes the record's Sended field.
                return this.IncorporationData.Sended;
            }
            set
            {
                if (this.IncorporationData.Sended != value)
                {
                    this.IncorporationData.Sended = value;
                    NotifyPropertyChanged("Sent");
                }
            }
        }

        public bool IncorpoCreated
        {
            // Derived only from the metadata reference number; CreateIncorporation and the
            // wizard's save methods use it to skip work already done.
            get { return !String.IsNullOrEmpty(this.MetaData.SYRANORRefNumber); }
        }

        /// <summary>
        /// Validation result file name search method
        /// </summary>
        public OBVATO.Core.ThirdParty.DataObjects.JCNameSearchTypeName ValidationNameSearchTypeName
        {
            get { return m_ValidationNameSearchTypeName; }
            set
            {
                if (m_ValidationNameSearchTypeName != value)
                {
                    m_ValidationNameSearchTypeName = value;
                    NotifyPropertyChanged("ValidationNameSearchTypeName");
                }
            }
        }


        private List<IncorporationAnnexeModel> m_Annexes;
        public List<IncorporationAnnexeModel> Annexes
        {
            get { 
                if (m_Annexes==null )
                {
                    // When the metadata has no annexes, a default set is written back into it
                    // first, so later reads of MetaData.Annexes see the same list.
                    if (MetaData != null && MetaData.Annexes==null )  MetaData.Annexes = OBVATO.SYRANOR.BTCRACIncoProv.FillByDefaultTheAnnexe();
                    // The wrapper list is cached until DetachData clears it.
                    m_Annexes = MetaData.Annexes.Select(x =>new IncorporationAnnexeModel(x)).ToList();
                }
                return m_Annexes; 
            }
        }




        internal IncorporationData IncorporationData
        {
            // Null when Data is not an IncorporationData.
            get { return this.Data as IncorporationData; }
        }
        protected JCCRACIncorporation MetaData
        {
            // Null when the payload is not a JCCRACIncorporation.
            get { return this.IncorporationData.Incorporation as JCCRACIncorporation; }
        }
        #endregion

        /// <summary>
        /// Determines whether this instance is valid.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsValid()
        {
            bool isValid = base.IsValid();

            // A null or empty annexe list leaves the base result unchanged; All stops at the first
            // invalid annexe, so the annexes after it are not validated in that pass.
            if (Annexes != null
                && Annexes.Count >0
                && (!Annexes.All(x => x.IsValid())))
            {
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// Gathers the messages at errorLevel from each item, counts repeats and returns them under
        /// the collection name, one per line with the separator. For example, items reporting [A]
        /// and [A, B] give the name, then "• A (2)" and "• B".
        /// </summary>
        protected string GetCollectionErrorMsg(
            string collectionName,
            IEnumerable<OBVATO.Core.DataObjects.IValidationManager> collection,
            string separator,
            int errorLevel)
        {
            string message = string.Empty;
            
            if (collection != null)
            {
                List<Tuple<string, int>> dictInitiative = new List<Tuple<string, int>>();
                // GetDistinctMessages
                foreach (OBVATO.Core.DataObjects.IValidationManager ivalidate in collection)
                {
                    string[] errorMessages = ivalidate.ValidationManager.GetMessages(errorLevel);
                    foreach (string message1 in errorMessages)
                    {
                        Tuple<string, int> tuple = dictInitiative.FirstOrDefault(x => x.Item1 == message1);
                        if (tuple != null)
                        {
                            // A repeated message is removed and re-added, so entries end up
                            // ordered by their last occurrence: items [A, B] and [A] give B, then
                            // A (2).
                            dictInitiative.Remove(tuple);
                            dictInitiative.Add(new Tuple<string, int>(message1, tuple.Item2 + 1));
                        }
                        else
                        {
                            dictInitiative.Add(new Tuple<string, int>(message1, 1));
                        }
                    }
                }

                if (dictInitiative.Count > 0)
                {
                    message = separator + string.Join(
                      Environment.NewLine + separator,
                      dictInitiative.Select(x =>
                          x.Item2 > 1?
                          string.Format("{0} ({1})",x.Item1, x.Item2):
                          x.Item1
                      )
                    );
                }
                // The heading is added only when there is text; with a null collection or no
                // messages the result is an empty string.
                if (!string.IsNullOrEmpty(message))
                {
                    return collectionName + Environment.NewLine + message;
                }

            }
            return message;
        }




        /// <summary>
        /// FIll err msg
        /// </summary>
        /// <param name="errors"></param>
        /// <param name="errorLevel"></param>
        protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            string separator = "      • ";
            // Fill base
            base.FillErrorMsg(errors, errorLevel);
            // The annexe entry is appended even when it is an empty string.
            errors.Add(GetCollectionErrorMsg("Annexes", Annexes, separator, errorLevel));
        }

 
        public override OBVATO.Core.DataObjects.Status Save()
        {
            if (Data != null)
            {
                // Returns DataAttached when no data is present.
                return Data.Save();
            }
            return OBVATO.Core.DataObjects.Status.DataAttached;
        }

        protected override void DetachData()
        {
            base.DetachData();
            // Clearing the cache makes the next read of Annexes rebuild from the current metadata.
            m_Annexes = null;
        }

        private void HandleSYRANORServiceErrorMsg(JCCRACResponseMessage response)
        {
            // Always throws, using the fixed support-contact text as the message and each response
            // message as detail.
            throw new OBVATO.Core.ExternalServiceException(
                OBVATO.SYRANOR.SYRANORStrings.ErrorContactSupportTechnique,
                response.Messages.Select(x => x.FullErrorMessage).ToArray()
            );
        }

        private Logger Log
        {
            get
            {
                if (this.m_logger == null)
                    this.m_logger = Logger.GetLogger("IncorporationModel");
                return m_logger;
            }
        }
    }
}
