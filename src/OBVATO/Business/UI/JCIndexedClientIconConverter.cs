namespace OBVATO.Business.UI
{
	using System;
	using System.Windows;
	using OBVATO.Utilities;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.UI;

	/// <summary>
	/// Maps an IndexedClient to the icon style of its actor (as JCIndexedSupplierIconConverter does
	/// for a supplier): lawyer or person by gender, company otherwise, inactive once the actor's end
	/// date is reached; any other value gives null.
	/// </summary>
	public class JCIndexedClientIconConverter : JCBaseConverter
	{
		public JCIndexedClientIconConverter()
			: base()
		{
		}

		public override object Convert( Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture )
		{
			IndexedClient data = value as IndexedClient;
			if ( data == null )
			{
				return null;
			}

			string suffix = data.ActorEnd.HasValue && data.ActorEnd.Value <= DateTime.Now ? "InactiveIcon" : "Icon";
			string key;
			if ( data.ActorType == ActorType.Physical )
			{
				// Only Gender.Male takes the male icon; any other gender, unset included, the female one.
				key = ( data.ActorGender == Gender.Male ? "Male" : "Female" ) + ( data.ActorIsLawyer ? "Lawyer" : "Actor" );
			}
			else
			{
				key = "Company";
			}

			return Singleton<JCCoreResource>.Instance.Dictionary[key + suffix] as Style;
		}

		public override Object ConvertBack( Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture )
		{
			throw new NotImplementedException( "Cannot convert back!" );
		}
	}
}
