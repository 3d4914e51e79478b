using System;

namespace AlvoBex.Client
{
    /// <summary>
    /// Names the bookmark of the API documentation that describes a view model of the web service.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum, AllowMultiple = false, Inherited = false)]
    public class JCDocBookmarkAttribute : Attribute
    {
        public JCDocBookmarkAttribute(string bookmark)
        {
            Bookmark = bookmark;
        }

        public string Bookmark { get; private set; }
    }
}
