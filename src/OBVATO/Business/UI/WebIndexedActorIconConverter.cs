/*
 * Picks the icon Style for an indexed actor view model from the shared core resource dictionary,
 * so a WPF binding can show it. The actor's type chooses the branch, physical actors are then
 * split by the lawyer flag and by gender, and each branch takes an inactive variant when the
 * actor's end date has passed. Conversion works in one direction only.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using AlvoBex.Client;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// Converter class used to determine an IndexedActor's icon type.
	/// </summary>
	public class WebIndexedActorIconConverter : JCBaseConverter
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public WebIndexedActorIconConverter() : base()
		{
		}

		/// <summary>
		/// Convert source value to target value.
		/// </summary>
		/// <param name="value">Value to convert.</param>
		/// <param name="targetType">Type of target value.</param>
		/// <param name="parameter">Converter parameter.</param>
		/// <param name="culture">Culture information.</param>
		/// <returns>Converted value.</returns>
		public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The type test already rules out null, so the explicit null check adds no separate
			// case.
			if (value != null && value is IndexedActorViewModel)
			{
				IndexedActorViewModel actor = value as IndexedActorViewModel;
				// An actor is inactive once End is set and is not later than the current local
				// time; End equal to now already counts as inactive, and a null End always counts
				// as active.
				bool bInactive = actor.End != null && actor.End <= DateTime.Now;

				if (actor.Type == ActorType.Physical)
				{
					if (actor.IsLawyer)
					{
						// Any gender other than Male, including an unset value, falls through to
						// the female icons.
						if (actor.Gender == Gender.Male)
						{
							if (bInactive)
								return Singleton<JCCoreResource>.Instance.Dictionary["MaleLawyerInactiveIcon"] as Style;
							else
								return Singleton<JCCoreResource>.Instance.Dictionary["MaleLawyerIcon"] as Style;
						}
						else
						{
							if (bInactive)
								return Singleton<JCCoreResource>.Instance.Dictionary["FemaleLawyerInactiveIcon"] as Style;
							else
								return Singleton<JCCoreResource>.Instance.Dictionary["FemaleLawyerIcon"] as Style;
						}
					}
					else
					{
						if (actor.Gender == Gender.Male)
						{
							if (bInactive)
								return Singleton<JCCoreResource>.Instance.Dictionary["MaleActorInactiveIcon"] as Style;
							else
								return Singleton<JCCoreResource>.Instance.Dictionary["MaleActorIcon"] as Style;
						}
						else
						{
							if (bInactive)
								return Singleton<JCCoreResource>.Instance.Dictionary["FemaleActorInactiveIcon"] as Style;
							else
								return Singleton<JCCoreResource>.Instance.Dictionary["FemaleActorIcon"] as Style;
						}
					}
				}
				else if (actor.Type == ActorType.Moral)
				{
					// Moral actors have no gender or lawyer split, only the active or inactive
					// company icon.
					if (bInactive)
						return Singleton<JCCoreResource>.Instance.Dictionary["CompanyInactiveIcon"] as Style;
					else
						return Singleton<JCCoreResource>.Instance.Dictionary["CompanyIcon"] as Style;
				}
				else if (actor.Type == ActorType.Group)
				{
					if (bInactive)
						return Singleton<JCCoreResource>.Instance.Dictionary["CompanyInactiveIcon"] as Style;
					else
						return Singleton<JCCoreResource>.Instance.Dictionary["GroupIcon"] as Style;
				}
			}

			// Null is returned for a null value, a value that is not an IndexedActorViewModel, or
			// an actor type other than Physical, Moral or Group.
			return null;
		}

		/// <summary>
		/// Converter back.
		/// </summary>
		/// <param name="value">Value to convert.</param>
		/// <param name="targetType">Type of target value.</param>
		/// <param name="parameter">Converter parameter.</param>
		/// <param name="culture">Culture information.</param>
		/// <returns>Cnoverted value.</returns>
		public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A two-way binding through this converter throws when the target value is pushed
			// back.
			throw new NotImplementedException("Cannot convert back!");
		}
	}
}
