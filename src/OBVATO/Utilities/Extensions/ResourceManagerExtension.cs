using System.Globalization;
using System.Resources;
using System.Windows;

namespace OBVATO.Utilities.Extensions
{
	public static class ResourceManagerExtension
    {
        /// <summary>
        /// Looks up stringKey for the given culture name. Any exception, such as one from an
        /// unknown culture name, yields an empty string. A missing key yields whatever
        /// ResourceManager.GetString returns for it.
        /// </summary>
        public static string GetString(this ResourceManager resManager, string stringKey, string language)
        {
            string returnVal = string.Empty;
            try
            {
                CultureInfo ci = new CultureInfo(language);
                returnVal = resManager.GetString(stringKey, ci);
            }
            catch (System.Exception)
            {
            }

            return returnVal;
        }

        /// <summary>
        /// Copies style2 into style1 in place. The BasedOn chain is merged first, so base setters
        /// and triggers are added before the derived ones. Resources from style2 overwrite equal
        /// keys in style1.
        /// </summary>
        public static void Merge(this Style style1, Style style2)
        {
            // Check if input is valid
            if (style1 == null) throw new System.ArgumentNullException("style1");
            if (style2 == null) throw new System.ArgumentNullException("style2");

            // If the TargetType of style Child is more generic
            // set to it to the TartetType of style Parent.
            if (style1.TargetType.IsAssignableFrom(style2.TargetType))
                style1.TargetType = style2.TargetType;
                
            // If style Child is based on another style
            // the BasedOn two styles
            if (style2.BasedOn != null)
                Merge(style1, style2.BasedOn);

            // Merge the setters.
            foreach (var setter in style2.Setters)
                style1.Setters.Add(setter);

            // Merge the triggers.
            foreach (var trigger in style2.Triggers)
                style1.Triggers.Add(trigger);

            // Merge the resources.
            foreach (var resource in style2.Resources.Keys)
                style1.Resources[resource] = style2.Resources[resource];            
        }
    }
}
