/*
 * Maps .NET types to integer class ids read from an embedded text resource, and keeps a separate
 * in-memory table of child-to-parent id links. The name table is parsed on first access through
 * the ClassNameIds property from the text that ClassIdsResource exposes, and Get, GetInfo and
 * GetClassName all read it. Parent links exist only after RegisterParent has been called for a
 * pair of types, so GetParentId and GetDerivedClassIds find nothing before that. Types absent from
 * the table get id -1 from Get.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace OBVATO.Classes
{
    public class ClassIds
    {
        /// <summary>
        /// Looks the type up by full name and returns its id, or -1 when the name is not in the
        /// table.
        /// </summary>
        public static int Get(Type objectType)
        {
            string classFullType    = objectType.FullName;
            int classIdResult       = -1;

            //Returns only the class name if is a generic type without the prefix info.
            if (objectType.IsGenericType)
                classFullType = objectType.GenericTypeArguments[0].FullName;

            // For a generic type the lookup uses its first type argument, so List<string> resolves
            // to whatever id is listed for System.String; a name not in the table keeps the -1
            // result.
            if (ClassNameIds.ContainsKey(classFullType))
                classIdResult = ClassNameIds[classFullType].Id;

            return classIdResult;
        }

        /// <summary>
        /// A type not in the table gives -1 from Get, which then finds a parent only if a link for
        /// -1 was stored; otherwise the result is null.
        /// </summary>
        public static int? GetParentId(Type objectType)
        {
            return ClassIds.GetParentId(ClassIds.Get(objectType));
        }

        /// <summary>
        /// Returns the parent id stored by RegisterParent for this class id, or null when no link
        /// exists.
        /// </summary>
        public static int? GetParentId(int classId)
        {
            if (s_ParentIds.TryGetValue(classId, out int parentId))
                return parentId;

            return null;
        }

        /// <summary>
        /// Stores the link by class id in s_ParentIds; registering the same child again replaces
        /// its earlier parent, so each child keeps at most one parent.
        /// </summary>
        public static void RegisterParent(Type childType, Type parentType)
        {
            int childId  = ClassIds.Get(childType);
            int parentId = ClassIds.Get(parentType);

            if (childId != 0 && parentId != 0)
                s_ParentIds[childId] = parentId;
        }

        public static int[] GetDerivedClassIds(Type parentType, bool includeParentId = true)
        {
            return ClassIds.GetDerivedClassIds(ClassIds.Get(parentType), includeParentId);
        }

        /// <summary>
        /// Collects the parent id (unless excluded) plus every id registered directly under it.
        /// Only one level is followed: with B registered under A and C under B, asking for A yields
        /// A and B but not C. The HashSet keeps each id once.
        /// </summary>
        public static int[] GetDerivedClassIds(int parentClassId, bool includeParentId = true)
        {
            HashSet<int> ids = new HashSet<int>();

            if (includeParentId)
                ids.Add(parentClassId);

            foreach (KeyValuePair<int, int> kvp in s_ParentIds.Where(x => x.Value == parentClassId))
                ids.Add(kvp.Key);

            // ToArray on a HashSet gives the ids in no promised order.
            return ids.ToArray();
        }

        /// <summary>
        /// Reverse lookup by scanning every entry for a matching Id, one full pass per call. If
        /// several names share the id, the one returned depends on dictionary enumeration order; no
        /// match gives an empty string.
        /// </summary>
        public static string GetClassName(int classId)
        {
            if (ClassNameIds == null || ClassNameIds.Count == 0)
                return string.Empty;

            // With no match FirstOrDefault yields a default pair whose Key is null, which the next
            // test turns into the empty-string result.
            var c = ClassNameIds.FirstOrDefault(x => x.Value.Id == classId);
            if (!string.IsNullOrEmpty(c.Key))
                return c.Key;

            return string.Empty;
        }

        /// <summary>
        /// Unlike Get, this does not unwrap generic types, so a generic type finds an entry only
        /// when its own full name is listed; otherwise the result is null.
        /// </summary>
        internal static ClassId GetInfo(Type objectType)
        {
            string      classFullType   = objectType.FullName;
            ClassId     classIdResult   = null;

            if (ClassNameIds.ContainsKey(classFullType))
                classIdResult = ClassNameIds[classFullType];

            return classIdResult;
        }

        /// <summary>
        /// Line endings are normalised to "\n" and blank lines dropped; each remaining line is
        /// trimmed, lines starting with "//" are skipped, and the rest are split on spaces or tabs.
        /// </summary>
        private static void FillClassIds()
        {
            Dictionary<string, ClassId> classNameIds = new Dictionary<string, ClassId>();
            string[] Rows = ClassIdsResource.ClassIds.Replace("\r\n", "\n").Replace("\r", "\n").Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            int iCount = 1;
            foreach (var row in Rows)
            {
                string sRows = row.Trim();
                if (!sRows.StartsWith("//"))
                {
                    // Column 0 is the full type name and column 1 the id; a line with a single
                    // column throws IndexOutOfRangeException at columns[1].
                    string[] columns = sRows.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    int id = 0;
                    // TryParse leaves id at 0 when column 1 is not a number, so such a row is
                    // stored with id 0 rather than rejected.
                    int.TryParse(columns[1].Trim(), out id);

                    bool isDuplicated = false;
                    // An optional third column of exactly "+" sets IsDuplicated: the row "A.B 12
                    // +" yields name A.B, Id 12, IsDuplicated true, while "A.B 12" gives false.
                    if (columns.Length == 3 && columns[2] == "+")
                    {
                        isDuplicated = true;
                    }
                    // Dictionary.Add throws ArgumentException when the same type name appears on
                    // two rows, which aborts the whole load.
                    classNameIds.Add(columns[0].Trim(), new ClassId(id, isDuplicated));
                }
                iCount++;
            }

            // The table is built in a local and published in one assignment, so a load that throws
            // leaves the field null and the next access tries again.
            s_classNameIds   = classNameIds;
        }

        /// <summary>
        /// Loads the table on first access with double-checked locking: the second null test inside
        /// the lock stops a thread that waited on the lock from parsing the resource again.
        /// </summary>
        private static Dictionary<string, ClassId> ClassNameIds
        {
            get
            {
                if (s_classNameIds == null)
                {
                    lock (m_LoadLock)
                    {
                        if (s_classNameIds == null)
                        {
                            FillClassIds();
                        }
                    }
                }

                return s_classNameIds;
            }
        }

        private static object                       m_LoadLock      = new object();
        private static Dictionary<string, ClassId>  s_classNameIds  = null;
        /// <summary>
        /// Child class id to parent class id, filled only by RegisterParent and empty at start.
        /// </summary>
        private static Dictionary<int, int>         s_ParentIds     = new Dictionary<int, int>();
    }

    /// <summary>
    /// Table entry holding a class id and the flag set by the resource row's optional "+" column.
    /// </summary>
    internal class ClassId
    {
        public ClassId(int id, bool isDuplicated)
        {
            Id = id;
            IsDuplicated = isDuplicated;
        }

        public int Id { get; set; }
        public bool IsDuplicated { get; set; }
    }

    /// <summary>
    /// Strongly typed accessor for the embedded resource OBVATO.Classes.ClassIdsResource; its
    /// ClassIds property returns the text that FillClassIds parses.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ClassIdsResource
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ClassIdsResource()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // The ResourceManager is created on first use and then reused.
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("OBVATO.Classes.ClassIdsResource", typeof(ClassIdsResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Culture stays null unless set, and ResourceManager.GetString then picks the resource
        /// text by the current UI culture.
        /// </summary>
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

        internal static string ClassIds
        {
            get
            {
                return ResourceManager.GetString("ClassIds", resourceCulture);
            }
        }
    }
}
