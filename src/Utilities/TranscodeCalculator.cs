/*
 * Pure size arithmetic for cropping and scaling, rounding every result down to a multiple of the
 * divisor.
 */
using Tricycle.Models;

namespace Tricycle.Utilities
{
    public interface ITranscodeCalculator
    {
        CropParameters CalculateCropParameters(CropParameters bounds, double? aspectRatio, int divisor);
        Dimensions CalculateScaledDimensions(Dimensions dimensions, Dimensions target, int divisor);
    }

    public class TranscodeCalculator : ITranscodeCalculator
    {
        /// <summary>
        /// Trims one side to reach the ratio, floors both sides and centres the result in bounds.
        /// 1920x1080 at 0,0 with ratio 2.39 and divisor 8 gives height 803.3, floored to 800, with
        /// y = 140. A null ratio only floors.
        /// </summary>
        public CropParameters CalculateCropParameters(CropParameters bounds, double? aspectRatio, int divisor)
        {
            double width = bounds.Size.Width, height = bounds.Size.Height;

            if (aspectRatio > width / height)
            {
                height = width / aspectRatio.Value;
            }
            else if (aspectRatio < width / height)
            {
                width = height * aspectRatio.Value;
            }

            int w = Floor(width, divisor), h = Floor(height, divisor);

            return new CropParameters(bounds.Start.Width + (bounds.Size.Width - w) / 2,
                                      bounds.Start.Height + (bounds.Size.Height - h) / 2, w, h);
        }

        public Dimensions CalculateScaledDimensions(Dimensions dimensions, Dimensions target, int divisor)
        {
            // Capped at 1, so it only shrinks: 1920x800 into 1280x720 scales by 2/3 to 1280x533.3,
            // which floors to 1280x528.
            var scale = Math.Min(1, Math.Min((double)target.Width / dimensions.Width, (double)target.Height / dimensions.Height));

            return new Dimensions(Floor(dimensions.Width * scale, divisor), Floor(dimensions.Height * scale, divisor));
        }

        /// <summary>
        /// The 0.0001 absorbs float error, so a quotient of 159.99999 counts as 160.
        /// </summary>
        static int Floor(double value, int divisor) => (int)(value / divisor + 0.0001) * divisor;
    }
}
