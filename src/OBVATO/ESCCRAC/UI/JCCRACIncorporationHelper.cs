/*
 * Collects validation messages from an incorporation or a name search into grouped, display-ready
 * strings, and holds the file and corporate-book actions used by the incorporation screens. The
 * error methods read each object's ValidationManager. For every object that has messages they add
 * one string: a heading, then each message on its own line after the shared sub-separator. Only
 * Quebec incorporations are checked. The general checks run first, and the checks on mailing
 * address, activity, establishments and other names are added only when IsWithInitial is set. The
 * file methods ask for a destination through JCJaltetroFileHelper and write PDF data there, while
 * CopyAnnexeToMatter pastes annex files into the matter's document folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Media;

using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Qualificator;
using OBVATO.Core.GED.UI;
using OBVATO.Core.Administration.DataObjects;
using OBVATO.Core.IxdeVex.Corporate;
using OBVATO.Business.UI;

using OBVATO.SYRANOR;
using OBVATO.CRM;
using OBVATO.Core.IxdeVex.UI;
using OBVATO.Core.Utils;
using OBVATO.Core.IxdeVex.DataObjects;
using OBVATO.Core.GED;
using OBVATO.Core.Administration.UI;
using OBVATO.Core.Localisation;




namespace OBVATO.ESCCRAC.UI
{
    public class JCCRACIncorporationHelper
    {
        /// <summary>
        /// Any incorporation that is not a JCCRACQuebecIncorporation, including null, gets an empty
        /// list, so callers can always iterate the result.
        /// </summary>
        public static List<string> GetIncorporationChildErrors(JCCRACIncorporation Incorporation)
        {
            if (Incorporation is JCCRACQuebecIncorporation)
                return GetQCIncorporationChildErrors(Incorporation as JCCRACQuebecIncorporation);
            else
                return new List<string>();
        }

        private static List<string> GetQCIncorporationChildErrors(JCCRACQuebecIncorporation Incorporation)
        {
            List<string> errors = new List<string>();
            // Puts each message on a new line indented by seven spaces and a bullet. For example,
            // heading H with messages a and b becomes "H", newline, "       • a", newline, "
            // • b".
            string subSeparator = Environment.NewLine + "       • ";
            // The call order fixes the group order in the result: dates, corporate name, director
            // limits, entities, then the IsWithInitial groups.
            getErrorWithoutInitial(Incorporation, errors, subSeparator);

            if (Incorporation.IsWithInitial)
                getErrorWithInitial(Incorporation, errors, subSeparator);

            return errors;
        }

        private static void getErrorWithoutInitial(JCCRACQuebecIncorporation Incorporation, List<string> errors, string subSeparator)
        {
            // The incorporation appends its own date messages first, formatted with the same
            // separator.
            Incorporation.getIncorporationDateMsgErrors(errors, subSeparator);
            //CO Name
            List<string> COError = ((REQObject)Incorporation.CorporateName).ValidationManager.GetErrorMessages().ToList();
            if (COError.Count > 0)
            {
                String messages = "";
                messages = SYRANORStrings.CorporateName;
                foreach (string msg in COError)
                {
                    messages = messages + subSeparator + msg.ToString();
                }
                errors.Add(messages);
            }

            //Min Max
            GetMinMaxDirectorErrors(Incorporation, errors, subSeparator);


            List<string> entityValidationManager = new List<string>();
            //entity
            if (Incorporation.NewEntity.Count > 0)
            {
                foreach (REQNewEntity entity in Incorporation.NewEntity)
                {
                    // The list is replaced for each entity, so each group holds only that entity's
                    // own messages. The messages of its property administrator, director and
                    // officer follow, in that order, and null sub-objects are skipped.
                    entityValidationManager = ((REQObject)entity).ValidationManager.GetErrorMessages().ToList();
                    if (entity.AdministratorProperty != null)
                    {
                        List<string> AdminPropertyErrors = ((REQObject)entity.AdministratorProperty).ValidationManager.GetErrorMessages().ToList();
                        entityValidationManager.AddRange(AdminPropertyErrors);
                    }
                    if (entity.Director != null)
                    {
                        List<string> DirectorError = ((REQObject)entity.Director).ValidationManager.GetErrorMessages().ToList();
                        entityValidationManager.AddRange(DirectorError);
                    }
                    if (entity.Officer != null)
                    {
                        List<string> OfficerError = ((REQObject)entity.Officer).ValidationManager.GetErrorMessages().ToList();
                        entityValidationManager.AddRange(OfficerError);
                    }
                    if (entityValidationManager.Count > 0)
                    {
                        String messages = "";
                        // The heading names the entity by its DisplayName, so that several
                        // entities with errors can be told apart.
                        messages = SYRANORStrings.Entity + " - " + ((REQBaseEntity)entity).DisplayName;
                        foreach (string msg in entityValidationManager)
                        {
                            messages = messages + subSeparator + msg.ToString();
                        }
                        errors.Add(messages);
                    }
                }
            }
        }

        private static void getErrorWithInitial(JCCRACQuebecIncorporation Incorporation, List<string> errors, string subSeparator)
        {
            //Mailing address
            List<string> mailingaddressErrors = ((REQObject)Incorporation.MailingAddress).ValidationManager.GetErrorMessages().ToList();
            if (mailingaddressErrors.Count > 0)
            {
                String messages = "";
                messages = SYRANORStrings.MailingAddress;
                foreach (string msg in mailingaddressErrors)
                {
                    messages = messages + subSeparator + msg.ToString();
                }
                errors.Add(messages);
            }
            //activity
            List<string> groupErrors = ((REQObject)Incorporation.Activity).ValidationManager.GetErrorMessages().ToList();
            if (groupErrors.Count > 0)
            {
                String messages = "";
                messages = SYRANORStrings.Activities;
                foreach (string msg in groupErrors)
                {
                    messages = messages + subSeparator + msg.ToString();
                }
                errors.Add(messages);
            }
            List<string> establishErrors = new List<string>();
            if (Incorporation.Establishment.Count > 0)
            {
                foreach (REQBaseEtablishment establishment in Incorporation.Establishment)
                {
                    // Each establishment group joins the establishment's own messages with those
                    // of its Activity and then its Address, under a heading that carries the
                    // establishment's name.
                    establishErrors = ((REQObject)establishment).ValidationManager.GetErrorMessages().ToList();
                    List<string> activityErrors = ((REQObject)establishment.Activity).ValidationManager.GetErrorMessages().ToList();
                    establishErrors.AddRange(activityErrors);
                    List<string> addressErrors = ((REQObject)establishment.Address).ValidationManager.GetErrorMessages().ToList();
                    establishErrors.AddRange(addressErrors);
                    if (establishErrors.Count > 0)
                    {
                        String messages = "";
                        messages = SYRANORStrings.Establishements + " - " + establishment.Name;
                        foreach (string msg in establishErrors)
                        {
                            messages = messages + subSeparator + msg.ToString();
                        }
                        errors.Add(messages);
                    }
                }
            }
            //Other Name
            List<string> otherNamErrors = new List<string>();

            if (Incorporation.OtherNames.Count > 0)
            {
                foreach (JCCRACOtherName otherName in Incorporation.OtherNames)
                {
                    // Each other name is checked on its own, giving one group per name that has
                    // messages, with the name in the heading.
                    otherNamErrors = ((REQObject)otherName).ValidationManager.GetErrorMessages().ToList();

                    if (otherNamErrors.Count > 0)
                    {
                        String messages = "";
                        messages = SYRANORStrings.OtherName + " - " + otherName.Name;
                        foreach (string msg in otherNamErrors)
                        {
                            messages = messages + subSeparator + msg.ToString();
                        }
                        errors.Add(messages);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the limits object by concrete type: MinMaxDirector for Quebec and MinMaxAdmin
        /// for federal. Any other type leaves the list empty and adds nothing. Both cases use the
        /// MinMaxDirector heading.
        /// </summary>
        private static void GetMinMaxDirectorErrors(JCCRACIncorporation Incorporation, List<string> errors, string subSeparator)
        {
            List<string> MinMaxDirectorErrors = new List<string>();
            if (Incorporation is JCCRACQuebecIncorporation)
                MinMaxDirectorErrors = ((REQObject)(Incorporation as JCCRACQuebecIncorporation).MinMaxDirector).ValidationManager.GetErrorMessages().ToList();
            else if (Incorporation is JCCRACFederalIncorporation)
                MinMaxDirectorErrors = ((REQObject)(Incorporation as JCCRACFederalIncorporation).MinMaxAdmin).ValidationManager.GetErrorMessages().ToList();

            if (MinMaxDirectorErrors.Count > 0)
            {
                String messages = "";
                messages = SYRANORStrings.MinMaxDirector;
                foreach (string msg in MinMaxDirectorErrors)
                {
                    messages = messages + subSeparator + msg.ToString();
                }
                errors.Add(messages);
            }
        }

        /// <summary>
        /// Returns one group per name owner that has validation messages, with the owner's name in
        /// the heading. A null or empty NameOwners collection yields an empty list.
        /// </summary>
        public static List<string> GetNameSearchChildErrors(JCCRACNameSearch NameSearch)
        {
            List<string> errors = new List<string>();
            string subSeparator = Environment.NewLine + "       • ";
            if (NameSearch.NameOwners != null && NameSearch.NameOwners.Any())
            {
                foreach (JCCRACNameOwner nameOwner in NameSearch.NameOwners)
                {
                    List<string> owners = ((REQObject)nameOwner).ValidationManager.GetErrorMessages().ToList();
                    if (owners.Count > 0)
                    {
                        String messages = "";
                        messages = SYRANORStrings.NameTxt + " - " + nameOwner.Name;
                        foreach (string msg in owners)
                        {
                            messages = messages + subSeparator + msg.ToString();
                        }
                        errors.Add(messages);
                    }
                }
            }

            return errors;
        }

        /// <summary>
        /// Can return three kinds of result: the written file's physical path on success, null if
        /// opening or writing the file throws, or an empty string when AskNewFile_Matter returns
        /// false. Callers must therefore tell null apart from empty.
        /// </summary>
        public static string GetPathFromNewFile(Context context, string fileName, int matterId ,JCCRACFinalDocument document)
        {
            var file = JCJaltetroFileHelper.GetExistingOrNewFileModel(fileName, context);
            file.Extensions.Add(new FileExtensionFilter("PDF", ".pdf"));
            // A name with no extension, or one ending exactly in lowercase ".pdf", gets the
            // default extension selected. The comparison is case-sensitive, so ".PDF" does not
            // match.
            if (Path.HasExtension(fileName) == false || Path.GetExtension(fileName) == ".pdf")
                file.SelectDefaultExtension();
            if (JCJaltetroFileHelper.AskNewFile_Matter(file, matterId))
            {
                string nomFile = file.PhysicalName;
                try
                {
                    // FileMode.Create replaces any existing file of the same name.
                    using (Stream output = new FileStream(nomFile, FileMode.Create))
                    {
                        // Copies in 32 KB chunks until Read returns 0.
                        byte[] buffer = new byte[32768];
                        // Rewinding is needed because the stream may already have been read; a
                        // stream left at its end would produce an empty file.
                        document.Data.Position = 0;
                        int bytesRead;
                        while ((bytesRead = document.Data.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            output.Write(buffer, 0, bytesRead);
                        }
                    }
                }
                catch
                {
                    return null;
                }
                return nomFile;
            }
            else
            {
                return string.Empty;
            }
        }

        public static void ShowCorporateBookFromActor(MoralActor actor)
        {
            // Builds the actor's edit model, gives its container the IxdeVex image as an icon,
            // then at once runs the corporation info edit command.
            JCEditActorModel fiche = new JCEditActorModel(actor, false, null, true);
            fiche.ContainerManager.ContainerModel.Icon = Singleton<JCCoreResource>.Instance.Dictionary["IxdeVexImageSource"] as ImageSource;
            fiche.CorporationInfoModel.EditCommand.Execute(null);
        }

        /// <summary>
        /// Does nothing when annexes is null or when the matter does not load with Status.Ok.
        /// </summary>
        public static void CopyAnnexeToMatter(IEnumerable<JCCRACAnnexe> annexes, int matterId, Context context)
        {
            if (annexes != null)
            {
                Matter matter = new Matter(matterId);
                JCJaltetroPathBuilder jaltetroPathBuilder = new JCJaltetroPathBuilder(context);
                List<Tuple<string, JaltetroDocumentView>> files = new List<Tuple<string, JaltetroDocumentView>>();


                if (matter.Load() == Status.Ok)
                {
                    var path = jaltetroPathBuilder.GetBusinessObjectPath(matter);

                    // A missing path, or one that is not an existing directory, shows an error and
                    // stops before any annex is copied.
                    if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
                    {
                        JCMsgBox.ShowError("Les annexes n'ont pas été transférés dans le répertoire du dossier (introuvable)");
                        return;
                    }

                    // The store is named after the last segment of the matter's folder path.
                    JaltetroPhysicalStorage store = new JaltetroPhysicalStorage(new DirectoryInfo(path).Name, matter, path);

                    foreach (var annexe in annexes)
                    {
                        var file = annexe.File;
                        // Annexes whose source file is not on disk are skipped without any
                        // message.
                        if (System.IO.File.Exists(file))
                        {
                            JaltetroDocumentView fileView = new JaltetroDocumentView(null, store, context);
                            fileView.Folder = "";
                            fileView.FileType = "pdf";
                            // The target name is the annex type converted to SYRANORAnnexe plus
                            // ".pdf"; for example, a member named X gives X.pdf. Two annexes of
                            // the same type therefore get the same target name.
                            fileView.FileName = ((SYRANORAnnexe)new JCEnumConverter().Convert(annexe.AnnexeType, typeof(SYRANORAnnexe), null, null)).ToString() + ".pdf";
                            files.Add(new Tuple<string, JaltetroDocumentView>(file, fileView));
                        }
                    }
                    if (files.Any())
                    {
                        // All gathered files are pasted in a single call, and only when at least
                        // one was found.
                        store.Paste(files, false);
                    }
                }
            }
        }


        /// <summary>
        /// Loads the actor's CorporationInfo by ActorId and wraps it in an incorporation model with
        /// the toolbar hidden. readOnly becomes IsModeConsultationOnly.
        /// </summary>
        public static JCBusinessObjectModel<OBVATO.Core.Corporate.DataObjects.CorporationInfo> CreateCorpoInfoModel(MoralActor actor, bool readOnly)
        {
            OBVATO.Core.Corporate.DataObjects.CorporationInfo bc = new OBVATO.Core.Corporate.DataObjects.CorporationInfo(actor);
            bc.Load(new OBVATO.Core.Filter.Criterion(CorporateEntities.CorporationInfo, CorporationInfoAttributes.ActorId, actor.Id));

            // Takes the first legal-system string whose SystemId is 0. FirstOrDefault yields null
            // when there is none, and that null is passed on to the model.
            LocalizableString legalSystem = Singleton<LocalizableStringManager>.Instance.GetStringList("corpo_legal_system", null).Where(x => x.SystemId == 0).FirstOrDefault();

            return new JCCorporationInfoIncorporationModel(bc, legalSystem,true, null) { IsModeConsultationOnly = readOnly, ShowToolBarMenu = false };
        }

        /// <summary>
        /// Saves the files one after another. MatterId starts at 0, and after each save whose
        /// storage parent is a Matter it takes that matter's Id, so the next prompt receives it. A
        /// file that is not saved leaves the previous value in place.
        /// </summary>
        public static void SaveFileGED(IEnumerable<Core.ThirdParty.IIncorpoFile> files, Context context)
        {
            int MatterId = 0;
            foreach (var file in files)
            {
                JaltetroSaveAsDocumentView fileView = null;
                fileView = DoSaveFileGED(file, MatterId, context);
                if (fileView is object)
                {
                    if (fileView.Storage.Parent is Matter matter)
                    {
                        MatterId = matter.Id;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the view once AskNewFile_Matter accepts it and the file has been written to its
        /// PhysicalName, or null otherwise. Extensions are handled as in GetPathFromNewFile.
        /// </summary>
        private static JaltetroSaveAsDocumentView DoSaveFileGED(Core.ThirdParty.IIncorpoFile file, int MatterId, Context context)
        {
            var fileView = JCJaltetroFileHelper.GetExistingOrNewFileModel(file.Name, context);
            fileView.Extensions.Add(new FileExtensionFilter("PDF", ".pdf"));
            if (Path.HasExtension(file.Name) == false || Path.GetExtension(file.Name) == ".pdf")
                fileView.SelectDefaultExtension();
            if (JCJaltetroFileHelper.AskNewFile_Matter(fileView, MatterId))
            {
                file.SaveFile(fileView.PhysicalName);
                return fileView;
            }
            return null;
        }
    }
}
