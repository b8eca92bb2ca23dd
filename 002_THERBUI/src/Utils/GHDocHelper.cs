/*
 * Adds Grasshopper panels and value lists to the canvas and wires them into a component's empty
 * inputs, then renames and fills those sources once the component knows what they should hold. The
 * Create methods run first. They place the new object to the left of the input, add it to the
 * document, connect it and record an undo event. The Initialize methods later find that object
 * through the input's first source. A mismatched Name triggers a single rewrite, and setting Name
 * to the target value keeps later calls from repeating it.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using System.Collections.Generic;
using System.Drawing;

namespace THERB_UI.Utils
{
    internal class GHDocHelper
    {
        /// <summary>
        /// Default distance to the left of the input's pivot at which the new object is placed, so
        /// it sits clear of the component.
        /// </summary>
        private const int OFFSET_X = 295;
        private const int OFFSET_Y = 10;

        /// <summary>
        /// The text becomes the panel's content.
        /// </summary>
        internal static void CreatePanel(GH_Component component, GH_Document document, Param_String input, string text, int xoffset = OFFSET_X, int yoffset = OFFSET_Y)
        {
            // Only an input with no wire and no stored value gets a panel, so user wiring or typed
            // data is never replaced.
            if (input == null || input.SourceCount > 0 || input.PersistentDataCount > 0)
            {
                return;
            }

            // Layout runs first so the input pivot reflects the component's current position.
            // Example: a pivot at (500, 200) with default offsets puts the panel at (205, 190).
            component.Attributes.PerformLayout();
            int pivx = (int)input.Attributes.Pivot.X - xoffset;
            int pivy = (int)input.Attributes.Pivot.Y - yoffset;

            var panel = new GH_Panel();
            panel.CreateAttributes();
            panel.Attributes.Pivot = new PointF(pivx, pivy);
            // Starts the panel 180 wide and 10 high; ExpireLayout below lets the panel recompute
            // its shape from this.
            panel.Attributes.Bounds = new RectangleF(pivx, pivy, 180, 10);
            panel.Attributes.ExpireLayout();
            panel.UserText = text;

            // The object goes into the document before it is wired, and the add is recorded so an
            // undo removes it again.
            document.AddObject(panel, false, int.MaxValue);
            input.AddSource(panel);
            document.UndoUtil.RecordAddObjectEvent($"Panel - {panel.InstanceGuid}", panel);
        }

        /// <summary>
        /// Same placement and wiring as CreatePanel, but for an integer input fed by a value list
        /// holding the given items.
        /// </summary>
        internal static void CreateValueList(GH_Component component, GH_Document document, Param_Integer input, List<GH_ValueListItem> items, int xoffset = OFFSET_X, int yoffset = OFFSET_Y)
        {
            if (input == null || input.SourceCount > 0 || input.PersistentDataCount > 0)
            {
                return;
            }

            component.Attributes.PerformLayout();
            int pivx = (int)input.Attributes.Pivot.X - xoffset;
            int pivy = (int)input.Attributes.Pivot.Y - yoffset;

            var valueList = new GH_ValueList();
            valueList.CreateAttributes();
            valueList.Attributes.Pivot = new PointF(pivx, pivy);
            valueList.Attributes.ExpireLayout();
            valueList.ListItems.Clear();
            valueList.ListItems.AddRange(items);

            document.AddObject(valueList, false, int.MaxValue);
            input.AddSource(valueList);
            document.UndoUtil.RecordAddObjectEvent($"ValueList - {valueList.InstanceGuid}", valueList);
        }

        /// <summary>
        /// String-input twin of the integer overload, with an identical body.
        /// </summary>
        internal static void CreateValueList(GH_Component component, GH_Document document, Param_String input, List<GH_ValueListItem> items, int xoffset = OFFSET_X, int yoffset = OFFSET_Y)
        {
            if (input == null || input.SourceCount > 0 || input.PersistentDataCount > 0)
            {
                return;
            }

            component.Attributes.PerformLayout();
            int pivx = (int)input.Attributes.Pivot.X - xoffset;
            int pivy = (int)input.Attributes.Pivot.Y - yoffset;

            var valueList = new GH_ValueList();
            valueList.CreateAttributes();
            valueList.Attributes.Pivot = new PointF(pivx, pivy);
            valueList.Attributes.ExpireLayout();
            valueList.ListItems.Clear();
            valueList.ListItems.AddRange(items);

            document.AddObject(valueList, false, int.MaxValue);
            input.AddSource(valueList);
            document.UndoUtil.RecordAddObjectEvent($"ValueList - {valueList.InstanceGuid}", valueList);
        }

        /// <summary>
        /// Requires at least one source on the input. Only a value list whose Name differs from the
        /// given name is rebuilt, and afterwards its Name matches, so repeated calls leave it
        /// alone. Each dictionary key becomes an item name and each value its expression.
        /// defaultIndex must fall within the item count.
        /// </summary>
        internal static void InitializeValueList(IGH_Param input, string name, Dictionary<string, string> keyValueDic, int defaultIndex)
        {
            if (input.Sources[0] is GH_ValueList valueList && valueList.Name != name)
            {
                valueList.ListItems.Clear();
                List<GH_ValueListItem> items = new List<GH_ValueListItem>();
                foreach (var option in keyValueDic)
                {
                    items.Add(new GH_ValueListItem(option.Key, option.Value));
                }
                valueList.Name = name;
                valueList.NickName = name;
                valueList.ListItems.AddRange(items);
                valueList.ListItems[defaultIndex].Selected = true;
                // Re-solving the list pushes the newly selected item downstream.
                valueList.ExpireSolution(true);
            }
        }

        /// <summary>
        /// Works like InitializeValueList for a panel: the text is set once, and the new Name
        /// blocks any rewrite on later calls.
        /// </summary>
        internal static void InitializePanel(IGH_Param input, string name, string value)
        {
            if (input.Sources[0] is GH_Panel panel && panel.Name != name)
            {
                panel.SetUserText(value);
                panel.Name = name;
                panel.NickName = name;
                panel.ExpireSolution(true);
            }
        }
    }
}
