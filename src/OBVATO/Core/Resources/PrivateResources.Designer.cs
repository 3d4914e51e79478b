namespace OBVATO.Core.Resources
{
    /// <summary>
    /// Private data of the core (PrivateResources.resx): data is the key material from which
    /// CorePasswordEncryptor derives the key of the passwords that the program stores.
    /// </summary>
    internal class PrivateResources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal PrivateResources()
        {
        }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("OBVATO.Core.Resources.PrivateResources", typeof(PrivateResources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static byte[] data
        {
            get
            {
                object obj = ResourceManager.GetObject("data", resourceCulture);
                return ((byte[])(obj));
            }
        }
    }
}
