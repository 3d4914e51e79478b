/*
 * Keeps the editable benchmark account settings for the current context: a collection of actors
 * and an active flag, loaded from the benchmark module's account data when the model is built.
 * Property setters raise change notifications and mark the model dirty, and a handler attached to
 * the actor collection does the same when the collection changes. Save runs in a fixed order: it
 * validates the actors, requires a postal code on the current office info when the account is
 * active, publishes the actor list through the file-sharing Benchmark client, and only then writes
 * the account data back to the module and persists its settings. Any failure message from Save is
 * kept in m_ErrorMsg and returned by GetErrorMsg.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Benchmark;
using OBVATO.Core.Filter;
using OBVATO.Core.BusinessTools;
using System.Web.ModelBinding;
using OBVATO.Utilities.Logging;
using OBVATO.FileSharing.Client;
using OBVATO.Core.Types;

namespace OBVATO.Business.Model
{
    public class BenchmarkAccountModel : ValidableObjectModel
    {
        bool m_IsActive;
        bool m_IsNew;
        bool m_IsDirty;
        /// <summary>
        /// Set only by Save when the postal-code check or publishing fails; GetErrorMsg lists it
        /// ahead of the actor errors.
        /// </summary>
        string m_ErrorMsg;

        /// <summary>
        /// Its CollectionChanged subscription is managed by the Actors setter, so assign through
        /// the property rather than the field.
        /// </summary>
        BenchmarkActorCollectionModel m_Actors;

        BenchmarkModule m_Module;
        Context m_Context;

        OBVATO.Utilities.Logging.Logger m_logger;

        /// <summary>
        /// Resolves the module for the context first, because InitializeData reads its AccountData;
        /// a null record is handled as a brand-new account.
        /// </summary>
        public BenchmarkAccountModel(Context context)
        {
            m_Context = context;

            m_Module = BenchmarkModule.GetModule(context);
            InitializeData(m_Module.AccountData);
        }

        #region Properties

        public bool IsActive
        {
            get
            {
                return this.m_IsActive;
            }
            set
            {
                // Only a real change notifies and marks the model dirty, so assigning the current
                // value leaves IsDirty untouched.
                if (this.m_IsActive != value)
                {
                    this.m_IsActive = value;
                    this.NotifyPropertyChanged("IsActive");
                    IsDirty = true;
                }
            }
        }

        public BenchmarkActorCollectionModel Actors
        {
            get
            {
                return this.m_Actors;
            }
            set
            {
                // Unhooks the old collection before hooking the new one, so a replaced collection
                // can no longer flip IsDirty; the replacement itself does not set IsDirty.
                if (this.m_Actors != value)
                {
                    if (m_Actors != null)
                    {
                        m_Actors.CollectionChanged -= m_Actors_CollectionChanged;
                    }

                    this.m_Actors = value;
                    if (this.m_Actors != null)
                    {
                        m_Actors.CollectionChanged += m_Actors_CollectionChanged;
                    }
                    this.NotifyPropertyChanged("Actors");
                }
            }
        }

        public bool IsNew
        {
            get { return this.m_IsNew; }
            set
            {
                if (this.m_IsNew != value)
                {
                    this.m_IsNew = value;
                    this.NotifyPropertyChanged("IsNew");
                }
            }
        }

        public bool IsDirty
        {
            get { return this.m_IsDirty; }
            set
            {
                if (this.m_IsDirty != value)
                {
                    this.m_IsDirty = value;
                    this.NotifyPropertyChanged("IsDirty");
                }
            }
        }

        /// <summary>
        /// Puts the stored Save error first, if any, then the actors' collection error text, and
        /// joins the parts with new lines; the bullet string goes to the actor collection to format
        /// its own entries.
        /// </summary>
        public override string GetErrorMsg(int errorLevel = 0, string specifiedSeparator = null)
        {
            List<string> listError = new List<string>();
            
            if (!string.IsNullOrEmpty(m_ErrorMsg))
            {
                listError.Add(m_ErrorMsg);
            }

            string joinString = "      • ";

            listError.Add(Actors.GetCollectionErrorMsg(Actors.Name, joinString, errorLevel));
            
            return string.Join(Environment.NewLine, listError);         }

        #endregion Properties

        #region Methods

        void m_Actors_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            IsDirty = true;
        }

        /// <summary>
        /// Validation and the postal-code check run before publishing, and module settings are
        /// written only after publishing succeeds, so a failed publish leaves the module's account
        /// data as it was.
        /// </summary>
        public bool Save()
        {
            if (!IsValid())
                return false;

            // An inactive account skips the postal-code requirement.
            if(IsActive && !InfoBureauContainPostalCode())
            {
                m_ErrorMsg = ModelStrings.OfficeInfoContainPostalCodeError;             
                return false; 
            }

            var publishOk = UpdateBenchmarkPermissions();

            if (publishOk)
                return SaveModuleSettings();
            else
            {
                m_ErrorMsg = ModelStrings.BenchmarkPublishingError;
                return false;
            }
        }

        /// <summary>
        /// Only actor ids are stored; InitializeData rebuilds the actors from these ids on the next
        /// load. AccountData is replaced before Settings.SaveSettings persists it.
        /// </summary>
        bool SaveModuleSettings()
        {
            BenchmarkAccountData data = new BenchmarkAccountData();
            data.Actors = Actors.Select(x => x.RelatedActor.Id).ToList();
            data.IsActive = IsActive;

            m_Module.AccountData = data;

            return m_Module.Settings.SaveSettings();
        }
        /// <summary>
        /// Publishes the whole actor list; any non-empty message returned counts as failure and is
        /// logged, while Save shows its own publishing message to the user.
        /// </summary>
        bool UpdateBenchmarkPermissions()
        {
            using (var logger = LoggerHelper.CreateMethodLogger(Log, "UpdateBenchmarkPermissions"))
            {
                List<Actor> allActors = Actors.Select(x => x.RelatedActor).ToList();

                string errorMsg = OBVATO.FileSharing.Client.Benchmark.Publish(m_Context, allActors, null);

                if (!String.IsNullOrEmpty(errorMsg))
                {
                    Log.Error(errorMsg);
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// With no stored data, the current user's actor is preselected when its id is positive,
        /// and the model starts new and dirty so it can be saved. With stored data, actors are
        /// rebuilt from ids and IsDirty is reset last, because adding actors and setting IsActive
        /// can mark it dirty.
        /// </summary>
        void InitializeData(BenchmarkAccountData accountData)
        {
            this.Actors = new BenchmarkActorCollectionModel(new ActorCollection(m_Context));

            if (accountData == null)
            {
                var actorId = m_Context.GetCurrentUserActorId();
                if (actorId >0)
                    this.Actors.Add(new JCPublishTo(Utilities.Singleton<ActorCreator>.Instance.Create(actorId, m_Context)));

                IsDirty = true;
                IsNew = true;
            }
            else
            {
                foreach (var actorId in accountData.Actors)
                    this.Actors.Add(new JCPublishTo(Utilities.Singleton<ActorCreator>.Instance.Create(actorId, m_Context)));


                IsActive = accountData.IsActive;
                
                IsDirty = false;
            }
        }

        /// <summary>
        /// Refreshes the office info before reading it, then needs a NorthAmericanAddress whose
        /// postal code has non-empty RawInput; a missing office, a missing address or any other
        /// address type gives false.
        /// </summary>
        private bool InfoBureauContainPostalCode()
        {
            var officeInfo = m_Context.GetCurrentInfoBureau();
            if (officeInfo != null)
                officeInfo.Refresh();

            if (officeInfo == null || officeInfo.AddressRef == null || !(officeInfo.AddressRef is NorthAmericanAddress))
                return false;

            JCPostalCode postalCode = (officeInfo.AddressRef as NorthAmericanAddress).PostalCode;

            return postalCode != null && !string.IsNullOrEmpty(postalCode.RawInput);
        }

        /// <summary>
        /// Created on first use and reused afterwards.
        /// </summary>
        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("BenchmarkAccountModel");
                return m_logger;
            }
        }

        #endregion Methods


        /// <summary>
        /// Validity depends only on the actor collection; IsActive and the postal code are checked
        /// in Save instead.
        /// </summary>
        public override bool IsValid()
        {
            if (!Actors.IsValid())
            {
                return false;
            }
            return true;
        }
    }
}
