// Stand-in for Grasshopper, written for THERB UI's build and tests.
// This file: the namespaces that the project names only in `using` lines; each needs
// one public type.

namespace Grasshopper.Documentation
{
    public static class DocumentationPlaceholder
    {
    }
}

namespace Grasshopper.Kernel.Undo.Actions
{
    public static class UndoActionsPlaceholder
    {
    }
}

namespace Grasshopper.Kernel.Types.Transforms
{
    public static class TransformsPlaceholder
    {
    }
}

namespace Grasshopper.Kernel.Parameters.Hints
{
    public static class HintsPlaceholder
    {
    }
}
