using Utilities;

namespace API
{
    /// <summary>
    /// A rectangle of SPADs on the 16 x 16 array: top row, left column, width and height.
    /// </summary>
    public class SPADArray : ICreateable<SPADArray>
    {
        public SPADArray(int row, int col, int width, int height)
        {
            Row = row;
            Col = col;
            Width = width;
            Height = height;
        }

        public int Row { get; }
        public int Col { get; }
        public int Width { get; }
        public int Height { get; }

        public SPADArray Create()
        {
            return new SPADArray(Row, Col, Width, Height);
        }
    }
}
