// Stand-in for Grasshopper, written for THERB UI's build and tests.
// This file: Grasshopper.Kernel.Special, the value list and the panel, two loose
// parameters that make their own data.

using System.Globalization;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Special
{
    public enum GH_ValueListMode
    {
        CheckList,
        DropDown,
        Sequence,
        Cycle,
    }

    public class GH_ValueListItem
    {
        public GH_ValueListItem(string name, string expression)
        {
            Name = name;
            Expression = expression;
        }

        public string Name { get; set; }

        public string Expression { get; set; }

        public bool Selected { get; set; }

        // A quoted expression is text, "true"/"false" a boolean, anything else a number
        // (text when it is not one).
        public IGH_Goo Value
        {
            get
            {
                string expression = (Expression ?? string.Empty).Trim();
                if (expression.Length >= 2 && expression.StartsWith("\"") && expression.EndsWith("\""))
                {
                    return new GH_String(expression.Substring(1, expression.Length - 2));
                }
                if (bool.TryParse(expression, out bool flag))
                {
                    return new GH_Boolean(flag);
                }
                if (double.TryParse(expression, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                {
                    return new GH_Number(number);
                }
                return new GH_String(expression);
            }
        }
    }

    // Yields the values of its selected items: in a check list every selected item, in the
    // other modes the first selected one (the first item when none is selected).
    public class GH_ValueList : GH_Param
    {
        public GH_ValueList() : base("Value List", "List", "Provides a list of preset values to choose from")
        {
        }

        public List<GH_ValueListItem> ListItems { get; } = new List<GH_ValueListItem>();

        public GH_ValueListMode ListMode { get; set; } = GH_ValueListMode.DropDown;

        public IList<GH_ValueListItem> SelectedItems
        {
            get
            {
                List<GH_ValueListItem> selected = ListItems.Where(i => i.Selected).ToList();
                if (ListMode == GH_ValueListMode.CheckList)
                {
                    return selected;
                }
                if (selected.Count > 0)
                {
                    return selected.Take(1).ToList();
                }
                return ListItems.Take(1).ToList();
            }
        }

        // Selects one item and clears the others.
        public void SelectItem(int index)
        {
            for (int i = 0; i < ListItems.Count; i++)
            {
                ListItems[i].Selected = i == index;
            }
            ExpireSolution(false);
        }

        internal override void CollectData(GH_DocumentObject reporter)
        {
            VolatileData.Clear();
            foreach (GH_ValueListItem item in SelectedItems)
            {
                VolatileData.Append(item.Value);
            }
        }
    }

    // Yields its text as one item (nothing when empty), or its sources' data when wired.
    public class GH_Panel : GH_Param
    {
        public GH_Panel() : base("Panel", "Panel", "A panel for custom notes and text values")
        {
        }

        private string userText = string.Empty;

        // Setting the text expires the panel.
        public string UserText
        {
            get
            {
                return userText;
            }
            set
            {
                userText = value ?? string.Empty;
                ExpireSolution(false);
            }
        }

        public void SetUserText(string text)
        {
            UserText = text;
        }

        internal override void CollectData(GH_DocumentObject reporter)
        {
            if (SourceCount > 0)
            {
                base.CollectData(reporter);
                return;
            }
            VolatileData.Clear();
            if (!string.IsNullOrEmpty(UserText))
            {
                VolatileData.Append(new GH_String(UserText));
            }
        }
    }
}
