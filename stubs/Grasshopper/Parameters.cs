// Stand-in for Grasshopper, written for THERB UI's build and tests.
// This file: the parameter base (sources, persistent and volatile data, data
// collection) and Grasshopper.Kernel.Parameters, the typed parameters.

using System.Collections;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    /// <summary>
    /// Grasshopper's GH_Param&lt;T&gt; is generic over its kind of goo. This one is not generic: it
    /// keeps that kind in the gooType field instead.
    /// </summary>
    public abstract class GH_Param : GH_DocumentObject, IGH_Param
    {
        private readonly List<IGH_Param> sources = new List<IGH_Param>();

        // The name of its kind of data and its kind of goo (null: any).
        private readonly string typeName;
        private readonly Type gooType;

        protected GH_Param(string name, string nickname, string description, string typeName = "Generic Data", Type gooType = null)
            : base(name, nickname, description, "Params", "Primitive")
        {
            this.typeName = typeName;
            this.gooType = gooType;
        }

        public bool Optional { get; set; }

        public GH_ParamAccess Access { get; set; }

        public IList<IGH_Param> Sources
        {
            get { return sources; }
        }

        public int SourceCount
        {
            get { return sources.Count; }
        }

        // The data of the last solution.
        public GH_Structure<IGH_Goo> VolatileData { get; } = new GH_Structure<IGH_Goo>();

        public int VolatileDataCount
        {
            get { return VolatileData.DataCount; }
        }

        // The data used when there are no sources.
        public GH_Structure<IGH_Goo> PersistentData { get; } = new GH_Structure<IGH_Goo>();

        public int PersistentDataCount
        {
            get { return PersistentData.DataCount; }
        }

        public virtual string TypeName
        {
            get { return typeName; }
        }

        // The component whose input or output this is; null for a loose parameter.
        internal GH_Component OwnerComponent { get; set; }

        public void AddSource(IGH_Param source)
        {
            if (source == null || source == this || sources.Contains(source))
            {
                return;
            }
            sources.Add(source);
            ExpireSolution(false);
            RaiseObjectChanged(GH_ObjectEventType.Sources);
        }

        public void RemoveSource(IGH_Param source)
        {
            if (sources.Remove(source))
            {
                ExpireSolution(false);
                RaiseObjectChanged(GH_ObjectEventType.Sources);
            }
        }

        public void RemoveAllSources()
        {
            if (sources.Count > 0)
            {
                sources.Clear();
                ExpireSolution(false);
                RaiseObjectChanged(GH_ObjectEventType.Sources);
            }
        }

        /// <summary>
        /// In Grasshopper, PersistentData and SetPersistentData belong to
        /// GH_PersistentParam&lt;T&gt;. Here every parameter has them, the generic ones included.
        /// </summary>
        public void SetPersistentData(params object[] values)
        {
            PersistentData.Clear();
            IEnumerable items = values;
            if (values != null && values.Length == 1 && values[0] is IEnumerable list && !(values[0] is string))
            {
                items = list;
            }
            foreach (object value in items ?? new object[0])
            {
                if (value != null)
                {
                    PersistentData.Append(GH_Convert.ToGoo(value));
                }
            }
            ExpireSolution(false);
        }

        public override GH_Document OnPingDocument()
        {
            return OwnerComponent != null ? OwnerComponent.OnPingDocument() : base.OnPingDocument();
        }

        // A component's parameter expires its component.
        public override void ExpireSolution(bool recompute)
        {
            if (OwnerComponent != null)
            {
                OwnerComponent.ExpireSolution(recompute);
            }
            else
            {
                base.ExpireSolution(recompute);
            }
        }

        // This parameter's kind of goo for a value or goo; null when it does not convert.
        internal virtual IGH_Goo Cast(object value)
        {
            return gooType == null ? GH_Convert.ToGoo(value) : CastTo(value, gooType);
        }

        // Fills VolatileData from the sources, or from the persistent data when there are
        // none; failed conversions leave a null item and an error on the reporter.
        internal virtual void CollectData(GH_DocumentObject reporter)
        {
            VolatileData.Clear();
            List<KeyValuePair<GH_Path, IGH_Goo>> entries = sources.Count > 0
                ? sources.SelectMany(s => s.VolatileData.Entries()).ToList()
                : PersistentData.Entries().ToList();
            foreach (KeyValuePair<GH_Path, IGH_Goo> entry in entries)
            {
                IGH_Goo goo = entry.Value == null ? null : Cast(entry.Value);
                if (entry.Value != null && goo == null)
                {
                    reporter.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Data conversion failed from {entry.Value.TypeName} to {TypeName}");
                }
                VolatileData.Append(goo, entry.Key);
            }
        }

        internal override IEnumerable<IGH_Param> InputParams()
        {
            return new IGH_Param[] { this };
        }

        internal override IEnumerable<IGH_Param> OutputParams()
        {
            return new IGH_Param[] { this };
        }

        internal override void ClearData()
        {
            VolatileData.Clear();
        }

        internal override void Solve()
        {
            ClearRuntimeMessages();
            CollectData(this);
        }

        internal static IGH_Goo CastTo(object value, Type gooType)
        {
            return GH_Convert.TryConvert(value, gooType, out object result) ? (IGH_Goo)result : null;
        }
    }
}

namespace Grasshopper.Kernel.Parameters
{
    public class Param_GenericObject : GH_Param
    {
        public Param_GenericObject() : base("Generic Data", "Generic", "Contains a collection of generic data")
        {
        }
    }

    public class Param_Number : GH_Param
    {
        public Param_Number() : base("Number", "Num", "Contains a collection of floating point numbers", "Number", typeof(GH_Number))
        {
        }
    }

    public class Param_Integer : GH_Param
    {
        public Param_Integer() : base("Integer", "Int", "Contains a collection of integer numbers", "Integer", typeof(GH_Integer))
        {
        }
    }

    public class Param_String : GH_Param
    {
        public Param_String() : base("Text", "Txt", "Contains a collection of text fragments", "Text", typeof(GH_String))
        {
        }
    }

    /// <summary>
    /// This class and the Brep, Mesh, Curve and Geometry parameters below are internal here, while
    /// Grasshopper's are public.
    /// </summary>
    internal class Param_Boolean : GH_Param
    {
        public Param_Boolean() : base("Boolean", "Bool", "Contains a collection of boolean values", "Boolean", typeof(GH_Boolean))
        {
        }
    }

    internal class Param_Brep : GH_Param
    {
        public Param_Brep() : base("Brep", "Brep", "Contains a collection of Breps", "Brep", typeof(GH_Brep))
        {
        }
    }

    internal class Param_Mesh : GH_Param
    {
        public Param_Mesh() : base("Mesh", "Mesh", "Contains a collection of polygon meshes", "Mesh", typeof(GH_Mesh))
        {
        }
    }

    internal class Param_Curve : GH_Param
    {
        public Param_Curve() : base("Curve", "Crv", "Contains a collection of generic curves", "Curve", typeof(GH_Curve))
        {
        }
    }

    // Any geometry, each kept in its own kind of goo.
    internal class Param_Geometry : GH_Param
    {
        public Param_Geometry() : base("Geometry", "Geo", "Contains a collection of generic geometry", "Geometry")
        {
        }

        internal override IGH_Goo Cast(object value)
        {
            object raw = value is IGH_Goo goo ? goo.ScriptVariable() : value;
            return raw is GeometryBase ? GH_Convert.ToGoo(raw) : null;
        }
    }
}
