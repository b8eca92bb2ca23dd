// Stand-in for Grasshopper, written for THERB UI's build and tests.
// This file: Grasshopper.Kernel.Types, the "goo" wrappers that parameters hold.

using System.Globalization;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    /// <summary>
    /// This interface holds only three members. Grasshopper's IGH_Goo also declares
    /// TypeDescription, CastFrom, CastTo, Duplicate and the read and write members for
    /// serialization.
    /// </summary>
    public interface IGH_Goo
    {
        string TypeName { get; }

        bool IsValid { get; }

        // The wrapped value itself.
        object ScriptVariable();
    }

    public abstract class GH_Goo<T> : IGH_Goo
    {
        protected GH_Goo()
        {
        }

        protected GH_Goo(T value)
        {
            Value = value;
        }

        public T Value { get; set; }

        public abstract string TypeName { get; }

        public virtual bool IsValid
        {
            get { return Value != null; }
        }

        public virtual object ScriptVariable()
        {
            return Value;
        }

        public override string ToString()
        {
            if (Value == null)
            {
                return "Null";
            }
            return Convert.ToString(Value, CultureInfo.InvariantCulture);
        }
    }

    // Wraps any object that has no goo of its own.
    public class GH_ObjectWrapper : GH_Goo<object>
    {
        public GH_ObjectWrapper()
        {
        }

        public GH_ObjectWrapper(object value) : base(value)
        {
        }

        public override string TypeName
        {
            get { return Value == null ? "Null" : Value.GetType().Name; }
        }
    }

    public class GH_Number : GH_Goo<double>
    {
        public GH_Number()
        {
        }

        public GH_Number(double value) : base(value)
        {
        }

        public override string TypeName
        {
            get { return "Number"; }
        }
    }

    public class GH_Integer : GH_Goo<int>
    {
        public GH_Integer()
        {
        }

        public GH_Integer(int value) : base(value)
        {
        }

        public override string TypeName
        {
            get { return "Integer"; }
        }
    }

    public class GH_String : GH_Goo<string>
    {
        public GH_String()
        {
        }

        public GH_String(string value) : base(value)
        {
        }

        public override string TypeName
        {
            get { return "Text"; }
        }
    }

    public class GH_Boolean : GH_Goo<bool>
    {
        public GH_Boolean()
        {
        }

        public GH_Boolean(bool value) : base(value)
        {
        }

        public override string TypeName
        {
            get { return "Boolean"; }
        }
    }

    public class GH_Brep : GH_Goo<Brep>
    {
        public GH_Brep()
        {
        }

        public GH_Brep(Brep value) : base(value)
        {
        }

        public override string TypeName
        {
            get { return "Brep"; }
        }
    }

    public class GH_Curve : GH_Goo<Curve>
    {
        public GH_Curve()
        {
        }

        public GH_Curve(Curve value) : base(value)
        {
        }

        public override string TypeName
        {
            get { return "Curve"; }
        }
    }

    public class GH_Mesh : GH_Goo<Mesh>
    {
        public GH_Mesh()
        {
        }

        public GH_Mesh(Mesh value) : base(value)
        {
        }

        public override string TypeName
        {
            get { return "Mesh"; }
        }
    }
}
