/*
 * Shape enums: layer order, and cut direction options of none, clockwise, counterclockwise or
 * both.
 */
namespace MCShape
{
    public enum ShapeLayer
    {
        SubLayer,
        BaseLayer,
        UpperLayer,
        SupperLayer
    }

    public enum CutType
    {
        None,
        Clockwise,
        CounterClockwise,
        Both
    }

}
