namespace OBVATO.Core.Resources
{
    /// <summary>
    /// Data files of the core (CoreResources.resx): holidays is the list of the Quebec statutory
    /// holidays that HolidayCollection.ImportFromCSV reads (a header of HolidayAttributes names,
    /// then one holiday a line, fields separated by ';').
    /// </summary>
    public class CoreResources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal CoreResources()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("OBVATO.Core.Resources.CoreResources", typeof(CoreResources).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string holidays
        {
            get { return ResourceManager.GetString("holidays", resourceCulture); }
        }
    }
}
