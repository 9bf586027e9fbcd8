using System.Drawing;

namespace GestureRecognizer
{
    /// <summary>
    /// Receives the points of a stroke drawn with the right mouse button.
    /// </summary>
    public delegate void OnGestureDrawnDelegate(PointF[] points);
}
