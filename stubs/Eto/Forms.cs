// Stand-in for Eto.Forms (Rhino's UI toolkit) written for THERB UI's build, with only the members
// the project calls (SplashUtils.cs). No window is drawn: Show() raises Shown, Close() raises
// Closing, a started UITimer ticks at once until it is stopped, and AsyncInvoke runs its action.

using System.Collections.ObjectModel;
using System.ComponentModel;
using Eto.Drawing;

namespace Eto.Forms
{
    public enum WindowStyle
    {
        None
    }

    public enum HorizontalAlignment
    {
        Center
    }

    public enum VerticalAlignment
    {
        Center
    }

    public enum TextAlignment
    {
        Center
    }

    // The common control type: what layouts hold and what Form.Content is given.
    public class Control
    {
        public Size Size { get; set; }
    }

    public class Form : Control
    {
        public string Title { get; set; }

        public WindowStyle WindowStyle { get; set; }

        public bool Resizable { get; set; }

        public bool ShowInTaskbar { get; set; }

        public bool Topmost { get; set; }

        public double Opacity { get; set; }

        public Color BackgroundColor { get; set; }

        public Control Content { get; set; }

        public Point Location { get; set; }

        public event EventHandler<EventArgs> Shown;

        public event EventHandler<CancelEventArgs> Closing;

        public void Show()
        {
            Shown?.Invoke(this, EventArgs.Empty);
        }

        public void BringToFront()
        {
        }

        public void Close()
        {
            Closing?.Invoke(this, new CancelEventArgs());
        }
    }

    public class UITimer : IDisposable
    {
        // A timer that nobody stops still ends after this many ticks.
        private const int MaxTicks = 1000;

        private bool running;

        // Seconds between ticks; not waited for, since nothing is drawn.
        public double Interval { get; set; }

        public event EventHandler<EventArgs> Elapsed;

        // Ticks at once, again and again, until a handler stops the timer.
        // A handler that starts the timer again while it runs does not nest.
        public void Start()
        {
            if (running)
            {
                return;
            }

            running = true;
            for (int tick = 0; running && tick < MaxTicks && Elapsed != null; tick++)
            {
                Elapsed.Invoke(this, EventArgs.Empty);
            }

            running = false;
        }

        public void Stop()
        {
            running = false;
        }

        public void Dispose()
        {
            running = false;
        }
    }

    public class ImageView : Control
    {
        public Image Image { get; set; }
    }

    public class PixelLayout : Control
    {
        private readonly List<Control> controls = new List<Control>();

        public void Add(Control control, int x, int y)
        {
            controls.Add(control);
        }
    }

    public class StackLayout : Control
    {
        public int Spacing { get; set; }

        public HorizontalAlignment HorizontalContentAlignment { get; set; }

        public VerticalAlignment VerticalContentAlignment { get; set; }

        public Collection<Control> Items { get; } = new Collection<Control>();
    }

    public class Label : Control
    {
        public string Text { get; set; }

        public Font Font { get; set; }

        public Color TextColor { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }

        public TextAlignment TextAlignment { get; set; }
    }

    public class TableLayout : Control
    {
        public Padding Padding { get; set; }

        public Size Spacing { get; set; }

        public Collection<TableRow> Rows { get; } = new Collection<TableRow>();
    }

    public class TableRow
    {
        private readonly TableCell[] cells;

        public TableRow(params TableCell[] cells)
        {
            this.cells = cells;
        }
    }

    public class TableCell
    {
        private readonly Control control;
        private readonly bool scaleWidth;

        public TableCell(Control control, bool scaleWidth)
        {
            this.control = control;
            this.scaleWidth = scaleWidth;
        }
    }

    public class Screen
    {
        private Screen()
        {
        }

        // A common full-HD screen less a task bar.
        public static Screen PrimaryScreen { get; } = new Screen();

        public RectangleF WorkingArea => new RectangleF(1920, 1040);
    }

    public class Application
    {
        private Application()
        {
        }

        public static Application Instance { get; } = new Application();

        // Runs the action at once: there is no UI thread to queue it on.
        public void AsyncInvoke(Action action)
        {
            action();
        }
    }
}
