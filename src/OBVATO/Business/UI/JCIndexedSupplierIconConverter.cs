/*
 * Turns an IndexedSupplier into an icon style from the shared core resource dictionary. The style
 * is chosen by actor type, then by lawyer flag and gender, then by whether the actor has ended.
 * Any other value gives null, and converting back always throws.
 */
namespace OBVATO.Business.UI
{
	using System;
	using System.Windows;
	using System.Windows.Resources;
	using OBVATO.Business.Model;
	using OBVATO.Utilities;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.UI;

	public class JCIndexedSupplierIconConverter : JCBaseConverter
	{
		public JCIndexedSupplierIconConverter()
			: base()
		{
		}

		public override object Convert( Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture )
		{
			if ( value != null && value is IndexedSupplier )
			{
				IndexedSupplier data = value as IndexedSupplier;
				// An actor is inactive only when it has an end date that is now or earlier. An end
				// of yesterday gives inactive; an end of tomorrow, or no end at all, gives active.
				bool bIsInactive = data.ActorEnd.HasValue && data.ActorEnd.Value <= DateTime.Now;
				switch ( data.ActorType )
				{
					case ActorType.Physical:
						{
							#region Lawyer
							if ( data.ActorIsLawyer )
							{
								// Any gender other than Male gets the female icons.
								if ( data.ActorGender == Gender.Male )
								{
									if ( bIsInactive )
									{
										return Singleton<JCCoreResource>.Instance.Dictionary["MaleLawyerInactiveIcon"] as Style;
									}
									else
									{
										return Singleton<JCCoreResource>.Instance.Dictionary["MaleLawyerIcon"] as Style;
									}
								}
								else
								{
									if ( bIsInactive )
									{
										return Singleton<JCCoreResource>.Instance.Dictionary["FemaleLawyerInactiveIcon"] as Style;
									}
									else
									{
										return Singleton<JCCoreResource>.Instance.Dictionary["FemaleLawyerIcon"] as Style;
									}
								}
							}

							#endregion Lawyer
							#region Employee
							else
							{
								if ( data.ActorGender == Gender.Male )
								{
									if ( bIsInactive )
									{
										return Singleton<JCCoreResource>.Instance.Dictionary["MaleActorInactiveIcon"] as Style;
									}
									else
									{
										return Singleton<JCCoreResource>.Instance.Dictionary["MaleActorIcon"] as Style;
									}
								}
								else
								{
									if ( bIsInactive )
									{
										return Singleton<JCCoreResource>.Instance.Dictionary["FemaleActorInactiveIcon"] as Style;
									}
									else
									{
										return Singleton<JCCoreResource>.Instance.Dictionary["FemaleActorIcon"] as Style;
									}
								}
							}

							#endregion Employee
						}
					// Every actor type other than Physical shares the company icons. The Physical
					// case returns on every branch, so it never falls through to here.
					default:
						{
							if ( bIsInactive )
							{
								return Singleton<JCCoreResource>.Instance.Dictionary["CompanyInactiveIcon"] as Style;
							}
							else
							{
								return Singleton<JCCoreResource>.Instance.Dictionary["CompanyIcon"] as Style;
							}
						}
				}
			}
			// Reached for null and for any value that is not an IndexedSupplier.
			return null;
		}

		public override Object ConvertBack( Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture )
		{
			throw new NotImplementedException( "Cannot convert back!" );
		}
	}
}
