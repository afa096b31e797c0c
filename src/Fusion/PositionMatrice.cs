/*
 * Value type pairing integer X and Y coordinates with one byte value.
 */
namespace Fusion;

 public struct PositionMatrice
    {
        public int X;
        public int Y;
        public byte Value;
    }
