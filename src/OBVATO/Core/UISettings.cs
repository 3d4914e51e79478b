using OBVATO.Utilities;

namespace OBVATO.Core
{
    /// <summary>
    /// A named piece of a view's settings, saved as JSON with the user's settings. The name is
    /// written with the rest, so JsonUISettingsConverter rebuilds the registered subclass from it.
    /// </summary>
    public abstract class UISettings : JCBaseModel
    {
        private readonly string m_Name;

        protected UISettings(string name)
        {
            m_Name = name;
        }

        public string Name
        {
            get { return m_Name; }
        }
    }
}
