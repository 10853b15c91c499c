/*
 * Screen-geometry helpers: one tests whether an element lies inside a container, the other gets an
 * element's on-screen origin in device-independent units.
 */
using System.Windows;
using System.Windows.Media;


namespace Vector.HardwareConfigurator.ConfigurationInterface.Utils
{
    public static class Graphic
    {
        internal static bool IsUserVisible(FrameworkElement element, FrameworkElement container)
        {
            if (!element.IsVisible)
                return false;
            Rect bounds = element.TransformToAncestor(container).TransformBounds(new Rect(0.0, 0.0, element.ActualWidth, element.ActualHeight));
            Rect rect = new Rect(0.0, 0.0, container.ActualWidth, container.ActualHeight);

            // Only the top-left corner is tested. In a 100x100 container, an element whose bounds
            // start at (90,90) with size 50x50 counts as visible.
            return rect.Contains(bounds.TopLeft);
        }
        internal static Point GetScreenPoint(Visual element)
        {

            PresentationSource ps = PresentationSource.FromVisual(element);
            if (ps == null)
            {

                // An element not attached to a presentation source yields (0,0) rather than
                // throwing from PointToScreen.
                return new Point(0, 0);

            }
            // M11 is the horizontal device scale, for example 1.5 at 144 DPI. Both coordinates are
            // divided by it, so a device point (300,150) becomes (200,100).
            double dpiFactor = ps.CompositionTarget.TransformToDevice.M11;

            Point position = element.PointToScreen(new Point(0, 0));



            position.Y = position.Y / dpiFactor;

            position.X = position.X / dpiFactor;



            return position;
        }

    }
}
