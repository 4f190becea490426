/*
 * Animates a Brush-typed property between two brushes. From and To override the origin and
 * destination that the animation system passes in. At progress 0 and 1 the brushes themselves are
 * returned. In between, a VisualBrush over a one-by-one Border stacks the destination on the
 * origin, with the eased progress as its opacity.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace DorteTia.ClientSetup.Tools.Animations
{
    public class BrushAnimation : AnimationTimeline
    {
        /// <summary>
        /// When From is null, the origin value supplied by the animation system is used instead; To
        /// does the same for the destination.
        /// </summary>
        public static readonly DependencyProperty FromProperty = DependencyProperty.Register(nameof(From), typeof(Brush), typeof(BrushAnimation));
        public Brush From
        {
            get => (Brush)GetValue(FromProperty);
            set => SetValue(FromProperty, value);
        }


        public static readonly DependencyProperty ToProperty = DependencyProperty.Register(nameof(To), typeof(Brush), typeof(BrushAnimation));
        public Brush To
        {
            get => (Brush)GetValue(ToProperty);
            set => SetValue(ToProperty, value);
        }


        /// <summary>
        /// Optional; when null, the raw clock progress becomes the opacity directly.
        /// </summary>
        public static readonly DependencyProperty EasingFunctionProperty = DependencyProperty.Register(nameof(EasingFunction), typeof(IEasingFunction), typeof(BrushAnimation));
        public IEasingFunction EasingFunction
        {
            get => (IEasingFunction)GetValue(EasingFunctionProperty);
            set => SetValue(EasingFunctionProperty, value);
        }

        #region Implement AnimationTimeline

        /// <summary>
        /// Casts both defaults to Brush, so a value that is not a Brush arrives as null.
        /// </summary>
        public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
            => GetCurrentValue(defaultOriginValue as Brush, defaultDestinationValue as Brush, animationClock);

        public object GetCurrentValue(Brush defaultOriginValue, Brush defaultDestinationValue, AnimationClock animationClock)
        {
            // CurrentProgress has no value when the clock is not active; a transparent brush is
            // returned then.
            if (!animationClock.CurrentProgress.HasValue)
                return Brushes.Transparent;

            defaultOriginValue = From ?? defaultOriginValue;
            defaultDestinationValue = To ?? defaultDestinationValue;

            // The end points return the plain brushes instead of building a VisualBrush.
            if (animationClock.CurrentProgress.Value == 0)
                return defaultOriginValue;

            if (animationClock.CurrentProgress.Value == 1)
                return defaultDestinationValue;

            // Blends by drawing the destination over the origin with opacity equal to the eased
            // progress; e.g. at 0.25 without easing the destination shows at 25% over the origin.
            return new VisualBrush(new Border
            {
                Width = 1,
                Height = 1,
                Background = defaultOriginValue,
                Child = new Border
                {
                    Background = defaultDestinationValue,
                    Opacity = EasingFunction?.Ease(animationClock.CurrentProgress.Value) ?? animationClock.CurrentProgress.Value
                }
            });

        }

        /// <summary>
        /// Freezable needs this factory so WPF can clone the animation.
        /// </summary>
        protected override Freezable CreateInstanceCore() => new BrushAnimation();
        public override Type TargetPropertyType => typeof(Brush);

        #endregion
    }
}
