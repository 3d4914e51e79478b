/*
 * Double animation whose From and To are factors, not absolute values. They multiply the base
 * origin and destination values supplied by the animation system. Each frame eases the clock's
 * progress on a sine curve and interpolates between the two scaled values.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace OBVATO.Core.UI
{
    public class JCRelativeDoubleAnimation : AnimationTimeline
    {

        #region XAML Properties

        /// <summary>
        /// No metadata, so From and To default to 0.0; an unset factor scales its end to zero.
        /// </summary>
        public static readonly DependencyProperty FromProperty = 
            DependencyProperty.Register("From", typeof(double), typeof(JCRelativeDoubleAnimation));
        public double From
        {
            get { return (double)GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        public static readonly DependencyProperty ToProperty = 
            DependencyProperty.Register("To", typeof(double), typeof(JCRelativeDoubleAnimation));
        public double To
        {
            get { return (double)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        #endregion

        #region Public Methods

        public JCRelativeDoubleAnimation()
        {
        }

        public override Type TargetPropertyType
        {
            get
            {
                return typeof(Double);
            }
        }

        /// <summary>
        /// Freezable needs this to create fresh instances when the animation is cloned or frozen.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new JCRelativeDoubleAnimation();
        }

        
        public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
        {
            // Base value 200, From 0.5 and To 1.0 give origin 100 and destination 200.
            double origin = (double)defaultOriginValue * this.From;
            double destination = (double)defaultDestinationValue * this.To;

            System.Windows.Media.Animation.SineEase easing = new System.Windows.Media.Animation.SineEase();
            // SineEase defaults to EaseOut, so progress 0.5 eases to about 0.707; with the numbers
            // above the value is about 170.7.
            double value = easing.Ease(animationClock.CurrentProgress.Value);

            // A NaN base value, such as an unset Width, makes the product NaN, and it is treated
            // as 0.
            if (double.IsNaN(origin))
                origin = 0.0;
            if (double.IsNaN(destination))
                destination = 0.0;


            // Both branches give origin at eased value 0 and destination at 1, whichever end is
            // larger.
            if(origin > destination)
                return ((1.0 - value) * (origin - destination)) + destination;
            
            return (value * (destination - origin)) + origin;
        }
        #endregion

    }
}
