// Stand-in for Rhino's RhinoCommon, written for THERB UI's build and tests
// (only the members the project calls). This file: text objects, which only
// hold what they are given, and a display pipeline that records what was drawn
// so that the host can read it.

using System.Drawing;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Geometry
{
    public enum TextJustification
    {
        None = 0,
        Left = 1,
        Center = 2,
        Right = 4,
    }

    public class TextDot
    {
        public TextDot(string text, Point3d location)
        {
            Text = text;
            Point = location;
        }

        public string Text { get; set; }

        public Point3d Point { get; set; }

        public int FontHeight { get; set; } = 14;
    }

    public class TextEntity
    {
        public TextEntity()
        {
        }

        public string PlainText { get; set; } = "";

        public double TextHeight { get; set; } = 1.0;

        public Plane Plane { get; set; }

        public TextJustification Justification { get; set; }
    }
}

namespace Rhino.Display
{
    public class Text3d : IDisposable
    {
        public Text3d(string text, Plane plane, double height)
        {
            Text = text;
            TextPlane = plane;
            Height = height;
        }

        public string Text { get; set; }

        public Plane TextPlane { get; set; }

        public double Height { get; set; }

        public TextHorizontalAlignment HorizontalAlignment { get; set; }

        public TextVerticalAlignment VerticalAlignment { get; set; }

        public void Dispose()
        {
        }
    }

    // Draws nothing: each call adds the object it was given to Drawn.
    public class DisplayPipeline
    {
        public DisplayPipeline()
        {
        }

        public List<object> Drawn { get; } = new List<object>();

        public void DrawDot(TextDot dot, Color fillColor, Color textColor, Color borderColor)
        {
            Drawn.Add(dot);
        }

        public void Draw3dText(Text3d text, Color color)
        {
            Drawn.Add(text);
        }

        public void DrawCurve(Curve curve, Color color, int thickness)
        {
            Drawn.Add(curve);
        }
    }

    // The camera of a view; the host sets it.
    public class RhinoViewport
    {
        public RhinoViewport()
        {
        }

        public Point3d CameraLocation { get; set; } = new Point3d(0, -40, 30);

        public Point3d CameraTarget { get; set; } = new Point3d(0, 0, 0);
    }
}
