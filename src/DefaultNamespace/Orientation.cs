/*
 * Names four directions, numbered 0 to 3 in listed order.
 */
namespace DefaultNamespace
{
    public enum Orientation
    {
        Up,
        Down,
        Left,
        Right
    }
}
