namespace Auxiliary
{
    /// <summary>
    /// A screen size that the display offers.
    /// </summary>
    public class Resolution
    {
        public int Width;
        public int Height;

        public Resolution(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public override string ToString()
        {
            return Width + " × " + Height;
        }
    }
}
