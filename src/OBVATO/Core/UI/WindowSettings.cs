using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// The settings of a view's window, saved with the view's other UI settings under c_Name.
	/// </summary>
	public class WindowSettings : UISettings, IRegister
	{
		public const string c_Name = "WindowSetting";

		public WindowSettings()
			: base(c_Name)
		{
		}

		/// <summary>
		/// Maps c_Name to a factory for new empty instances.
		/// </summary>
		public void Register()
		{
			Singleton<UISettingCreators>.Instance.Register(c_Name, () => new WindowSettings());
		}
	}
}
