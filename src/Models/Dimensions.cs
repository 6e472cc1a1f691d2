/*
 * A width-height pair, also reused for offsets: CropParameters keeps x in Start.Width and y in
 * Start.Height.
 */
namespace Tricycle.Models
{
    public struct Dimensions
    {
        public Dimensions(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; set; }
        public int Height { get; set; }
    }

    public struct CropParameters
    {
        public CropParameters(int x, int y, int width, int height)
        {
            Start = new Dimensions(x, y);
            Size = new Dimensions(width, height);
        }

        public Dimensions Start { get; set; }
        public Dimensions Size { get; set; }

        /// <summary>
        /// Prints in ffmpeg's crop order w:h:x:y, so 1920x800 at 0,140 gives 1920:800:0:140.
        /// </summary>
        public override string ToString() => $"{Size.Width}:{Size.Height}:{Start.Width}:{Start.Height}";
    }
}
