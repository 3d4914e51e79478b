/*
 * Picks the icon style for an IndexedActor from the shared resource dictionary. The choice depends
 * on the actor's type, on whether a physical actor is a lawyer, on gender, and on whether the
 * actor has ended. The conversion works one way only, and any value that is not an IndexedActor
 * yields null.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Globalization;
using System.Windows;

namespace OBVATO.Business.UI {
    public class JCIndexedActorIconConverter : JCBaseConverter {

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the JCIndexedActorIconConverter class
        /// </summary>
        public JCIndexedActorIconConverter() {        }

        #endregion

        #region Methods

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value != null && value is IndexedActor) {
                var indexedActor = value as IndexedActor;
                // An actor has ended when its end date is on or before the current local time. For
                // example, an end date earlier today counts as ended, while one tomorrow does not.
                bool isEnded = indexedActor.End != null && indexedActor.End <= DateTime.Now;

                //Actor.
                if (indexedActor.Type == ActorType.Physical) {
                    // A physical actor gets one of eight styles, chosen by lawyer or not, male or
                    // not, and ended or not.
                    if (indexedActor.IsLawyer) {
                        // Any gender other than Male takes the female styles.
                        if (indexedActor.Gender == Gender.Male) {
                            if (isEnded) {
                                // Each lookup is cast with as, so a missing key or a resource that
                                // is not a Style returns null.
                                return Singleton<JCCoreResource>.Instance.Dictionary["MaleLawyerInactiveIcon"] as Style;
                            } else {
                                return Singleton<JCCoreResource>.Instance.Dictionary["MaleLawyerIcon"] as Style;
                            }

                        } else {
                            if (isEnded) {
                                return Singleton<JCCoreResource>.Instance.Dictionary["FemaleLawyerInactiveIcon"] as Style;
                            } else {
                                return Singleton<JCCoreResource>.Instance.Dictionary["FemaleLawyerIcon"] as Style;
                            }
                        }
                    } else {
                        if (indexedActor.Gender == Gender.Male) {
                            if (isEnded) {
                                return Singleton<JCCoreResource>.Instance.Dictionary["MaleActorInactiveIcon"] as Style;
                            } else {
                                return Singleton<JCCoreResource>.Instance.Dictionary["MaleActorIcon"] as Style;
                            }

                        } else {
                            if (isEnded) {
                                return Singleton<JCCoreResource>.Instance.Dictionary["FemaleActorInactiveIcon"] as Style;
                            } else {
                                return Singleton<JCCoreResource>.Instance.Dictionary["FemaleActorIcon"] as Style;
                            }
                        }
                    }

                    //Compagnie.
                } else if (indexedActor.Type == ActorType.Moral) {
                    if (isEnded) {
                        return Singleton<JCCoreResource>.Instance.Dictionary["CompanyInactiveIcon"] as Style;
                    } else {
                        return Singleton<JCCoreResource>.Instance.Dictionary["CompanyIcon"] as Style;
                    }

                    //Group.
                } else if (indexedActor.Type == ActorType.Group) {
                    // An ended group shows the same inactive style as an ended company. Only
                    // active groups get their own icon.
                    if (isEnded) {
                        return Singleton<JCCoreResource>.Instance.Dictionary["CompanyInactiveIcon"] as Style;
                    } else {
                        return Singleton<JCCoreResource>.Instance.Dictionary["GroupIcon"] as Style;
                    }
                }
            }
            // Reached for null, for values that are not an IndexedActor, and for actor types other
            // than Physical, Moral and Group.
            return null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            // Bindings that use this converter must be one-way, because converting back throws.
            throw new NotImplementedException("Cannot convert back!");
        }

        #endregion
    }
}
