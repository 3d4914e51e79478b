/*
 * Picks the icon style for a call participant in a binding. An Actor value is passed on to
 * JCActorIconConverter, and any other value, null included, gets the MaleLawyerIcon style from the
 * shared resource dictionary. Only one-way bindings work, since ConvertBack throws.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;

namespace OBVATO.Business.UI
{
	public class JCBCCallParticipantIconConverter : JCBaseConverter
	{
		#region Constructeur

		public JCBCCallParticipantIconConverter() { }

		#endregion

		#region Implementation of the IValueConverter interface

		public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			Actor actor = value as Actor;
			if(actor != null)
				return new JCActorIconConverter().Convert(actor, null, null, null);
			else
				return Singleton<JCCoreResource>.Instance.Dictionary["MaleLawyerIcon"] as Style;

		}

		public override object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException("Cannot convert back!");
		}

		#endregion
	}
}
