/*
 * Holds the shared state of an incorporation wizard: the context, the incorporation model and
 * lazily built related objects. These are the moral actor, its corporation info and the
 * corporate-book matter, loaded from the ids stored on the model or created new when none exist.
 * Derived wizards supply the steps, build the model and map its state to a step. SaveActor and
 * SaveMatter each run inside a storage transaction. They persist their objects only while the
 * incorporation has not been created remotely, copy the resulting ids onto the model and advance
 * the state through SaveIncorporation. SaveIncorporation restores the previous state if the save
 * fails.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using OBVATO.SYRANOR;

using OBVATO.Core.DataObjects;
using OBVATO.Core.CAIJ.DataObjects;
using OBVATO.Core.ThirdParty.DataObjects;

using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Core.Incorporation;

namespace OBVATO.Business.Model
{
    public abstract class IncorporationWizardModel : WizardBaseModel
    {
        private string m_ErrorMsg;
        private OBVATO.Core.DataObjects.Context m_Context;

        /// <summary>
        /// The id used to build the model; the IncorporationDataId getter reports the model's Id
        /// instead.
        /// </summary>
        private int m_IncorporationDataId;
        private IncorporationModel m_IncorporationModel;
        private CorporateBookMatterModel m_Matter;
        private OBVATO.Core.Corporate.DataObjects.CorporationInfo m_CorpoInfo;
        private OBVATO.Core.DataObjects.MoralActor m_MoralActor;

        public IncorporationWizardModel(OBVATO.Core.DataObjects.Context context, int incorporationDataId = 0)
            : base()
        {
            // The assertion is checked only in debug builds.
            Debug.Assert(context != null, "Context cannot be null");
            m_Context = context;
            m_IncorporationDataId = incorporationDataId;
        }
        public override bool CanExecuteNext()
        {
            return true;
        }
        
        public override bool CanExecutePrevious()
        {
            return false;
        }

        public override bool ExecuteFinish()
        {
            // Finish reports success only on step 0, while CanExecuteFinish allows it only past
            // step 0.
            if (this.CurrentStepIndex == 0)
            {
                return true;
            }
            return false;
        }
        
        public override bool CanExecuteFinish()
        {
            return this.CurrentStepIndex > 0;
        }

        public override bool CanNavigateTo(int stepIndex)
        {
            // Going forward is governed by CanExecuteNext; direct navigation reaches only the
            // current step or earlier ones.
            return base.CanNavigateTo(stepIndex)
                && (stepIndex <= this.CurrentStepIndex); // on peut toujours retourner en arrière
        }
        
        public string GetErrorMsg(int errorLevel = 0)
        {
            string message = string.Empty;
            // Returns the stored message or an empty string, never null.
            if (!string.IsNullOrEmpty(ErrorMsg))
            {
                return ErrorMsg;
            }
            return message;
        }

        protected string ErrorMsg
        {
            get { return m_ErrorMsg; }
            set
            {
                if (m_ErrorMsg != value)
                {
                    m_ErrorMsg = value;
                    NotifyPropertyChanged("ErrorMsg");
                }
            }
        }

        /// <summary>
        /// Matter stays null while the incorporation is New, so calling this in that state does
        /// nothing.
        /// </summary>
        public void ResetMatterNumber()
        {
            OBVATO.Business.Model.CorporateBookMatterModel matterModel = Matter;
            if (matterModel != null)
            {
                matterModel.ResetNumber();
            }
        }


        public OBVATO.Core.DataObjects.Context Context
        {
            get { return m_Context; }
        }

        public int IncorporationDataId
        {
            get
            {
                return m_IncorporationModel != null ? m_IncorporationModel.Id : 0;
            }

            protected set
            {
                if (m_IncorporationDataId != value)
                {
                    m_IncorporationDataId = value;
                    // Dropping the cached model makes the next read build one from the new id.
                    m_IncorporationModel = null; // reset model data
                    NotifyPropertyChanged("IncorporationDataId");
                    NotifyPropertyChanged("IncorporationModel");
                }
            }
        }

        public IncorporationModel IncorporationModel
        {
            get
            {
                if (m_IncorporationModel == null)
                {
                    // The model is built on first read; if CreateIncorporationModel returns null,
                    // it is called again on every read.
                    m_IncorporationModel = CreateIncorporationModel(m_IncorporationDataId);
                }
                return m_IncorporationModel;
            }

            protected set
            {
                if (m_IncorporationModel != value)
                {
                    m_IncorporationModel = value;
                    // Keeps the id field in step with the model that was assigned.
                    m_IncorporationDataId = m_IncorporationModel != null ? m_IncorporationModel.Id : 0;
                    NotifyPropertyChanged("IncorporationModel");
                    NotifyPropertyChanged("IncorporationDataId");
                }
            }
        }

        public JCIncorporationState State
        {
            // Reading State builds the model if it does not exist yet.
            get { return this.IncorporationModel.IncoStatus; }
        }
          
        public OBVATO.Core.DataObjects.MoralActor MoralActor
        {
            get
            {
                // The actor is loaded by ActorId when that id is positive; if no id is set or the
                // lookup returns another type, a new moral actor is created. The result is cached
                // until the setter replaces it.
                if (m_MoralActor == null)
                {
                    // Pour les incorporation en cours
                    if (this.IncorporationModel.ActorId > 0)
                    {
                        m_MoralActor = OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.ActorCreator>.Instance.Create(
                          this.IncorporationModel.ActorId,
                          Context
                        ) as OBVATO.Core.DataObjects.MoralActor;
                    }
                    // Pour nouvelle incorporation
                    if (m_MoralActor == null)
                    {
                        m_MoralActor = new OBVATO.Core.DataObjects.MoralActor(Context, OBVATO.Core.DataObjects.ActorType.Moral);
                        
                    }
                }
                return m_MoralActor;
            }
            set
            {
                if (m_MoralActor != value)
                {
                    m_MoralActor = value;
                    NotifyPropertyChanged("MoralActor");
                }
            }
        }

        public OBVATO.Core.Corporate.DataObjects.CorporationInfo CorpoInfo
        {
            get
            {
                if (m_CorpoInfo == null && MoralActor != null)
                {
                    m_CorpoInfo = new OBVATO.Core.Corporate.DataObjects.CorporationInfo(MoralActor, Context);
                    // An existing actor (Id greater than 0) has its corporation info loaded by
                    // actor id; a new actor gets an empty one.
                    if (MoralActor.Id > 0)
                    {
                        // Pour les incorp en cours, charger les données
                        m_CorpoInfo.Load(new Criterion(
                            OBVATO.Core.DataObjects.CorporateEntities.CorporationInfo,
                            OBVATO.Core.DataObjects.CorporationInfoAttributes.Actor,
                            MoralActor.Id
                        ));
                    }
                }
                return m_CorpoInfo;
            }
            set
            {
                if (m_CorpoInfo != value)
                {
                    m_CorpoInfo = value;
                    NotifyPropertyChanged("CorpoInfo");
                }
            }
        }

        public OBVATO.Business.Model.CorporateBookMatterModel Matter
        {
            get
            {
                // Once past New, the matter is loaded by MatterId when possible; otherwise one is
                // created from MoralActor and stays unsaved until SaveMatter.
                if ((m_Matter == null) && (this.IncorporationModel.IncoStatus != JCIncorporationState.New))
                {
                    if (this.IncorporationModel.MatterId > 0)
                    {
                        OBVATO.Core.DataObjects.CorporateBookMatter matter = OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.MatterCreator>.Instance.Create(
                          this.IncorporationModel.MatterId,
                          Context
                        ) as OBVATO.Core.DataObjects.CorporateBookMatter;
                        if (matter != null)
                        {
                            m_Matter = new OBVATO.Business.Model.CorporateBookMatterModel(matter);
                        }
                    }
                    // Pour nouvelle incorporation
                    if (m_Matter == null)
                    {
                        OBVATO.Core.DataObjects.CorporateBookMatter matter
                          = OBVATO.Core.BusinessTools.BTMatter.CreateMatterFromIncorporation(
                              MoralActor,
                              Context
                            );
                        m_Matter = new OBVATO.Business.Model.CorporateBookMatterModel(matter);
                    }
                }
                return m_Matter;
            }
        }


        protected virtual OBVATO.Core.DataObjects.Status SaveActor()
        {
            // The actor is saved before CorpoInfo so that the actor reassigned to it carries its
            // new id; the model is then updated from both through UpdateIncorporationData.
            return Context.Storage.Transaction(() =>
            {
                OBVATO.Core.DataObjects.Status status = OBVATO.Core.DataObjects.Status.OK;
                if ((MoralActor != null) && (CorpoInfo != null))
                {
                    if (!this.IncorporationModel.IncorpoCreated)
                    {
                        status = MoralActor.Save();
                        if (status == OBVATO.Core.DataObjects.Status.OK)
                        {
                            this.CorpoInfo.Actor = null;
                            this.CorpoInfo.Actor = MoralActor; // set xml id propertie !!!
                            status = CorpoInfo.Save();
                        }
                        if (status == OBVATO.Core.DataObjects.Status.OK)
                        {
                            OBVATO.Core.Incorporation.BTIncorporation.UpdateIncorporationData(MoralActor, CorpoInfo,
                               this.IncorporationModel.IncorporationData
                            );
                        }
                        // ActorId is copied whatever status the saves returned, but the state
                        // advances only when status is OK.
                        this.IncorporationModel.ActorId = this.MoralActor.Id;
                    }

                    if (status == OBVATO.Core.DataObjects.Status.OK)
                    {
                        status = SaveIncorporation(JCIncorporationState.ActorCreated);
                    }
                }
                else
                {
                    // The exception is thrown inside the transaction callback.
                    throw new Exception("Moral actor and Corporation info must not be null.");
                }
                return status;
            }, true, true);
        }

        protected virtual OBVATO.Core.DataObjects.Status SaveMatter()
        {
            return Context.Storage.Transaction(() =>
            {
                OBVATO.Core.DataObjects.Status status = OBVATO.Core.DataObjects.Status.OK;
                if (Matter != null)
                {
                    if (!this.IncorporationModel.IncorpoCreated)
                    {
                        // The ids are copied from the matter without checking the save status;
                        // only the state change below depends on OK.
                        status = Matter.Save();
                        this.IncorporationModel.MatterId = this.Matter.Id;
                        this.IncorporationModel.MatterRefNumber = this.Matter.Number;
                    }
                    if (status == OBVATO.Core.DataObjects.Status.OK)
                    {
                        status = SaveIncorporation(JCIncorporationState.MatterCreated);
                    }
                }
                else
                {
                    throw new Exception("Matter must not be null.");
                }
                return status;
            }, true, true);
        }

        protected OBVATO.Core.DataObjects.Status SaveIncorporation(JCIncorporationState state)
        {
            // For example, with the state at ActorCreated and a request for MatterCreated, a
            // non-OK save puts IncoStatus back to ActorCreated and returns that failing status.
            // The rollback affects only the in-memory state.
            OBVATO.Core.DataObjects.Status status = OBVATO.Core.DataObjects.Status.OK;
            // memoriser l'etat actuel si en erreur on le remet a l'etat precedent
            JCIncorporationState currentState = IncorporationModel.IncoStatus;
            IncorporationModel.IncoStatus = state;
            status = IncorporationModel.Save();
            if (status != OBVATO.Core.DataObjects.Status.OK)
            {
                // raz etat, car pas de sauvgarde
                IncorporationModel.IncoStatus = currentState;
            }

            return status;
        }

        public abstract int GetStepIndexFromState();

        protected abstract IncorporationModel CreateIncorporationModel(int id);
    }
}
