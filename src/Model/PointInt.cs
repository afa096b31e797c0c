using System;

namespace WeldaTix.Model
{
    /// <summary>
    /// Pixel position with integer coordinates. Public with a parameterless constructor and
    /// settable X and Y so that XmlSerializer can write and read it.
    /// </summary>
    [Serializable]
    public class PointInt
    {
        public int X { get; set; }
        public int Y { get; set; }

        public PointInt()
        {
        }

        public PointInt(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
}
