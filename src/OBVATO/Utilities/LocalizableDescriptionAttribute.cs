using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.WPF.ViewModels.Attributes;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;

namespace OBVATO.Utilities
{
	[global::System.AttributeUsage(global::System.AttributeTargets.All, Inherited = false, AllowMultiple = true)]
	public class LocalizableDescriptionAttribute : DescriptionAttribute
	{
		private Type m_resourcesType;
		private bool m_isLocalized = false;
		private readonly string m_resourceKey;

		public LocalizableDescriptionAttribute(string description, Type resourcesType) : base(description)
		{
			m_resourcesType = resourcesType;
			m_resourceKey = description;
		}

		public string GetDescription(CultureInfo cultureInfo)
		{
			// Reads the static ResourceManager property of the resources class, public or not.
			// The description passed to the constructor is used as the resource key.
			var resourceManager = m_resourcesType.InvokeMember("ResourceManager", BindingFlags.GetProperty | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public, null, null, new object[0]) as ResourceManager;
			if (resourceManager == null)
			{
				// Without a resource manager the key text itself serves as the description.
				return DescriptionValue;
			}
			// Can return null when the key is missing for that culture and its fallbacks.
			return resourceManager.GetString(m_resourceKey, cultureInfo);
		}

		public override string Description
		{
			get
			{
				// Lookup runs only once. After that DescriptionValue holds the translated text, so
				// a later change of the resources Culture has no effect here.
				if (!m_isLocalized)
				{
					var resourceManager = m_resourcesType.InvokeMember("ResourceManager", BindingFlags.GetProperty | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public, null, null, new object[0]) as ResourceManager;
					// A null culture lets the ResourceManager use the current UI culture.
					var cultureInfo = m_resourcesType.InvokeMember("Culture", BindingFlags.GetProperty | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public, null, null, new object[0]) as CultureInfo;
					if (resourceManager != null)
					{
						m_isLocalized = true;
						DescriptionValue = resourceManager.GetString(DescriptionValue, cultureInfo);
					}
				}
				return DescriptionValue;
			}
		}
	}

	public static class EnumExtensions
	{
		/// <summary>
		/// Gets the description associated with the given enumeration value.
		/// </summary>
		/// <param name="value">The enumeration value to get a description for.</param>
		/// <returns>Returns a description for the given enumeration value, or the value.ToString() if no description is found.</returns>
		public static string GetLabel(this Enum value)
		{
			var fieldInfo = value.GetType().GetField(value.ToString()); //example: value == CountryCode.Canada, then it wiil find the "value" CountryCode.Canada in the type Enum CountryCode field "Canada"
			if (fieldInfo != null)
			{
				// Only the first DescriptionAttribute counts, and a
				// LocalizableDescriptionAttribute is one too, so its translated Description is
				// used here.
				var descriptionAttribute = fieldInfo.GetCustomAttributes(false).FirstOrDefault(x => x is DescriptionAttribute) as DescriptionAttribute;

				if (descriptionAttribute == null || string.IsNullOrEmpty(descriptionAttribute.Description))
				{
					return value.ToString();
				}

				return descriptionAttribute.Description;
			}
			else
			{
				// Flag combinations or undefined numeric values match no field and give an empty
				// string, not the number.
				return string.Empty;
			}
		}

		public static string GetLabel(this Enum value, string languageCode)
		{
			var fieldInfo = value.GetType().GetField(value.ToString()); //example: value == CountryCode.Canada, then it wiil find the "value" CountryCode.Canada in the type Enum CountryCode field "Canada"
			if (fieldInfo != null)
			{
				var attribute = fieldInfo.GetCustomAttributes(false).FirstOrDefault(x => x is LocalizableDescriptionAttribute) as LocalizableDescriptionAttribute;

				// An unknown languageCode makes the CultureInfo constructor throw, and that
				// exception reaches the caller.
				var descriptionAttribute = attribute != null ? attribute.GetDescription(new CultureInfo(languageCode)) : null;

				if (string.IsNullOrEmpty(descriptionAttribute))
				{
					return value.ToString();
				}

				return descriptionAttribute;
			}
			else
			{
				return string.Empty;
			}
		}
	}
}
