/*
 * Fetches merge data for document fusion from the fusion-word endpoints and caches it by code.
 * Refs is shared state: SetRef, SetRepeaterData and ApplyChoiceAnswer add or change the selected
 * objects, and RemoveRef and UnsetRepeaterData drop them. Every later request sends the current
 * Refs, so refs must be set before a Load or Fusion call that depends on them. Each Load method
 * merges its reply into a dictionary that lives as long as the loader, overwriting returned keys
 * and keeping the rest. With the client disconnected, no request is sent and the Fusion methods
 * return an empty string.
 */
using OBVATO.Core.DataObjects;
using OBVATO.AuthenticationApi.Client;
using OBVATO.Core.BusinessMgmt;
using OBVATO.Core;
using OBVATO.Classes;
using OBVATO.Utilities;
using OBVATO.WebApi.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using OBVATO.DataContracts;
using OBVATO.Utilities.Converters;
using Newtonsoft.Json;
using WebResult = OBVATO.WebApi.Client.ApiResponse;

namespace AlvoBex.Client
{
    public class FieldLoaderWeb90
    {
        private Dictionary<string, string> m_Fields;
        private Dictionary<string, QuestionViewModel> m_Questions;
        private Dictionary<string, ContentBaseViewModel> m_Blocs;
        private Dictionary<string, string> m_Accords;
        private Dictionary<string, IEnumerable<FusionRepeaterViewModel>> m_Repeaters;
        private List<FusionWordRef> m_Refs;

        public FieldLoaderWeb90(AlvoBexClient api)
        {
            this.Api = api;
        }

        public AlvoBexClient Api { get; private set; }

        public string WizardLabel { get; set; }

        public Dictionary<string, string> Fields
        {
            get
            {
                // Created on first read with an OrdinalIgnoreCase comparer, so "Name" and "NAME"
                // share one entry; Blocs uses the same comparer.
                if (this.m_Fields == null)
                    this.m_Fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                return this.m_Fields;
            }
        }

        public Dictionary<string, QuestionViewModel> Questions
        {
            get
            {
                // Questions and Repeaters use the default case-sensitive comparer; LoadQuestions
                // and LoadFusionRepeaters store upper-cased keys instead, so look them up with
                // upper-case codes.
                if (this.m_Questions == null)
                    this.m_Questions = new Dictionary<string, QuestionViewModel>();
                return this.m_Questions;
            }
        }

        public Dictionary<string, ContentBaseViewModel> Blocs
        {
            get
            {
                if (this.m_Blocs == null)
                    this.m_Blocs = new Dictionary<string, ContentBaseViewModel>(StringComparer.OrdinalIgnoreCase);
                return this.m_Blocs;
            }
        }

        public Dictionary<string, string> Accords
        {
            get
            {
                // Case-sensitive, and keys are stored exactly as the server returns them.
                if (this.m_Accords == null)
                    this.m_Accords = new Dictionary<string, string>();
                return this.m_Accords;
            }
        }

        public Dictionary<string, IEnumerable<FusionRepeaterViewModel>> Repeaters
        {
            get
            {
                if (this.m_Repeaters == null)
                    this.m_Repeaters = new Dictionary<string, IEnumerable<FusionRepeaterViewModel>>();
                return this.m_Repeaters;
            }
        }

        public List<FusionWordRef> Refs
        {
            get
            {
                // Each outgoing request is given this same list instance as its Refs, so the
                // list's contents at call time decide which objects the server resolves codes
                // against.
                if (this.m_Refs == null)
                    this.m_Refs = new List<FusionWordRef>();
                return this.m_Refs;
            }
        }

        public void SetRepeaterData(FusionRepeaterViewModel repeaterData)
        {
            // Every code in a group's GroupCode array becomes its own ref with that group's class
            // id, object id and metadata indexes; groups with no codes add nothing.
            if (repeaterData.Groups != null)
            {
                foreach (FusionRepeaterGroupViewModel groupData in repeaterData.Groups)
                {
                    if (groupData.GroupCode != null)
                    {
                        foreach (string groupCode in groupData.GroupCode)
                        {
                            this.SetRef(groupCode, groupData.ObjectClassId, groupData.ObjectId, groupData.MetaDataIndexes);
                        }
                    }
                }
            }
        }

        public void UnsetRepeaterData(FusionRepeaterViewModel repeaterData)
        {
            if (repeaterData.Groups != null)
            {
                foreach (FusionRepeaterGroupViewModel groupData in repeaterData.Groups)
                {
                    if (groupData.GroupCode != null)
                    {
                        // Removes by group code only, so refs with these codes are dropped
                        // whatever their class id.
                        this.RemoveRef(groupData.GroupCode);
                    }
                }
            }
        }

        /// <summary>
        /// Set the reference to the object (actor or matter or task, etc) that is currently selected
        /// </summary>
        /// <param name="groupCode"></param>
        /// <param name="classId"></param>
        /// <param name="id"></param>
        /// <param name="metaDataIndexes"></param>
        public void SetRef(string groupCode, int classId, int id, int[] metaDataIndexes = null)
        {
            // A ref matches on both GroupCode and ClassId. With a classId of 0 or more, the match
            // is updated in place: SetRef("PER", 5, 12) then SetRef("PER", 5, 40) leaves one ref
            // with Id 40. A negative classId, or no match, always appends, so two SetRef("PER",
            // -1, 12) calls give two entries.
            FusionWordRef existingRef = this.Refs.FirstOrDefault(x => x.GroupCode == groupCode && x.ClassId == classId);
            if (existingRef != null && classId >= 0)
            {
                existingRef.Id = id;
                existingRef.MetaDataIndexes = metaDataIndexes;
            }
            else
            {
                this.Refs.Add(new FusionWordRef() { GroupCode = groupCode, ClassId = classId, Id = id, MetaDataIndexes = metaDataIndexes });
            }
        }

        public void RemoveRef(params string[] groupCodes)
        {
            // ToList runs first so that removing from Refs below does not disturb the Where query
            // while it still enumerates; each ref whose GroupCode is listed is removed, duplicates
            // included.
            List<FusionWordRef> refsToRemove = this.Refs.Where(x => groupCodes.Contains(x.GroupCode)).ToList();
            if (refsToRemove.Any())
            {
                foreach (FusionWordRef refToRemove in refsToRemove)
                {
                    this.Refs.Remove(refToRemove);
                }
            }
        }

        public void LoadFields(IEnumerable<string> codes)
        {
            if (this.Api.IsConnected())
            {
                FusionWordForm request = new FusionWordForm();
                request.Refs = this.Refs;
                request.Codes = codes;

                JsonRequest r = new JsonRequest("api/fusion-word/get-fields", JsonConvert.SerializeObject(request));
                WebResult result = this.Api.Post(r, false);
                // The body is read as a JSON object of code to value; each returned code
                // overwrites any earlier value, and codes not returned keep what earlier calls
                // stored.
                Dictionary<string, string> fields = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(result.Body);
                foreach (var kvp in fields)
                {
                    this.Fields[kvp.Key] = kvp.Value;
                }
            }
        }

        public void LoadQuestions(IEnumerable<string> codes)
        {
            if (this.Api.IsConnected())
            {
                FusionWordForm request = new FusionWordForm();
                request.Refs = this.Refs;
                request.Codes = codes;

                JsonRequest r = new JsonRequest("api/fusion-word/get-questions", JsonConvert.SerializeObject(request));
                WebResult result = this.Api.Post(r, false);
                Dictionary<string, QuestionViewModel> fields = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, QuestionViewModel>>(result.Body, new QuestionViewModelDictionaryConverter());
                foreach (var kvp in fields)
                {
                    // Each question gets the current WizardLabel before it is cached, so set
                    // WizardLabel before calling; later label changes do not reach questions
                    // already loaded.
                    kvp.Value.WizardLabel = this.WizardLabel;
                    this.Questions[kvp.Key.ToUpper()] = kvp.Value;
                }
            }
        }

        public void LoadBlocs(IEnumerable<string> codes)
        {
            if (this.Api.IsConnected())
            {
                FusionWordForm request = new FusionWordForm();
                request.Refs = this.Refs;
                request.Codes = codes;

                JsonRequest r = new JsonRequest("api/fusion-word/get-blocs", JsonConvert.SerializeObject(request));
                WebResult result = this.Api.Post(r, false);
                Dictionary<string, ContentBaseViewModel> fields = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, ContentBaseViewModel>>(result.Body, new ContentBaseViewModelDictionaryConverter());
                foreach (var kvp in fields)
                {
                    this.Blocs[kvp.Key] = kvp.Value;
                }
            }
        }

        public void LoadAccords(IEnumerable<Tuple<string, string>> values)
        {
            if (this.Api.IsConnected())
            {
                FusionWordForm request = new FusionWordForm();
                request.Refs = this.Refs;
                // Sends pairs in the Accords field instead of Codes. The reply is a list of pairs:
                // the first item becomes the key and the second the value, and the last pair wins
                // when a key repeats.
                request.Accords = values;

                JsonRequest r = new JsonRequest("api/fusion-word/get-accords", JsonConvert.SerializeObject(request));
                WebResult result = this.Api.Post(r, false);
                IEnumerable<Tuple<string, string>> accords = Newtonsoft.Json.JsonConvert.DeserializeObject<IEnumerable<Tuple<string, string>>>(result.Body);
                foreach (var item in accords)
                {
                    this.Accords[item.Item1] = item.Item2;
                }
            }
        }

        public void LoadFusionRepeaters(IEnumerable<string> codes)
        {
            if (this.Api.IsConnected())
            {
                FusionWordForm request = new FusionWordForm();
                request.Refs = this.Refs;
                request.Codes = codes;

                JsonRequest r = new JsonRequest("api/fusion-word/get-repeaters", JsonConvert.SerializeObject(request));
                WebResult result = this.Api.Post(r, false);
                Dictionary<string, IEnumerable<FusionRepeaterViewModel>> fields = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, IEnumerable<FusionRepeaterViewModel>>>(result.Body);
                foreach (var kvp in fields)
                {
                    // ToUpper uses the current culture, so keys are upper-cased by that culture's
                    // casing rules.
                    this.Repeaters[kvp.Key.ToUpper()] = kvp.Value;
                }
            }
        }

        public string FusionText(string text)
        {
            if (this.Api.IsConnected())
            {
                FusionWordForm request = new FusionWordForm();
                request.Refs = this.Refs;
                request.TextToFuse = text;

                JsonRequest r = new JsonRequest("api/fusion-word/fuse-text", JsonConvert.SerializeObject(request));
                WebResult result = this.Api.Post(r, false);
                // The body is a JSON string literal, so it is deserialized to remove the quotes
                // and escapes rather than returned raw.
                return JsonConvert.DeserializeObject<string>(result.Body);
            }
            return string.Empty;
        }

        public string FusionFlowDocument(string xaml)
        {
            if (this.Api.IsConnected())
            {
                FusionWordForm request = new FusionWordForm();
                request.Refs = this.Refs;
                request.TextToFuse = xaml;

                JsonRequest r = new JsonRequest("api/fusion-word/fuse-flow-document", JsonConvert.SerializeObject(request));
                WebResult result = this.Api.Post(r, false);
                // Same exchange as FusionText, but sends XAML in TextToFuse to the
                // fuse-flow-document endpoint.
                return JsonConvert.DeserializeObject<string>(result.Body);
            }
            return string.Empty;
        }

        public void ApplyChoiceAnswer(string answer)
        {
            // The five choice codes are cleared before parsing, so an empty or malformed answer
            // still leaves none of them selected.
            this.RemoveRef("ADM", "DIR", "SHR", "PER", "CRA");
            if (!string.IsNullOrEmpty(answer))
            {
                // Example: "[PER:x:42]" trims to "PER:x:42" and splits into PER, x and 42; only
                // the first and third parts are used, and any count other than three parts is
                // ignored.
                var split = answer.TrimStart(' ', '[').TrimEnd(' ', ']').Split(':');
                if (split.Length == 3)
                {
                    int classId = 0;
                    // An unknown first part leaves classId at 0, and the ref is still set with
                    // that class id.
                    switch (split[0])
                    {
                        case "ADM":
                        case "DIR":
                        case "SHR":
                        case "CRA":
                            classId = ClassIds.Get(typeof(CorpoActor));
                            break;
                        case "PER":
                            classId = ClassIds.Get(typeof(Actor));
                            break;
                    }
                    // Convert.ToInt32 throws FormatException when the third part is not a number;
                    // because the five known codes were just removed, SetRef always adds a fresh
                    // ref for them.
                    SetRef(split[0], classId, Convert.ToInt32(split[2]), null);
                }
            }
        }
    }
}
