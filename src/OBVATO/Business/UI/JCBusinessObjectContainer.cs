using System.Windows.Controls;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// Hosts the control of a part of a business object (its content) under the object's model as
	/// DataContext, so the content's own bindings can reach the object around it.
	/// </summary>
	public class JCBusinessObjectContainer : ContentControl
	{
	}
}
