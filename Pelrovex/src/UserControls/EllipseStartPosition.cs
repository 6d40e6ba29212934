/*
 * Left and top float coordinates of an ellipse's starting position.
 */
namespace Pelrovex.UserControls
{
    public struct EllipseStartPosition
    {
        public float Left { get; set; }
        public float Top { get; set; }
    }
}
