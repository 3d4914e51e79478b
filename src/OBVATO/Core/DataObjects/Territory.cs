/*
 * Abstract territory whose name is stored as an integer id in its attributes and turned into a
 * localizable string by the subclass on first read. Validation and display both use that lazily
 * loaded name, along with a plain abbreviation attribute.
 */
#region Namespace Declarations

using OBVATO.Core.DataAccess;

#endregion

namespace OBVATO.Core.DataObjects
{
    public abstract class Territory : BusinessObject
    {
        #region Private variables

        private LocalizableString m_name;

        #endregion


        /// <summary>
        /// Called only from the Name getter, with the id read from the Name attribute.
        /// </summary>
        protected abstract LocalizableString GetName(int nameId);

        #region Constructors
        public Territory(Context context) : base(context) { }
        public Territory(int internalId, Context context) : base(internalId, context) { }
        public Territory(JCAttributeCollection attributes, Context context) : base(attributes, context) { }
        #endregion

        public override bool IsValid()
        {
            if (this.Name == null) { return false; }
            if (string.IsNullOrEmpty(this.Abbreviation)) { return false; }
            return base.IsValid();
        }

        public override string ToString()
        {
            return this.Name == null ? string.Empty : this.Name.Value;
        }

        #region Properties
        public LocalizableString Name { 
            get
            {
                // Resolution runs only while m_name is null; a null Name attribute makes the
                // getter return null, so IsValid fails and ToString returns empty.
                if (this.m_name == null && this.Attributes[TerritoryAttributes.Name] != null)
                {
                    this.m_name = this.GetName((int)this.Attributes[TerritoryAttributes.Name]);
                }
                return this.m_name;
            } 
            set
            {
                SetAttribute(TerritoryAttributes.Name, value, ref m_name, "Name", false);
            } 
        }
        public string Abbreviation { 
            get
            {
                // The cast requires the Abbreviation attribute to hold a string or null.
                return (string)Attributes[TerritoryAttributes.Abbreviation];
            } 
            set
            {
                SetAttribute(TerritoryAttributes.Abbreviation, value, "Abbreviation");
            } 
        }
        #endregion
    }
}
