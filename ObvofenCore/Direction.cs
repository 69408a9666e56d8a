/*
 * Eight compass directions, listed clockwise starting from North.
 */
namespace Obvofen.Core
{
    public enum Direction
    {
        North, 
        NorthEast, 
        East, 
        SouthEast, 
        South, 
        SouthWest, 
        West, 
        NorthWest, 

    }
}
