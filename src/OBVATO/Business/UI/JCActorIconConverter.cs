/*
 * Picks an icon Style for an Actor. Physical actors are split by a lawyer property and by gender,
 * and all other actors get the company icon. Each icon has an inactive variant, used once the
 * actor's End date has been reached. Styles are returned straight from the resource dictionary. A
 * null or non-Actor value yields null.
 */
using System;
using System.Linq;
using System.Windows;
using System.Globalization;

using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Classes;
using OBVATO.Utilities.Validation;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.UI
{
	public class JCActorIconConverter : JCBaseConverter
	{
		/// <summary>
		///	Contructor
		/// </summary>
		public JCActorIconConverter() : base() {}

		/// <summary>
		///	Convert
		/// </summary>
		/// <returns> Returns the icon style</returns>
		public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if(value != null && value is Actor)
			{
				Actor actor = value as Actor;
				// Compared with local DateTime.Now: an End of yesterday makes the actor inactive,
				// an End of tomorrow does not, and a null End never does.
				bool isInactive = actor.End != null && actor.End <= System.DateTime.Now;
				if(actor is PhysicalActor)
				{
					 
					BusinessObjectProperty prop = actor.Properties.FirstOrDefault(x => x.Definition.SystemId == ActorPropIds.Lawyer);
					// The ternary applies to the whole && test, so a missing property or a null
					// BoolValue counts as not a lawyer.
					bool isLawyer = prop != null && prop.BoolValue.HasValue ? prop.BoolValue.Value : false;

					if(isLawyer)
					{
						// Any gender other than Male, including an unset one, falls through to the
						// female icons.
						if(((PhysicalActor)actor).Gender == Gender.Male)
						{
							if(isInactive)
								return JCCoreResource.Instance.Dictionary["MaleLawyerInactiveIcon"] as Style;
							else
								return JCCoreResource.Instance.Dictionary["MaleLawyerIcon"] as Style;
						}
						else
						{
							if(isInactive)
								return JCCoreResource.Instance.Dictionary["FemaleLawyerInactiveIcon"] as Style;
							else
								return JCCoreResource.Instance.Dictionary["FemaleLawyerIcon"] as Style;
						}
					}
					else
					{
						if(((PhysicalActor)actor).Gender == Gender.Male)
						{
							if(isInactive)
								return JCCoreResource.Instance.Dictionary["MaleActorInactiveIcon"] as Style;
							else
								return JCCoreResource.Instance.Dictionary["MaleActorIcon"] as Style;
						}
						else
						{
							if(isInactive)
								return JCCoreResource.Instance.Dictionary["FemaleActorInactiveIcon"] as Style;
							else
								return JCCoreResource.Instance.Dictionary["FemaleActorIcon"] as Style;
						}
					}
				}
				else
				{
					// Every Actor that is not a PhysicalActor gets a company icon.
					if(isInactive)
						return JCCoreResource.Instance.Dictionary["CompanyInactiveIcon"] as Style;
					else
						return JCCoreResource.Instance.Dictionary["CompanyIcon"] as Style;
				}
			}					
			return null;
		}


		/// <summary>
		///	Convert backs
		/// </summary>
		/// <returns> Nothing</returns>
		public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException("Cannot convert back!");
		}
	}
}
