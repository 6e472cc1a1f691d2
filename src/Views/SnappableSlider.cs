/*
 * Snaps Value to StepCount equal steps between Minimum and Maximum whenever Value or StepCount
 * changes; a count of zero or less leaves the slider free.
 */
using Xamarin.Forms;

namespace Tricycle.UI.Views
{
    public class SnappableSlider : Slider
    {
        public static readonly BindableProperty StepCountProperty = BindableProperty.Create(
            nameof(StepCount), typeof(int), typeof(SnappableSlider), propertyChanged: (b, o, n) => ((SnappableSlider)b).Snap());

        public SnappableSlider()
        {
            ValueChanged += (sender, args) => Snap();
        }

        public int StepCount
        {
            get => (int)GetValue(StepCountProperty);
            set => SetValue(StepCountProperty, value);
        }

        void Snap()
        {
            if (StepCount > 0)
            {
                var step = (Maximum - Minimum) / StepCount;

                // With range 0–10 and 4 steps the step is 2.5; a value of 6.3 is 2.52 steps, which
                // rounds to 3 and gives 7.5.
                Value = Minimum + Math.Round((Value - Minimum) / step, MidpointRounding.AwayFromZero) * step;
            }
        }
    }
}
