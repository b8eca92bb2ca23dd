// Stand-in for Rhino's RhinoCommon, written for THERB UI's build and tests
// (only the members the project calls). This file: the document, units, math
// constants, the UI-thread call, the DocObjects enums and the namespaces that
// the project names only in `using` lines.

using System.Reflection;
using System.Runtime.ExceptionServices;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino
{
    public enum UnitSystem
    {
        None = 0,
        Millimeters = 2,
        Centimeters = 3,
        Meters = 4,
    }

    public sealed class RhinoDoc
    {
        private RhinoDoc()
        {
        }

        // The one active document. The host may change its units and tolerance.
        public static RhinoDoc ActiveDoc { get; } = new RhinoDoc();

        public UnitSystem ModelUnitSystem { get; set; } = UnitSystem.Meters;

        public double ModelAbsoluteTolerance { get; set; } = 0.001;

        // The stand-in document holds no objects.
        public ObjectTable Objects { get; } = new ObjectTable();

        public sealed class ObjectTable
        {
            internal ObjectTable()
            {
            }

            public DocObject[] FindByObjectType(ObjectType filter)
            {
                return new DocObject[0];
            }
        }

        public sealed class DocObject
        {
            internal DocObject()
            {
            }

            public GeometryBase Geometry { get; internal set; }

            public Guid Id { get; internal set; }
        }
    }

    public static class RhinoMath
    {
        public const double ZeroTolerance = 2.3283064365386963e-10;

        // Rhino's marker for "no value"; VectorAngle returns it for zero vectors.
        internal const double UnsetValue = -1.23432101234321e+308;

        public static double UnitScale(UnitSystem from, UnitSystem to)
        {
            return UnitsPerMetre(to) / UnitsPerMetre(from);
        }

        private static double UnitsPerMetre(UnitSystem unit)
        {
            switch (unit)
            {
                case UnitSystem.Millimeters:
                    return 1000.0;
                case UnitSystem.Centimeters:
                    return 100.0;
                default:
                    return 1.0;
            }
        }
    }

    public static class RhinoApp
    {
        // There is no UI thread here: the call runs at once on the caller's thread.
        public static void InvokeOnUiThread(Delegate method, params object[] args)
        {
            if (method == null)
            {
                return;
            }
            try
            {
                method.DynamicInvoke(args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}

namespace Rhino.DocObjects
{
    public enum ObjectType
    {
        None = 0,
        Brep = 16,
    }

    public enum TextHorizontalAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2,
    }

    public enum TextVerticalAlignment
    {
        Top = 0,
        Middle = 3,
        Bottom = 6,
    }
}

// Named only in `using` lines of the project; each needs one public type.
namespace Rhino.Input
{
    public static class InputPlaceholder
    {
    }
}

namespace Rhino.Input.Custom
{
    public static class CustomInputPlaceholder
    {
    }
}

namespace Rhino.UI.Controls
{
    public static class UIControlsPlaceholder
    {
    }
}
