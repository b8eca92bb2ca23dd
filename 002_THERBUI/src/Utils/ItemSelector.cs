/*
 * Provides a Grasshopper component that takes a list of items and outputs the one the user picks
 * from its right-click menu, along with a text description of it. SolveInstance copies each
 * incoming list into _listItems, which the menu then shows by display name. Clicking an entry
 * stores its wrapper in SelectedItem and re-solves the component. Each solve looks the selection
 * up again by its EntityBase Guid in the fresh list, so the output follows the current instance of
 * that item. Write saves that Guid and Read restores it for the next solve, while
 * ItemSelectorAttributes draws a fixed-size box summarising the selection and builds its tooltip.
 */
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using THERB.Construction;
using THERB.Interface;
using THERB.Schedule;

namespace THERB_UI.Utils
{
    public class ItemSelectorComponent : GH_Component
    {
        /// <summary>
        /// Guid read back from a saved file; used to recover the selection when SelectedItem is
        /// still empty.
        /// </summary>
        private Guid? SelectedItemGuid;
        /// <summary>
        /// Items from the most recent solve; the context menu and the Guid lookups both read from
        /// here.
        /// </summary>
        private List<GH_ObjectWrapper> _listItems = new List<GH_ObjectWrapper>();

        public ItemSelectorComponent()
            : base("Item Selector", "IS", "Select an Item from the list", "THERB", "Utilities")
        {
        }

        public override void CreateAttributes()
        {
            m_attributes = new ItemSelectorAttributes(this);
        }

        /// <summary>
        /// The chosen wrapper; its setter is private, so only a menu click, Read or SolveInstance
        /// changes it.
        /// </summary>
        public GH_ObjectWrapper SelectedItem { get; private set; }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("List", "L", "List of items to select from", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Selected Item", "S", "Currently selected item", GH_ParamAccess.item);
            pManager.AddTextParameter("Info", "I", "Information about the selected item", GH_ParamAccess.item);
        }

        /// <summary>
        /// Adds one menu entry per current item. A 35-character name, for example, shows as its
        /// first 30 characters plus "...". The Tag carries the wrapper so the click handler can
        /// recover it.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);

            foreach (var item in _listItems)
            {
                string displayText = GetDisplayName(item);
                if (displayText.Length > 30)
                {
                    displayText = displayText.Substring(0, 30) + "...";
                }
                var menuItem = new ToolStripMenuItem(displayText, null, OnItemClick);
                menuItem.Tag = item;
                menu.Items.Add(menuItem);
            }
        }

        /// <summary>
        /// Types are tested in order and the first match wins; null names get a type-specific
        /// placeholder.
        /// </summary>
        private string GetDisplayName(GH_ObjectWrapper item)
        {
            if (item.Value is ScheduleType schedule)
            {
                return schedule.Name ?? "Unnamed Schedule";
            }
            if (item.Value is MaterialBase material)
            {
                return material.Name ?? "Unnamed Material";
            }
            if (item.Value is ConstructionBase construction)
            {
                return construction.Name ?? "Unnamed Construction";
            }
            if (item.Value is THERB.EntityBase entity)
            {
                return entity.Name ?? "Unnamed Entity";
            }
            return item.ToString();
        }

        /// <summary>
        /// Setting the selection and expiring the solution makes SolveInstance run with the new
        /// choice at once.
        /// </summary>
        private void OnItemClick(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem menuItem && menuItem.Tag is GH_ObjectWrapper selectedItem)
            {
                SelectedItem = selectedItem;
                ExpireSolution(true);
            }
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            if (SelectedItem != null)
            {
                // Only the Guid of the selected entity is stored, not the item itself; the
                // selection is rebuilt from the input list on load.
                writer.SetGuid("SelectedItemGuid", ((THERB.EntityBase)SelectedItem.Value).Guid);
            }
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            SelectedItemGuid = reader.GetGuid("SelectedItemGuid");
            // The list is filled only by SolveInstance, so when it is still empty the Guid stays
            // in SelectedItemGuid and the lookup waits for the next solve.
            if (_listItems.Count > 0)
            {
                SelectedItem = _listItems.FirstOrDefault(x => ((THERB.EntityBase)x.Value).Guid == SelectedItemGuid);
            }
            return base.Read(reader);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var ItemList = new List<GH_ObjectWrapper>();

            // When the input yields no list, the previous items and selection are left untouched.
            if (!DA.GetDataList(0, ItemList)) return;

            _listItems.Clear();
            _listItems.AddRange(ItemList);

            // With neither a live selection nor a usable stored Guid there is nothing to look up.
            if (this.SelectedItem == null && (this.SelectedItemGuid == null || this.SelectedItemGuid == Guid.Empty))
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No item selected.");
                return;
            }

            if (this.SelectedItem == null)
            {
                // Recovers a selection saved in the file by matching its Guid against the incoming
                // items.
                this.SelectedItem = _listItems.FirstOrDefault(x => ((THERB.EntityBase)x.Value).Guid == this.SelectedItemGuid);
            }

            if (this.SelectedItem != null)
            {
                // Swaps the held wrapper for the matching one in the current list, so a
                // re-computed upstream item replaces the stale copy. If the item with that Guid is
                // no longer in the list, the selection becomes null.
                this.SelectedItem = _listItems.FirstOrDefault(x => ((THERB.EntityBase)x.Value).Guid == ((THERB.EntityBase)this.SelectedItem.Value).Guid);

                if (this.SelectedItem == null)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No item has been selected. Please select an item.");
                    return;
                }

                DA.SetData(0, this.SelectedItem.Value);
                // Info output prefers the item's own Info text and otherwise falls back to
                // GetFallbackInfo.
                if (this.SelectedItem.Value is IInfoProvider infoProvider)
                {
                    DA.SetData(1, infoProvider.Info());
                }
                else
                {
                    // If SelectedItem.Value doesn't implement IInfoProvider,
                    // provide default information
                    string defaultInfo = GetFallbackInfo(this.SelectedItem.Value);
                    DA.SetData(1, defaultInfo);
                }
                return;
            }

            // Reached only when a stored Guid matched nothing in the list.
            this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No item found for the GUID({this.SelectedItemGuid})");
        }

        /// <summary>
        /// Builds multi-line text: Guid, name and type name for entities, otherwise type name and
        /// ToString.
        /// </summary>
        public string GetFallbackInfo(object item)
        {
            if (item is THERB.EntityBase entity)
            {
                return $"GUID: {entity.Guid}\nName: {entity.Name ?? "Unnamed"}\nType: {item.GetType().Name}";
            }
            return $"Type: {item.GetType().Name}\nValue: {item.ToString()}";
        }

        protected override Bitmap Icon => Properties.Resources.dropdown_list_icon_216382x24;

        public override Guid ComponentGuid => new Guid("8A9C4BB1-774A-40EA-8137-76CA976E4B6F");
    }

    /// <summary>
    /// Gives the component a fixed 300 by 35 body that shows a summary of the selected item, and
    /// supplies a tooltip describing it.
    /// </summary>
    public class ItemSelectorAttributes : GH_ComponentAttributes
    {
        private bool showTooltip;
        private string tooltip = "Selected Item Properties";
        private double SCALE;
        // 외부 경계 크기
        private const float OUTER_WIDTH = 300;
        private const float OUTER_HEIGHT = 35;
        private const float INNER_MARGIN = 10;
        public ItemSelectorAttributes(ItemSelectorComponent owner)
            : base(owner)
        {
        }

        public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            PointF mousePoint = e.CanvasLocation;
            // The flag turns on only while the cursor is within the component bounds, and the
            // tooltip is built from it.
            showTooltip = Bounds.Contains(mousePoint);

            if (showTooltip)
            {
                // Requests a prompt canvas redraw while the cursor is over the component.
                sender.ScheduleRegen(1);
            }

            return base.RespondToMouseMove(sender, e);
        }

        public override void SetupTooltip(PointF canvasPoint, GH_TooltipDisplayEventArgs e)
        {
            var owner = (ItemSelectorComponent)Owner;
            // Title precedence: an entity's name, else the type name. The description comes from
            // Info when available, then the fallback text for entities, then ToString. Without
            // hover or a selection, the base tooltip is used.
            if (showTooltip && owner.SelectedItem != null)
            {
                string title = "Item Unselected";
                string description = "Item Unselected";
                if (owner.SelectedItem.Value is IInfoProvider infoProvider)
                {
                    if (owner.SelectedItem.Value is THERB.EntityBase entity)
                    {
                        title = entity.Name ?? "Unnamed";
                    }
                    else
                    {
                        title = owner.SelectedItem.Value.GetType().Name;
                    }
                    description = infoProvider.Info();
                }
                else if (owner.SelectedItem.Value is THERB.EntityBase entity)
                {
                    title = entity.Name ?? "Unnamed";
                    description = owner.GetFallbackInfo(owner.SelectedItem.Value);
                }
                else
                {
                    title = owner.SelectedItem.Value.GetType().Name;
                    description = $"{owner.SelectedItem.Value.ToString()}";
                }

                e.Title = title;
                e.Text = tooltip;
                e.Description = description;
                return;
            }

            base.SetupTooltip(canvasPoint, e);
        }

        protected override void Layout()
        {
            // Pivot is snapped to integer coordinates so the box and its text do not land between
            // pixels.
            Pivot = GH_Convert.ToPoint(Pivot);

            // The body size is fixed regardless of how many parameters exist. LayoutBounds then
            // grows the bounds to take in the parameter grips placed along its sides.
            m_innerBounds = new RectangleF(Pivot.X, Pivot.Y, OUTER_WIDTH, OUTER_HEIGHT);

            LayoutInputParams(Owner, m_innerBounds);
            LayoutOutputParams(Owner, m_innerBounds);

            Bounds = LayoutBounds(Owner, m_innerBounds);
        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            // Custom drawing happens on the Wires channel; every other channel is drawn by the
            // base class unchanged.
            if (channel != GH_CanvasChannel.Wires)
            {
                base.Render(canvas, graphics, channel);
                return;
            }

            RenderComponentCapsule(canvas, graphics, true, false, false, true, true, true);
            var innerBounds = GH_Convert.ToRectangle(m_innerBounds);

            graphics.FillRectangle(Brushes.White, innerBounds);
            // With nothing selected, only an empty white box with a border is drawn.
            if ((Owner as ItemSelectorComponent).SelectedItem == null)
            {
                graphics.DrawRectangle(Pens.Black, GH_Convert.ToRectangle(m_innerBounds));
                return;
            }

            // Text is drawn only when the zoom fade still leaves it partly visible.
            if (GH_Canvas.ZoomFadeLow > 0)
            {
                var rect = innerBounds;
                // Shrinks the box by 10 on every side. A 300 by 35 box at (100, 50) becomes (110,
                // 60, 280, 15), and its centre works out below to (250, 67) with integer division.
                rect.Inflate(-10, -10);

                Pen pen = new Pen(Color.Black, 0);
                pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Miter;
                SolidBrush brush = new SolidBrush(Color.LightGray);
                string text = "Item Unselected";
                ItemSelectorComponent owner = (ItemSelectorComponent)Owner;
                if (owner.SelectedItem.Value is MaterialBase material)
                {
                    // Shows the material name and, on the second line, the classification name
                    // followed by its numeric value.
                    text = $"{material.Name}\n{material.Classification}:{(int)material.Classification}";
                }
                else if (owner.SelectedItem.Value is ConstructionBase construction)
                {
                    string cName = construction.Name ?? "";
                    if (cName.Length > 30)
                    {
                        cName = cName.Substring(0, 30) + "...";
                    }
                    // Construction names are cut to 30 characters plus "...", and the second line
                    // shows the number and the element number as both name and integer.
                    text = $"{cName}\nNo.{construction.No}, Element No.{construction.ElementNumber.ToString()}({(int)construction.ElementNumber})";
                }
                else if (owner.SelectedItem.Value is ScheduleType schedule)
                {
                    string sName = schedule.Name ?? "Unnamed Schedule";
                    if (sName.Length > 30)
                    {
                        sName = sName.Substring(0, 30) + "...";
                    }
                    text = $"{sName}\nSchedule Type";
                }
                else
                {
                    text = $"Unsupported items\n{owner.SelectedItem.Value}";
                }

                Point ctr = new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
                GH_GraphicsUtil.RenderCenteredText(graphics, text, GH_FontServer.ConsoleAdjusted, Color.Black, ctr);

                pen.Dispose();
                brush.Dispose();
            }

            // A white overlay with alpha 255 - ZoomFadeLow fades the text out when zoomed away. At
            // ZoomFadeLow 100 the overlay alpha is 155; at 0 the box is fully white.
            if(GH_Canvas.ZoomFadeLow < 255)
            {
                Brush brush = new SolidBrush(Color.FromArgb(255 - GH_Canvas.ZoomFadeLow, Color.White));
                graphics.FillRectangle(brush, innerBounds);
                brush.Dispose();
            }

            graphics.DrawRectangle(Pens.Black, innerBounds);
        }
    }
}
