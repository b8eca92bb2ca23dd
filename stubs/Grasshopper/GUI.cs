// Stand-in for Grasshopper, written for THERB UI's build and tests.
// This file: Grasshopper.GUI and Grasshopper.GUI.Canvas. The canvas is no window:
// it holds the document and the Graphics that the host hands to the attributes.

using System.Drawing;
using Grasshopper.Kernel;

namespace Grasshopper.GUI
{
    public class GH_TooltipDisplayEventArgs : EventArgs
    {
        public string Title { get; set; }

        public string Text { get; set; }

        public string Description { get; set; }
    }

    public static class GH_GraphicsUtil
    {
        // Draws the text centred on the location.
        public static void RenderCenteredText(Graphics graphics, string text, Font font, Color colour, PointF location)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            SizeF size = graphics.MeasureString(text, font);
            using (SolidBrush brush = new SolidBrush(colour))
            {
                graphics.DrawString(text, font, brush, location.X - size.Width / 2, location.Y - size.Height / 2);
            }
        }
    }

    public static class GH_FontServer
    {
        private static Font consoleAdjusted;

        public static Font ConsoleAdjusted
        {
            get { return consoleAdjusted ?? (consoleAdjusted = new Font(FontFamily.GenericMonospace, 7f)); }
        }
    }
}

namespace Grasshopper.GUI.Canvas
{
    public enum GH_CanvasChannel
    {
        Groups,
        Wires,
        Objects,
        Overlay,
    }

    public class GH_Canvas
    {
        public GH_Document Document { get; set; }

        // Where RenderToCanvas draws; the host sets it, e.g. Graphics.FromImage(bitmap).
        public Graphics Graphics { get; set; }

        // The opacity of zoom-dependent details (255: fully drawn).
        public static int ZoomFadeLow { get; set; } = 255;

        public void ScheduleRegen(int delay)
        {
        }
    }

    public class GH_CanvasMouseEvent : EventArgs
    {
        public GH_CanvasMouseEvent(PointF canvasLocation)
        {
            CanvasLocation = canvasLocation;
        }

        public PointF CanvasLocation { get; }
    }
}
