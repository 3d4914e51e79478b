/*
 * Looks up a key for a control name from "name = key" lines in an embedded resource supplied by
 * ControlIdsResource. Each instance holds its own dictionary and loads it on its first Get, so
 * separate instances each parse the resource once.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace OBVATO.Classes
{
    public class ControlIds
    {
        /// <summary>
        /// Control name to key, filled by LoadDictionary and empty until then.
        /// </summary>
        Dictionary<string, string> controlIds;
        /// <summary>
        /// Set only after every line has been added; Get uses it to decide whether to load.
        /// </summary>
        bool loaded;        

        public ControlIds()
        {
            controlIds = new Dictionary<string, string>();
            loaded = false;
        }

        /// <summary>
        /// Splits on Environment.NewLine only, so the resource's line breaks must match the
        /// platform's; other breaks leave lines joined. A second call on the same instance throws
        /// on the first repeated name when the resource has any entries, because entries are added,
        /// not replaced.
        /// </summary>
        public void LoadDictionary()
        {
            string[] lines = ControlIdsResource.ControlIds.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

            foreach(string line in lines)
            {
                if (!line.Trim().StartsWith("//"))
                {
                    // Text before the first '=' becomes the name and text between the first and
                    // second '=' the key, both trimmed: "btnSave = K1" stores btnSave with key K1.
                    // A line with no '=' throws IndexOutOfRangeException at parts[1].
                    string[] parts = line.Split(new char[] { '='});
                    string real = parts[0].Trim();
                    string key = parts[1].Trim();
                    // Add throws ArgumentException on a repeated name; loaded then stays false and
                    // the next Get retries over the entries already added.
                    controlIds.Add(real, key);
                }
            }

            loaded = true;
        }

        /// <summary>
        /// Loads on the first call, then returns the key for the exact name, or null when the name
        /// is not listed.
        /// </summary>
        public string Get(string controlRealName)
        {
            string key = null;

            if (!loaded)
                this.LoadDictionary();

            controlIds.TryGetValue(controlRealName, out key);

            return key;
        }
    }

    /// <summary>
    /// Strongly typed accessor for resource OBVATO.Classes.ControlIdsResource; ControlIds returns
    /// its text, picked by the current UI culture while Culture is null.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ControlIdsResource
    {
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ControlIdsResource()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("OBVATO.Classes.ControlIdsResource", typeof(ControlIdsResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string ControlIds
        {
            get
            {
                return ResourceManager.GetString("ControlIds", resourceCulture);
            }
        }
    }   
}
