/*
 * Runs a wizard that opens or creates a form-type matter, resolves the one form that fits the
 * chosen form group and classifications, and then saves the answers as a draft or submits them.
 * ExecuteNext drives the flow by step index: step 0 loads or creates the matter, step 1 resolves
 * the form and clears stale appointment answers, and later steps save the draft and submit.
 * Submission can add approver and requester intervenors, link an appointment actor and activity,
 * and change the matter type. Each step saves through the shared FormMatterModel. Errors are kept
 * in m_ErrorMsg and read back through GetErrorMsg. MatterForms, FormGroupId and several lists are
 * cached on first read, so the order in which they are first read decides their content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using Activity = OBVATO.Core.DataObjects.Activity;
using OBVATO.Core.Filter;
using OBVATO.Core.MultiEntities.BusinessTools;
using OBVATO.Core.Types;
using OBVATO.ImportExport.H33;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Holds the wizard's state between steps; most members read or write the same MatterModel,
    /// m_FormId and SelectedClassificationsIds, so a step sees what earlier steps left there.
    /// </summary>
    public class MatterFormWizardModel : WizardBaseModel
    {
        /// <summary>
        /// Set by the step that failed and returned by GetErrorMsg ahead of the matter model's own
        /// errors; nothing in this class clears it once it is set, so an old message stays visible
        /// until it is overwritten.
        /// </summary>
        private string m_ErrorMsg;
        /// <summary>
        /// Set only when appointment actor validation fails during submission, so a caller can tell
        /// which part of the page the message belongs to.
        /// </summary>
        private string m_ErrorTypeName;

        /// <summary>
        /// Selected form id; null or 0 means no form has been resolved yet, and GetMatterFormId
        /// returns a positive value here without querying again.
        /// </summary>
        private int? m_FormId;

        /// <summary>
        /// Person who takes the appointment; built from entered details or loaded from the matter's
        /// stored appointment actor id.
        /// </summary>
        private PhysicalActor m_AppointmentActor;

        /// <summary>
        /// Chosen approver; null makes AddApprover do nothing, while 0 is treated as "none" by the
        /// submit checks through GetValueOrDefault.
        /// </summary>
        private int? m_ApprovingActorId;

        /// <summary>
        /// Built lazily from FormGroupId and set back to null whenever FormGroupId changes, so it
        /// is rebuilt for the new group.
        /// </summary>
        private FormDependencyChosenModel m_TypeFormDependencies;

        private List<int> m_SelectedClassifications;

        /// <summary>
        /// Cached on the first read of MatterForms while a matter model exists, and not refreshed
        /// after that.
        /// </summary>
        private MatterFormCollectionModel m_MatterForms;

        private int? m_AppointmentTimeLimit;

        /// <summary>
        /// 0 means unresolved; the FormGroupId getter fills it from the matter or from the first
        /// available group.
        /// </summary>
        private int m_FormGroupId;

        /// <summary>
        /// Id and display name of each form group the user may pick, loaded once by
        /// AvailableFormGroups.
        /// </summary>
        private IEnumerable<KeyValuePair<int, string>> m_AvailableFormGroups;

        #region Constructor

        /// <summary>
        /// A positive matterId loads that matter and restores the wizard state from it; with null
        /// or 0 nothing is loaded and step 0 creates the matter from matterType instead.
        /// </summary>
        public MatterFormWizardModel(Context context, Context multiDBContext, int? matterId = null, ClassificationItem matterType = null, int? fromActorId = null, bool publicOnly = false, int appointementTimeLimit = 15)
        {
            // Debug.Assert is only checked in debug builds; a release build keeps going with a
            // null context.
            Debug.Assert(context != null, "Context cannot be null");

            m_Context = context;
            m_multiDBContext = multiDBContext;
            m_MatterId = matterId;
            m_MatterType = matterType;
            m_FromActorId = fromActorId;
            m_PublicOnly = publicOnly;
            m_AppointmentTimeLimit = appointementTimeLimit;

            // GetValueOrDefault turns null into 0, so only a positive id starts the restore.
            if (m_MatterId.GetValueOrDefault() > 0)
                InitializeWizardDataFromMatterId(m_MatterId.Value);
        }
        #endregion

        #region public Methods

        /// <summary>
        /// Recomputes the candidate forms for the current form group and classifications; GetForms
        /// also makes the first valid form the selected m_FormId.
        /// </summary>
        public void LoadFormDraft()
        {
            GetForms();

            if (this.SelectedClassificationsIds == null && this.MatterModel != null && this.MatterModel.OrderedClassifications != null)
            {
                this.SelectedClassificationsIds = this.MatterModel.OrderedClassifications.ToList();
            }
        }

        /// <summary>
        /// Returns false when there is no matter, or when validation or the save fails; on success
        /// the wizard's form, group and classification choices are written into the matter before
        /// it is saved.
        /// </summary>
        public bool SaveFormDraft(bool validate = true)
        {
            if (this.MatterModel == null)
                return false;

            // Check the must display guide step, don't save anything
            if (this.MatterForms != null &&
              this.MatterForms.All(x => x.Form != null && x.Form.IsGuide))
            {
                // All is true for an empty sequence, so a non-null but empty MatterForms also
                // returns true here without saving anything.
                return true;
            }

            if (validate)
            {
                if (this.MatterForms != null && !this.MatterForms.IsValid())
                {
                    // Joins the error of each invalid form, with the bullet string as the prefix
                    // of each entry, into the message later returned by GetErrorMsg.
                    this.m_ErrorMsg = this.MatterForms.GetCollectionErrorMsg("  • ");
                    return false;
                }
            }

            // Copies the wizard's choices onto the model so they are stored with the draft and can
            // be restored by InitializeWizardDataFromMatterId.
            this.MatterModel.FormId = this.FormId;
            this.MatterModel.FormGroupId = this.FormGroupId;
            this.MatterModel.OrderedClassifications = this.SelectedClassificationsIds.ToArray();
            // Runs after OrderedClassifications is set, and merges the selected leaf
            // classification items into the matter's classification links before the save.
            AddClassifications();

            // A failed save leaves m_ErrorMsg unchanged, so GetErrorMsg then returns the matter
            // model's own errors.
            Status status = this.MatterModel.Save();

            if (status != Status.OK)
                return false;

            return true;
        }

        /// <summary>
        /// A non-zero m_MatterId is tried first; if no matter is found for it, the method falls
        /// through and tries to create a new matter from m_MatterType. For example, with id 42 not
        /// found and a form-type matter type, a new matter is created and gets a requester.
        /// </summary>
        public bool GetOrCreateMatter()
        {
            if (m_MatterId.GetValueOrDefault() != 0)
            {
                Matter matter = Singleton<MatterCreator>.Instance.Create(m_MatterId.Value, this.Context);
                if (matter != null)
                {
                    this.MatterModel = new FormMatterModel(matter);
                    return true;
                }
            }
            
            if (m_MatterType == null)
                return false;

            // Creation only goes ahead for matter types whose SystemId is 16, 17 or 19; any other
            // type sets an error message.
            if (!this.ValidateMatterTypeIsFormType())
                return false;

            this.MatterModel = CreateMatterModel();

            if (this.MatterModel == null)
                return false;

            // With no argument, the requester is m_FromActorId, or the current user's actor when
            // that is 0.
            AddApplicant();

            return true;
        }

        /// <summary>
        /// Entry point used by steps 2 and 3 of ExecuteNext.
        /// </summary>
        public bool SubmitMatterForm()
        {
            return DoSubmitMatterForm(); 
        }

        #region Private Methods

        /// <summary>
        /// Submits the matter in this order: approver checks, approver and classifications,
        /// description, intervenors, appointment actor, save, appointment activity and email, and
        /// finally the matter type change and notifications. A failure after the save returns
        /// false, but the matter stays saved.
        /// </summary>
        private bool DoSubmitMatterForm()
        {
            // Check the must display guide step, don't save anything
            if (this.MatterModel == null || this.MatterForms == null)
            {
                return false;
            }
            else if (this.MatterForms.All(x => x.Form != null && x.Form.IsGuide))
            {
                return true;
            }
            else
            {
                // Guide forms are skipped; each other form is checked for approval requirements in
                // collection order.
                foreach (MatterFormModel mf in this.MatterForms)
                {
                    FormModel f = mf.Form;
                    if (f != null)
                    {
                        if (f.IsGuide)
                            continue;

                        // Only the first approval-requiring form that has an ApproverId can fill
                        // in a missing approver; once ApprovingActorId is non-zero, later forms
                        // keep it. For example, with ApprovingActorId null and a form whose
                        // ApproverId is 7, the approver becomes 7.
                        if (f.ApprovalRequired && this.ApprovingActorId.GetValueOrDefault() == 0 && f.ApproverId.GetValueOrDefault() != 0)
                        {
                            // Verify if the VERIFICATEUR role got set
                            // If it is not set we choosed the approver as the default
                            this.ApprovingActorId = f.ApproverId;
                        }

                        // A form that requires approval, with neither a chosen nor a default
                        // approver, stops the submission before anything is saved.
                        if (f.ApprovalRequired && this.ApprovingActorId.GetValueOrDefault() == 0)
                        {
                            m_ErrorMsg = ModelStrings.MatterFormWizardApprovingActorMissing;
                            return false;
                        }
                    }
                }

                if (this.ApprovingActorId.GetValueOrDefault() != 0)
                {
                    AddApprover(); // Set it to the VERIFICATEUR role
                }
                
                // Classifications and the formatted description are applied to the model before
                // the matter is read for intervenor creation.
                this.AddClassifications();
                FormatMatterDescription();
                Matter matter = this.MatterModel.GetMatter();

                // Create Matter Intervenors only when there is a single form
                bool onlyOneForm = MatterForms.Count(x => x.Form != null && !x.Form.IsGuide) == 1;

                if (onlyOneForm)
                {
                    // Assigned on the BTFormData type itself, so the delegate stays in place for
                    // every later use of BTFormData, not only this call.
                    BTFormData.H33GetOrCreateActor = BTH33.GetOrCreateActor;
                    BTForm.CreateIntervenors(BTFormData.GetFormFieldData(matter), matter);
                }

                // 0 when no appointment field has an answer; otherwise it is the first answer read
                // as an activity id.
                int appActivityId = this.GetAppointmentActivity();
                // True whenever the forms contain an appointment field, answered or not, so such a
                // form cannot be submitted without choosing an appointment.
                if (MustHaveAppointmentActor())
                {
                    if (appActivityId == 0)
                    {
                        m_ErrorMsg = CoreStrings.YouMustSelectAnAppointment;
                        return false;
                    }

                    // The created or updated actor replaces the current one before validation, so
                    // the checks below see the result of that call.
                    this.AppointmentActor = (OBVATO.Core.BusinessTools.BTForm.CreateOrUpdateAppointmentActor(this.AppointmentActor, this.Context));
                    // Passing true also compares the entered name, email and phone with any
                    // existing person who has the same identification email.
                    string valideAppointmenter = this.ValidateAppointmentActor(true);
                    if (!string.IsNullOrEmpty(valideAppointmenter))
                    {
                        m_ErrorTypeName = "appointmentActor";
                        m_ErrorMsg = valideAppointmenter;
                        return false;
                    }

                    // Only a successful save links the actor to the matter as appointment actor
                    // and requester; a failed save goes on without linking it.
                    Status statut = this.AppointmentActor.Save();

                    if (statut == Status.OK)
                    {
                        this.MatterModel.AppointmentActorId = this.AppointmentActor.Id;
                        // ChangeApplicantActor also saves the matter, before the save that
                        // follows.
                        this.ChangeApplicantActor(this.MatterModel.AppointmentActorId);
                    }
                }

                // Saves everything gathered above; a failure here returns false, and GetErrorMsg
                // then gives the model's errors.
                Status status = this.MatterModel.Save();
                if (status != Status.OK) return false;

                // The appointment activity is only booked when some appointment field has an
                // answer and an appointment actor exists.
                if (this.AppointmentAnswers.Any(x => !x.AnswerIsEmpty()) && this.AppointmentActor != null)
                {
                    Activity act = Singleton<ActivityCreator>.Instance.Create(appActivityId, this.Context);
                    // The appointment actor is added as an assignee of the chosen activity.
                    act.Assignees.Add(new ActivityAssignee(this.Context) { ActorId = this.AppointmentActor.Id });

                    int takenStatusid = this.GetAppointmentTakenActivityStatusId();
                    // A 0 status id means the form field has no configured "taken" state, and the
                    // activity keeps its current state.
                    if (takenStatusid != 0)
                    {
                        act.ActivityStateId = takenStatusid;
                    }

                    status = act.Save();
                    // Only the status of the confirmation-email scheduling is checked next; a
                    // failure is logged and returns false after the matter and activity have
                    // already been saved.
                    status = BTJobDef.ScheduleAppointmentConfirmationEmail(act, this.AppointmentActor, m_multiDBContext);

                    if (status != Status.OK)
                    {
                        this.Log.Error(CoreStrings.UnableToSendAppointmentMail);
                        return false;
                    }
                }

                // En attendant le 1er approbateur on met le dossier à étudier
                ClassificationItem matterClassification = BTClassification.GetClassification(this.Context, ClassificationSystemIds.MatterTypes,
                     this.MatterForms != null && this.MatterForms.Any(x => x.Form != null && x.Form.ApprovalRequired)
                        ? 17 : 19, false);
                // The lookup above asks for system id 17 when any form requires approval and 19
                // otherwise; if no classification is found or the type change fails, the method
                // returns false even though the matter was saved.
                if (matterClassification != null)
                {
                    status = BTMatter.ChangeMatterType(this.MatterModel.Id, this.Context, matterClassification, false);
                    // On a successful type change, a scheduler job is queued by its class name and
                    // a webhook is called with the "form_submited" event before returning true.
                    if (status == Status.OK)
                    {
                        // On planifie un job pour surveiller les nouveaux messages de modification
                        BTScheduledJobDef.Schedule("OBVATO.JM.JobSchedulers.CheckPendingRequestScheduler", this.Context);
                        // Previent de la soumission
                        BTForm.CallWebHook(this.MatterModel.GetMatter(), "form_submited");
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Reassigns the requester when one exists and adds one otherwise, then saves; returns
        /// false with no matter or when the save fails.
        /// </summary>
        public bool ChangeApplicantActor(int actorId)
        {
            if (this.MatterModel != null)
            {
                if (this.MatterModel.Applicant == null)
                {
                    // An actorId of 0 makes AddApplicant fall back to m_FromActorId and then to
                    // the current user.
                    this.AddApplicant(actorId);
                }
                else
                {
                    this.MatterModel.Applicant.ActorId = actorId;
                }

                return this.MatterModel.Save() == Status.OK;
            }

            return false;
        }

        /// <summary>
        /// Updates the current approver when it has an actor and otherwise goes through
        /// AddApprover; AddApprover adds nothing while m_ApprovingActorId is null, but the matter
        /// is still saved.
        /// </summary>
        public bool ChangeApprovingActor(int actorId)
        {
            if (this.MatterModel != null)
            {
                if (this.MatterModel.Approving != null && this.MatterModel.Approving.Actor != null)
                {
                    this.MatterModel.Approving.ActorId  = actorId;
                }
                else
                {
                    AddApprover(actorId);
                }
                return this.MatterModel.Save() == Status.OK;
            }
            return false;
        }

        /// <summary>
        /// Replaces the selection with the given ids in order, skipping 0 and keeping duplicates,
        /// so [0, 5, 5] becomes [5, 5]; null clears the selection.
        /// </summary>
        public void UpdateClassification(int[] classifIds)
        {
            this.SelectedClassificationsIds.Clear();
            if(classifIds != null)
            {
                foreach (int id in classifIds)
                {
                    if(id == 0)
                    {
                        continue;
                    }
                    this.SelectedClassificationsIds.Add(id);
                }
            }

            // Refreshes the candidate forms and, when any remain, changes m_FormId to the first of
            // them.
            this.GetForms();
        }

        #endregion
        #endregion

        #region Overrides

        /// <summary>
        /// Runs the work of the current step and only moves forward through base.ExecuteNext when
        /// it succeeds, so on failure the wizard stays on the same step and the caller reads
        /// GetErrorMsg.
        /// </summary>
        public override bool ExecuteNext()
        {
            bool success = true;

            switch (this.CurrentStepIndex)
            {
                case 0:
                    {
                        success = this.GetOrCreateMatter();
                        break;
                    }
                case 1:
                    {
                        success = ValidateSelectedClassifications();
                        // Runs even when no single form was resolved, so stale appointment answers
                        // are cleared in both cases.
                        RemoveExpiredAppointments();
                        break;
                    }
                case 2:
                    {
                        success = SaveFormDraft();
                        // When any form disables approver selection, the form step submits right
                        // away instead of waiting for a later step.
                        if (success && NoApproverSelection)
                        {
                            success = SubmitMatterForm(); // Save again to update for case we got new matter
                        }
                        break;
                    }
                case 3:
                    {
                        success = SubmitMatterForm(); // Save again to update for case we got new matter
                        break;
                    }
            }

            if (success)
                base.ExecuteNext();

            return success;
        }
        public override bool CanExecuteNext()
        {
            // Moving forward is never blocked here; ExecuteNext decides by its result.
            return true;
        }

        public override bool CanExecutePrevious()
        {
            // Going back with Previous is never allowed; earlier steps are reached only through
            // CanNavigateTo.
            return false;
        }

        public override bool ExecuteFinish()
        {
            // Reports success only from the first step; from later steps it returns false and
            // saves nothing itself.
            if (CurrentStepIndex == 0)
            {
                return true;
            }

            return false;
        }

        public override bool CanExecuteFinish()
        {
            // Finish is offered only once the first step is passed.
            return (this.CurrentStepIndex > 0);
        }

        /// <summary>
        /// Allows only the current step or earlier ones, and never step 0 when a matter type was
        /// given to the constructor; for example, on step 2 with a type given, steps 1 and 2 are
        /// reachable.
        /// </summary>
        public override bool CanNavigateTo(int stepIndex)
        {
            return
                base.CanNavigateTo(stepIndex) &&
                stepIndex <= this.CurrentStepIndex &&
                !(m_MatterType != null && stepIndex == 0);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// The wizard's own message takes priority; otherwise the matter model's errors for
        /// errorLevel are returned, or an empty string when there is no matter.
        /// </summary>
        public string GetErrorMsg(int errorLevel = 0)
        {
            string errMsg = string.Empty;

            if (!string.IsNullOrEmpty(m_ErrorMsg))
            {
                return m_ErrorMsg;
            }

            if (this.MatterModel != null)
            {
                errMsg = this.MatterModel.GetErrorMsg(errorLevel);
            }

            return errMsg;
        }

        public string GetErrorTypeName()
        {
            return m_ErrorTypeName;
        }

        /// <summary>
        /// Builds a new, unattached copy of the last form with a fresh GUID and new items; the
        /// caller must add it to MatterForms.
        /// </summary>
        public MatterFormModel RepeatForm()
        {
            if (this.MatterForms == null) return null;

            MatterForm matForm = new MatterForm(this.Context);
            MatterFormModel model = this.MatterForms.Last();

            int number;
            // A numeric title is increased by one, so "3" becomes "4"; any other title leaves
            // NavTitle at the new form's default.
            if (Int32.TryParse(model.NavTitle, out number))
            {
                matForm.NavTitle = (number + 1).ToString();
            }

            matForm.FormId = model.FormId;
            matForm.GUIDId = Guid.NewGuid().ToString();
            matForm.InitializeNewItems();
            return new MatterFormModel(matForm);
        }

        #endregion

        #region Properties

        protected Context m_Context;

        /// <summary>
        /// Used in this class only to schedule the appointment confirmation email.
        /// </summary>
        protected Context m_multiDBContext;

        public Context Context
        {
            get
            {
                return m_Context;
            }
        }

        public bool PublicOnly
        {
            get
            {
                return m_PublicOnly;
            }
        }

        public int? FormId
        {
            get
            {
                return m_FormId;
            }
            set
            {
                if(m_FormId != value)
                {
                    m_FormId = value;
                }
            }
        }

        /// <summary>
        /// Returns null when the actor is acceptable and a message otherwise. The email is read
        /// from the matter model, so CreateAppointmentActor or stored fields must have filled it.
        /// </summary>
        private string ValidateAppointmentActor(bool validateIdentity = false)
        {
            if (this.AppointmentActor == null)
            {
                return CoreStrings.UnkownUserToMakeAppointment;
            }

            if (string.IsNullOrEmpty(this.MatterModel.AppointmentActorEmail))
            {
                return CoreStrings.ErrorEmailAddressFormat;
            }

            if (validateIdentity)
            {
                // The identity check depends on the identification email type being configured;
                // without it the check cannot run and an error text is returned.
                LocalizableString recoveryEmailType = GetAppointmentEmailType();
                if (recoveryEmailType == null)
                {
                    return "Internal error, no email type jm identification";
                }

                EmailCollection emailCol = new EmailCollection(this.Context);
                Criteria criteria = new Criteria();
                // Finds stored emails of the identification type with exactly the entered address.
                criteria.Add(new Criterion(BusinessEntity.Email, EmailAttributes.TypeId, recoveryEmailType.Id));
                criteria.Add(new Criterion(BusinessEntity.Email, EmailAttributes.Address, this.MatterModel.AppointmentActorEmail));

                emailCol.Load(criteria);

                // With no matching email the person is treated as new and the identity check
                // passes; with matches, at least one must fit.
                if(emailCol.Count > 0)
                {
                    bool bFound = false;
                    foreach(var email in emailCol.Where(x => x.Actor != null && x.Actor is PhysicalActor))
                    {
                        PhysicalActor physActor = email.Actor as PhysicalActor;
                        if (physActor != null)
                        {
                            // Verfiy if the email and phone string match the physical actor we got
                            if (string.Equals(physActor.FirstName, this.AppointmentActor.FirstName, StringComparison.CurrentCultureIgnoreCase) &&
                                string.Equals(physActor.LastName, this.AppointmentActor.LastName, StringComparison.CurrentCultureIgnoreCase) &&
                                email.Address == this.MatterModel.AppointmentActorEmail &&
                                physActor.Phones.Any(y => this.MatterModel.AppointmentActorPhone == y.Number.RawInput)
                                )
                            {
                                bFound = true;
                            }
                        }
                    }

                    if (!bFound)
                    {
                        return CoreStrings.UserNotMatched;
                    }
                }
            }

            // The actor's own validation runs last, and all its messages are joined on separate
            // lines.
            if (!this.AppointmentActor.IsValid())
            {
                return String.Join(Environment.NewLine, this.AppointmentActor.ValidationManager.GetErrorMessages());
            }
            return null;
        }

        /// <summary>
        /// Returns null when the "physical_email_type" list has no entry with the identification
        /// system id.
        /// </summary>
        private LocalizableString GetAppointmentEmailType()
        {
            LocalizableStringList stringList = Singleton<LocalizableStringManager>.Instance.GetStringList("physical_email_type", this.Context);
            return stringList.FirstOrDefault(x => x.SystemId == PhysicalActorEmailSystemIds.Identification);
        }

        /// <summary>
        /// Builds an unsaved person from the entered values and copies the same raw values to the
        /// matter model, so a reopened draft can rebuild the person. MatterModel must not be null.
        /// </summary>
        public void CreateAppointmentActor(string firstName, string lastName, string phoneNum, string emailAdd)
        {
            this.m_AppointmentActor = new PhysicalActor(this.Context);
            this.m_AppointmentActor.FirstName = firstName;
            this.m_AppointmentActor.LastName = lastName;
            // A phone is added only when a number was given; it gets the home phone type when that
            // type is configured and is left untyped otherwise.
            if (!string.IsNullOrEmpty(phoneNum))
            {
                LocalizableStringList stringList = Singleton<LocalizableStringManager>.Instance.GetStringList("physical_phone_type", this.Context);
                LocalizableString phoneType = stringList.FirstOrDefault(x => x.SystemId == PhysicalPhoneSystemIds.Domicile);
                Phone phone = new Phone(this.m_AppointmentActor, this.Context) { Number = new JCPhoneNumber(phoneNum, "") };
                if (phoneType != null)
                {
                    phone.Type = phoneType;
                }
                this.m_AppointmentActor.Phones.Add(phone);
            }

            // The email gets the identification type used later by ValidateAppointmentActor to
            // find existing people with the same address.
            if (!string.IsNullOrEmpty(emailAdd))
            {
                LocalizableStringList stringList = Singleton<LocalizableStringManager>.Instance.GetStringList("physical_email_type", this.Context);
                LocalizableString emailType = stringList.FirstOrDefault(x => x.SystemId == PhysicalActorEmailSystemIds.Identification);
                Email email = new Email(this.m_AppointmentActor, this.Context);
                email.Address = emailAdd;
                if (emailType != null)
                {
                    email.Type = emailType;
                }
                this.m_AppointmentActor.Emails.Add(email);
            }

            this.MatterModel.AppointmentActorFirstName = firstName;
            this.MatterModel.AppointmentActorLastName = lastName;
            this.MatterModel.AppointmentActorPhone = phoneNum;
            this.MatterModel.AppointmentActorEmail = emailAdd;
        }

        /// <summary>
        /// Reads the first answered appointment field as an activity id; returns 0 when none is
        /// answered.
        /// </summary>
        private int GetAppointmentActivity()
        {
            MatterFormItemLinkCollectionItemModel model = this.AppointmentAnswers.FirstOrDefault(x => !x.AnswerIsEmpty());
            return model != null ? Convert.ToInt32(model.Answer) : 0;
        }

        /// <summary>
        /// Uses the same first answered field as GetAppointmentActivity, so the status belongs to
        /// the booked activity; returns 0 when the link, item or metadata is missing.
        /// </summary>
        private int GetAppointmentTakenActivityStatusId()
        {
            MatterFormItemLinkCollectionItemModel model = this.AppointmentAnswers.FirstOrDefault(x => !x.AnswerIsEmpty());
            if (model != null && model.FormItemLink != null && model.FormItemLink.Data is FormItemLink)
            {
                FormItemLink link = model.FormItemLink.Data as FormItemLink;
                if (link.FormItem != null && link.FormItem.MetaData != null)
                {
                    return link.FormItem.MetaData.AppointmentTakenActivityStatusId;
                }
            }
            return 0;
        }

        public PhysicalActor AppointmentActor
        {
            get
            {
                return this.m_AppointmentActor;
            }
            // Private, so only submission and restore code can replace the actor; outside callers
            // go through CreateAppointmentActor.
            private set
            {
                if (this.m_AppointmentActor != value)
                {
                    this.m_AppointmentActor = value;
                }
            }
        }

        public int? ApprovingActorId
        {
            get
            {
                return this.m_ApprovingActorId;
            }
            set
            {
                if(m_ApprovingActorId != value)
                {
                    m_ApprovingActorId = value;
                }
            }
        }

        protected List<ClassificationItem> m_MatterTypeList;

        /// <summary>
        /// Loaded once with the argument 3 and cached for the wizard's lifetime.
        /// </summary>
        public List<ClassificationItem> MatterTypeList
        {
            get
            {
                if (m_MatterTypeList == null)
                {
                    m_MatterTypeList = BTMatter.GetMatterTypeList(m_Context, 3);
                }

                return m_MatterTypeList;
            }
        }

        protected FormMatterModel m_MatterModel;

        /// <summary>
        /// Raises a change notification only for a different instance; it does not reset the cached
        /// MatterForms.
        /// </summary>
        public FormMatterModel MatterModel
        {
            get
            {
                return m_MatterModel;
            }
            set
            {
                if (m_MatterModel != value)
                {
                    m_MatterModel = value;
                    NotifyPropertyChanged("MatterModel");
                }
            }
        }

        #region Form catalogue

        protected int? m_MatterId;

        protected ClassificationItem m_MatterType;

        protected int? m_FromActorId;

        protected int? m_UserLoginIdCreated;

        protected bool m_PublicOnly;

        /// <summary>
        /// Stays null while FormGroupId resolves to 0; after a group change it is rebuilt on the
        /// next read.
        /// </summary>
        public FormDependencyChosenModel TypeFormDependencies
        {
            get
            {
                if (m_TypeFormDependencies == null && FormGroupId != 0)
                {
                    FormGroup fg = Singleton<FormGroupCreator>.Instance.Create(FormGroupId, this.Context);

                    m_TypeFormDependencies = new FormDependencyChosenModel(fg);
                }
                return m_TypeFormDependencies;
            }
        }

        /// <summary>
        /// Never returns null, because an empty list is created on first read; the setter keeps the
        /// caller's list itself, so later changes to that list are shared.
        /// </summary>
        public List<int> SelectedClassificationsIds
        {
            get
            {
                if (m_SelectedClassifications == null)
                    m_SelectedClassifications = new List<int>();

                return m_SelectedClassifications;
            }
            set
            {
                if (m_SelectedClassifications != value)
                {
                    m_SelectedClassifications = value;
                }
            }
        }

        /// <summary>
        /// Forms left after the date and public filters in GetForms; only GetForms reads them.
        /// </summary>
        private IEnumerable<Form> m_Forms;

        /// <summary>
        /// Returns the existing positive m_FormId without checking it again; otherwise it needs
        /// exactly one form matching the ids, the group and, in public mode, non-private forms. For
        /// example, two matching forms give the "several forms" error and null.
        /// </summary>
        public int? GetMatterFormId()
        {
            if (m_FormId.GetValueOrDefault() > 0)
                return m_FormId;

            // Uses FormGroupId, which may resolve the group at this moment, and the current
            // classification selection.
            IEnumerable<int> formIds = BTForm.GetFormIds(this.Context, this.FormGroupId, this.SelectedClassificationsIds.ToArray());
            int formCount = formIds.Count();
            if (formCount == 0)
            {
                m_ErrorMsg = ModelStrings.MatterFormWizardNoFormError;
                return null;
            }

            FormCollection fc = new FormCollection(this.Context);
            Criteria crit = new Criteria();
            crit.Add(new Criterion(BusinessEntity.Form, StandardAttributes.Id, formIds.ToArray(), Criterion.Operators.IN));
            crit.Add(new Criterion(BusinessEntity.Form, FormAttributes.FormGroupId, this.FormGroupId));
            if(m_PublicOnly)
            {
                crit.Add(new Criterion(BusinessEntity.Form, FormAttributes.IsPrivate, false));
            }
            fc.Load(crit);

            if (fc.Count == 0)
            {
                m_ErrorMsg = ModelStrings.MatterFormWizardNoFormError;
                return null;
            }
            if (fc.Count > 1)
            {
                m_ErrorMsg = ModelStrings.MatterFormWizardSeveralFormError;
                return null;
            }
            
            return fc.First().Id;
        }

        /// <summary>
        /// True when at least one form asks to show the matter number.
        /// </summary>
        public bool DisplayMatterNumber
        {
            get
            {
                if (this.MatterForms != null && this.MatterForms.Any(x => x.Form != null && x.Form.DisplayMatterNumber))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// First reference person that has the form requester role, or null when there is no matter
        /// or no such person.
        /// </summary>
        public IntervenorCollectionItemModel GetRequester()
        {
            return this.MatterModel != null ? this.MatterModel.ReferencePersonCollectionModel.FirstOrDefault(x => x.Role.SystemId == IntervenorRoleSystemIds.FormRequester) : null;
        }

        /// <summary>
        /// Falls back to 15 when unset; the value is passed to RemoveExpiredAppointmentChronos.
        /// </summary>
        public int AppointmentTimeLimit
        {
            get
            {
                if(this.m_AppointmentTimeLimit.HasValue)
                {
                    return this.m_AppointmentTimeLimit.Value;
                }

                return 15;
            }
            set 
            {
                this.m_AppointmentTimeLimit = value;
            }
        }

        /// <summary>
        /// Resolution order: the stored value, then the matter's group, then the first available
        /// group; if all are 0 or empty, 0 is returned and resolution is retried on the next read.
        /// </summary>
        public int FormGroupId
        {
            get
            {
                if(this.m_FormGroupId == 0)
                {
                    if(this.MatterModel != null && MatterModel.FormGroupId != 0)
                    {
                        m_FormGroupId = this.MatterModel.FormGroupId;
                    }
                    else if(this.AvailableFormGroups.Any())
                    {
                        m_FormGroupId = AvailableFormGroups.First().Key;
                    }
                }
                return m_FormGroupId;
            }
            set
            {
                // Compares against the resolved getter value, so setting the group that would have
                // been resolved anyway does not reset anything. Forms are not reloaded here; call
                // GetForms or UpdateClassification afterwards.
                if(this.FormGroupId != value)
                {
                    m_FormGroupId = value;
                    m_TypeFormDependencies = null; // Reset this...
                    NotifyPropertyChanged("FormGroupId");
                }
            }
        }

        /// <summary>
        /// Loaded once and cached; outside public mode the query also applies the role permission
        /// criteria for form groups.
        /// </summary>
        public IEnumerable<KeyValuePair<int, string>> AvailableFormGroups
        {
            get
            {
                if (m_AvailableFormGroups == null)
                {
                    FormGroupCollection fgCol = new FormGroupCollection(this.Context);

                    Criteria criteria = new Criteria();

                    if (PublicOnly)
                    {
                        criteria.Add(new Criterion(BusinessEntity.FormGroup, FormGroupAttributes.IsPrivate, true));
                    }
                    else
                    {
                        criteria.Add(new Criterion(BusinessEntity.FormGroup, FormGroupAttributes.IsPrivate, true, Criterion.Operators.DIFFERENT));
                        criteria.Add(BTRoleObjectLink.GetRoleObjectLinkPermissionCriteria(this.Context, ClassIds.Get(typeof(FormGroup)), BusinessEntity.FormGroup, null, false, true));
                    }
                    
                    fgCol.Load(criteria);
                    // Materialized with ToList, so later reads do not run the query again.
                    m_AvailableFormGroups = fgCol.Select(x => new KeyValuePair<int, string>(x.Id, x.Name.Value)).ToList();
                }

                return m_AvailableFormGroups;
            }
        }

        /// <summary>
        /// Built fresh on every read from the items of every form whose link is an appointment
        /// field; it is empty when there are no forms.
        /// </summary>
        public IEnumerable<MatterFormItemLinkCollectionItemModel> AppointmentAnswers
        {
            get
            {
                // Reserché le champ de rendez-vous
                List<MatterFormItemLinkCollectionItemModel> fitems = new List<MatterFormItemLinkCollectionItemModel>();
                if (this.MatterForms != null && this.MatterForms.Any())
                {
                    foreach (MatterFormModel mfm in this.MatterForms)
                    {
                        foreach (MatterFormItemLinkCollectionItemModel itemModel in mfm.Items.Where(x => x.FormItemLink != null && x.FormItemLink.Type == FormItemTypes.Appointment))
                        {
                            fitems.Add(itemModel);
                        }
                    }
                }
                return fitems;
            }
        }

        #endregion Form catalogue

        /// <summary>
        /// On the first read with a matter, takes the matter's form collection and, when a form id
        /// is known and the collection is empty, adds one new form titled "1". FormId must
        /// therefore be set before the first read, because later changes to FormId or MatterModel
        /// do not reach the cached value.
        /// </summary>
        public MatterFormCollectionModel MatterForms
        {
            get
            {
                if (m_MatterForms == null && MatterModel != null)
                {
                    m_MatterForms = this.MatterModel.MatterForms;
                    if (FormId.GetValueOrDefault(0) > 0)
                    {
                        if (m_MatterForms.Count == 0)
                        {
                            MatterForm matForm = new MatterForm(this.Context);
                            matForm.FormId = this.FormId.Value;
                            matForm.GUIDId = Guid.NewGuid().ToString();
                            matForm.NavTitle = "1";
                            matForm.InitializeNewItems();
                            MatterFormModel model = new MatterFormModel(matForm);

                            m_MatterForms.Add(model);
                        }
                    }
                }
                return m_MatterForms;
            }
        }

        /// <summary>
        /// True when any form disables approver selection; ExecuteNext then submits right after the
        /// draft is saved.
        /// </summary>
        public bool NoApproverSelection
        {
            get
            {
                if (this.MatterForms != null && this.MatterForms.Any(x => x.Form != null && x.Form.NoApproverSelection))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// True when any form asks to hide the description.
        /// </summary>
        public bool HideDescription
        {
            get
            {
                if (this.MatterForms != null && this.MatterForms.Any(x => x.Form != null && x.Form.HideDescription))
                {
                    return true;
                }
                return false;
            }
        }

        #endregion

        #region Helper
        /// <summary>
        /// Initialize steps
        /// </summary>
        protected override void InitializeSteps()
        {
            // The order here gives the step indexes that ExecuteNext switches on: 0 for the matter
            // type, 1 for classification and 2 for the form.
            this.Steps.Add(new WizardStepModel(ModelStrings.MatterWizType));
            this.Steps.Add(new WizardStepModel(ModelStrings.ClassificationSelection));
            this.Steps.Add(new WizardStepModel(ModelStrings.Form));
        }

        /// <summary>
        /// Returns null without a matter type; subclasses may override how the matter is created.
        /// </summary>
        protected virtual FormMatterModel CreateMatterModel()
        {
            if (m_MatterType != null)
            {
                Matter matter = BTMatter.CreateMatter(m_MatterType, m_Context, null);

                FormMatterModel matterModel = new FormMatterModel(matter);

                return matterModel;
            }

            return null;
        }

        /// <summary>
        /// Loads the matter through GetOrCreateMatter, which can create a new matter from
        /// m_MatterType when the id is not found, and then restores the form, classifications,
        /// approver and appointment person from it.
        /// </summary>
        private void InitializeWizardDataFromMatterId(int matterId)
        {
            this.GetOrCreateMatter();

            if (this.MatterModel != null)
            {
                this.m_FormId = this.MatterModel.FormId;
                // Takes a copy of the stored classification ids, or an empty list when there are
                // none.
                this.SelectedClassificationsIds = this.MatterModel.OrderedClassifications != null ? this.MatterModel.OrderedClassifications.ToList() : new List<int>();

                // A matter without an approver gives 0, which the submit checks treat the same as
                // no approver.
                this.ApprovingActorId = this.MatterModel.Approving != null ? this.MatterModel.Approving.ActorId : 0;
                if (this.MatterModel.AppointmentActorId != 0)
                {
                    // The stored appointment actor is reused when its id is set; a non-physical
                    // actor gives null through the as cast.
                    this.AppointmentActor = Singleton<ActorCreator>.Instance.Create(MatterModel.AppointmentActorId, this.Context) as PhysicalActor;
                }
                else // On crée un acteur avec les données en save dans la matiere
                {
                    this.CreateAppointmentActor(this.MatterModel.AppointmentActorFirstName, this.MatterModel.AppointmentActorLastName, this.MatterModel.AppointmentActorPhone, this.MatterModel.AppointmentActorEmail);
                }

            }
        }

        /// <summary>
        /// Adds a new requester intervenor without checking for an existing one; nothing is added
        /// when the matter's type has no requester role. Actor fallback: the given id, then
        /// m_FromActorId, then the current user.
        /// </summary>
        private void AddApplicant(int? actorId = null)
        {
            if (this.MatterModel == null) return;

            var roles = BTIntervenor.GetReferencePersonRoles(this.Context, this.MatterModel.TypeSystemId, this.MatterModel.IsExternal);

            var requester = roles.FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.FormRequester);
            if (requester != null)
            {
                if (actorId.GetValueOrDefault() == 0)
                {
                    actorId = m_FromActorId.GetValueOrDefault();
                    if (actorId == 0)
                    {
                        actorId = this.Context.GetCurrentUserActorId();
                    }
                }

                Intervenor applicant = new Intervenor(this.Context);
                applicant.ActorId = actorId.Value;
                applicant.RoleId = requester.Id;
                var referenceList = this.MatterModel.ReferencePersonCollectionModel;
                referenceList.Add(new IntervenorCollectionItemModel(applicant));
            }
        }

        /// <summary>
        /// Does nothing until an approver has been chosen; an actorId of null or 0 means the chosen
        /// approver. If a person with the approver role already exists, the matter's Approving
        /// entry gets the new actor; otherwise a new approver intervenor is added.
        /// </summary>
        private void AddApprover(int? actorId = null)
        {
            if (this.MatterModel == null) return;

            if (!m_ApprovingActorId.HasValue)
            {
                return;
            }

            if(actorId.GetValueOrDefault() == 0)
            {
                actorId = this.m_ApprovingActorId;
            }

            var refRoles = BTIntervenor.GetReferencePersonRoles(this.Context, this.MatterModel.TypeSystemId, this.MatterModel.IsExternal);

            var approver = refRoles.FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.FormApprove);

            if (approver != null)
            {
                IntervenorCollectionItemModel model = this.MatterModel.ReferencePersonCollectionModel.FirstOrDefault(x => x.Role != null && x.RoleId == approver.Id);
                if (model != null)
                {
                    if (model.ActorId != actorId)
                    {
                        this.MatterModel.Approving.ActorId = actorId.Value;
                    }
                }
                else
                {
                    Intervenor appoverInter = new Intervenor(this.Context);
                    appoverInter.ActorId = actorId.Value;
                    appoverInter.RoleId = approver.Id;
                    var referenceList = this.MatterModel.ReferencePersonCollectionModel;
                    referenceList.Add(new IntervenorCollectionItemModel(appoverInter));
                }
            }
        }

        /// <summary>
        /// Merges the selected classifications into the matter: the selected items are expanded
        /// recursively, only leaves of definitions that apply to Matter are kept, and a leaf not
        /// yet linked replaces the single existing link of its definition, or is appended when that
        /// definition has no link or several.
        /// </summary>
        private void AddClassifications()
        {
            if (this.MatterModel != null)
            {
                if (this.SelectedClassificationsIds.Any()) // Validation de l'extistance dans la liste serra fait dans le save
                {
                    ClassificationItemCollection linkItemCol = new ClassificationItemCollection(this.Context);
                    linkItemCol.Load(new Criterion(ListEntity.ClassificationItemId, StandardAttributes.Id, this.SelectedClassificationsIds.ToArray(), Criterion.Operators.IN));

                    // Pour chaque classification on doit mettre dans la collection la première fois ou remplacer
                    IEnumerable<ClassificationItem> leafs = linkItemCol.GetRecursiveList().Where(x => x.Children.Count == 0);// recupere les classification items qui sont des feuilles
                    List<ClassificationDef> definitions = BTClassification.GetClassificationDef(this.Context, typeof(Matter));
                    foreach (ClassificationItem item in leafs)
                    {
                        // On verifie si on a le bon type de classification pour l'element courant
                        if (!definitions.Any(x => x.Id == item.ClassificationDefId))
                            continue; // Not found skip

                        ClassificationItemLink cil = new ClassificationItemLink(this.Context);
                        cil.ClassificationItem = item;

                        var sameClass = this.MatterModel.Classifications.Where(x => x.ClassificationDef.Id == item.ClassificationDefId);
                        // Validation on verifie que c'est pas déja là
                        if (!sameClass.Any(x => x.ClassificationItemId == item.Id))
                        {
                            // Example: with item 3 as the only link of a definition, selecting
                            // leaf 8 of that definition replaces 3 with 8; if that definition
                            // already had two links, 8 is added as a third.
                            if (sameClass.Count() == 1)
                                this.MatterModel.Classifications.Remove(sameClass.First());

                            this.MatterModel.Classifications.Add(new ClassificationItemLinkModel(cil));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears appointment answers whose activity no longer has an open, started chrono, after
        /// expired chronos are removed with the time limit. The per-answer check runs only when no
        /// matter type was given or the type's SystemId is 16.
        /// </summary>
        public void RemoveExpiredAppointments()
        {
            // Check expiré passé le délai d'attente
            IEnumerable<MatterFormItemLinkCollectionItemModel> appAnswers = this.AppointmentAnswers;

            if (appAnswers.Any())
            {
                // Purges expired chronos first, so the query below already sees the result of that
                // cleanup.
                BTForm.RemoveExpiredAppointmentChronos(this.AppointmentTimeLimit, this.Context);

                // On devait seulement laisser filtrer les états pour les forms
                if(this.m_MatterType == null || this.m_MatterType.SystemId == 16)
                {
                    // Answers are read as activity ids; empty answers are skipped, and nothing is
                    // queried if none remain.
                    int[] arrRdvIds = appAnswers.Where(x => !x.AnswerIsEmpty()).Select(x => Convert.ToInt32(x.Answer)).ToArray();
                    if(arrRdvIds.Any())
                    {
                        ActivityChronoCollection actChronoCol = new ActivityChronoCollection(this.Context);
                        Criteria crit = new Criteria();
                        crit.Add(new Criterion(EventEntity.ActivityChrono, ActivityChronoAttributes.ActivityId, arrRdvIds, Criterion.Operators.IN));
                        crit.Add(new Criterion(EventEntity.ActivityChrono, ActivityChronoAttributes.StartDate, null, Criterion.Operators.DIFFERENT_NULL));
                        crit.Add(new Criterion(EventEntity.ActivityChrono, ActivityChronoAttributes.IsOpened, true, Criterion.Operators.EQUAL));

                        actChronoCol.Load(crit);

                        List<int> fieldAnswerToRemove = new List<int>();
                        foreach (MatterFormItemLinkCollectionItemModel appAnswerModel in appAnswers.Where(x => !x.AnswerIsEmpty()))
                        {
                            int actiId = Convert.ToInt32(appAnswerModel.Answer);
                            // Example: answers 12 and 15 with an open started chrono only for 12,
                            // so the field answered 15 is marked; the list holds item ids, not
                            // activity ids.
                            if (!actChronoCol.Any(x => x.ActivityId == actiId))
                            {
                                // Case we got an expired activityId
                                fieldAnswerToRemove.Add(appAnswerModel.Id);
                            }
                        }

                        if(fieldAnswerToRemove.Count > 0)
                        {
                            foreach (MatterFormModel model in this.MatterForms)
                            {
                                foreach(MatterFormItemLinkCollectionItemModel item in model.Items)
                                {
                                    DoRemoveAppointment(fieldAnswerToRemove, item);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Searches depth first; a matching item has its answer and answer date cleared, and its
        /// children are not visited.
        /// </summary>
        private void DoRemoveAppointment(List<int> answerToRemove, MatterFormItemLinkCollectionItemModel item)
        {
            if (answerToRemove.Any(x => x == item.Id))
            {
                item.Answer = null;
                item.DateAnswer = null;
            }
            else
            {
                foreach (MatterFormItemLinkCollectionItemModel child in item.Childrens)
                {
                    this.DoRemoveAppointment(answerToRemove, child);
                }
            }
        }

        /// <summary>
        /// Runs only when there is exactly one form, guides included; a non-empty formatted text
        /// replaces the description, and a non-empty old description is kept as a new note dated
        /// now.
        /// </summary>
        private void FormatMatterDescription()
        {
            if (this.MatterModel != null && this.MatterForms != null && this.MatterForms.Count == 1)
            {
                MatterFormModel matForm = this.MatterForms.First();
                
                string newDescription = matForm.FormatMatterDescription(this.MatterModel, this.MatterForms.Count > 1);
                if (!string.IsNullOrEmpty(newDescription))
                {
                    string oldDescription = this.MatterModel.Description;
                    this.MatterModel.Description = newDescription;

                    // Ajoute l'ancienne description aux notes
                    if(!string.IsNullOrEmpty(oldDescription))
                    {
                        this.MatterModel.NoteCollectionModel.Add(new NoteModel(new Note(this.Context) { Date = DateTime.Now, Value = oldDescription }));
                    }
                }

            }
        }

        /// <summary>
        /// Keeps only forms whose start and end range includes now and, in public mode, drops forms
        /// that require approval but have no approver. If none remain, m_FormId keeps its previous
        /// value.
        /// </summary>
        private void GetForms()
        {
            this.m_Forms = BTForm.GetForms(this.Context, this.FormGroupId, this.SelectedClassificationsIds.ToArray());
            // Validation des dates
            this.m_Forms = this.m_Forms.Where(x => new DateRange(x.Start, x.End).Include(DateTime.Now, false, true) && (m_PublicOnly ? !x.ApprovalRequired || x.ApproverId.HasValue : true)).ToArray();
            if (this.m_Forms.Any()) // On a une collection valide
            {
                // The first remaining form becomes the selected form, so its place in the order
                // returned by BTForm.GetForms decides the choice.
                this.m_FormId = this.m_Forms.First().Id; // Ici on trie plus
            }
        }

        private bool ValidateMatterTypeIsFormType()
        {
            // Accepts only matter types whose SystemId is 16, 17 or 19, and stores a fixed error
            // text otherwise.
            if (m_MatterType == null || (m_MatterType.SystemId != 17 &&
            m_MatterType.SystemId != 16 &&
            m_MatterType.SystemId != 19))
            {
                m_ErrorMsg = "Le type de dossier choisi n'est pas de type formulaire";
                return false;
            }
            return true;
        }
        /// <summary>
        /// True when any form has an appointment field, whether answered or not.
        /// </summary>
        public bool MustHaveAppointmentActor()
        {
            return this.AppointmentAnswers.Any();
        }

        /// <summary>
        /// Stores the form GetMatterFormId resolves, or null on failure, and succeeds only with a
        /// positive id.
        /// </summary>
        public bool ValidateSelectedClassifications()
        {
            m_FormId = GetMatterFormId();

            return m_FormId.GetValueOrDefault() > 0;
        }

        #endregion

        #region Properties
        private Logger m_logger;

        /// <summary>
        /// The logger is created on first use under the class name and reused afterwards.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null) m_logger = Logger.GetLogger("MatterFormWizardModel");
                return m_logger;
            }
        }
        #endregion
    }
}
