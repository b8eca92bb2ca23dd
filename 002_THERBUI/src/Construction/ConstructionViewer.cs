/*
 * Shows a scaled cross section of a construction type inside an enlarged, fixed-size component
 * body on the canvas. The component passes its input straight through to the output and keeps it
 * in Value. The custom attributes class reads that property on every redraw, fits a 1.0 m wide
 * window into the body and draws each layer as a coloured band proportional to its thickness.
 * Constructions thicker than that window are shown as a red crossed-out box instead. The drawing
 * fades to white as the canvas zoom-fade value drops.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.GUI.Canvas;
using System;
using System.Drawing;
using Grasshopper.GUI;
using THERB.Construction;
using System.Drawing.Drawing2D;
using System.Collections.Generic;

namespace THERB_UI.Construction
{
    public class ConstructionViewerComponent : GH_Component
    {
        public ConstructionViewerComponent() : base("Construction type viewer", "CP", "Preview the Construction type cross section.", "THERB", "Utilities") { }

        public override void CreateAttributes()
        {
            // Replacing the default attributes gives the component its fixed-size preview body and
            // custom drawing.
            m_attributes = new ConstructionPreviewerAttributes(this);
        }

        /// <summary>
        /// ConstructionPreviewerAttributes draws from this property; it keeps its last value when a
        /// solve returns early for lack of input.
        /// </summary>
        public ConstructionBase Value { get; private set; } = null;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Construction", "C", "Construction type", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Construction", "C", "Construction type", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var i = 0;
            ConstructionBase construction = null;
            if (!DA.GetData(i++, ref construction)) { return; }

            DA.SetData(0, construction);

            this.Value = construction;
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.ConstructionTypePreviewer_24x24;

        public override Guid ComponentGuid => new Guid("0674B80A-FDB6-4A66-8B6C-88E5BCE49A7C");

    }

    public class ConstructionPreviewerAttributes : GH_ComponentAttributes
    {
        // GeometryBase
        private const double ACTUAL_WIDTH = 1.0;
        private const double ACTUAL_HEIGHT = 0.8;

        // Rectangle size
        private const float OUTER_WIDTH = 250f;
        private const float OUTER_HEIGHT = 200f;
        private const float INNER_MARGIN = 10f;

        // Scale for drawing
        private double SCALE;

        public ConstructionPreviewerAttributes(ConstructionViewerComponent owner) : base(owner)
        {
        }

        protected override void Layout()
        {

            // It is necessary to add forcible conversion to integer value for Pivot. Because otherwise the slider will be blurred or move following the cursor.
            // https://github.com/DynamoDS/Dynamo/blob/766a4d9fd36a923736426298e71767cecfb04714/src/GraphUI/DynamoCore/Nodes/Number/Slider.cs#L24
            // https://github.com/DynamoDS/Dynamo/blob/0e228c3a7cf6cd58820ec27225be9cb640a2e7c7/src/GraphUI/DynamoCore/Nodes/Number/Slider.cs#L923C1-L940C10
            Pivot = GH_Convert.ToPoint(Pivot);

            // Outer Bounds
            m_innerBounds = new RectangleF(Pivot.X, Pivot.Y, OUTER_WIDTH, OUTER_HEIGHT);

            // Input parameters layout
            LayoutInputParams(Owner, m_innerBounds);

            // Output parameters layout
            LayoutOutputParams(Owner, m_innerBounds);

            // Overall bounds
            Bounds = LayoutBounds(Owner, m_innerBounds);
        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            // Channels other than Objects, such as wires, are left to the base renderer; only the
            // Objects channel gets the custom body.
            if (channel != GH_CanvasChannel.Objects)
            {
                base.Render(canvas, graphics, channel);
                return;
            }

            // Rendering the component body(Rectangle outline and text).
            base.RenderComponentCapsule(canvas, graphics, true, false, false, true, true, true);

            // Rendering the component inner area.
            var innerArea = GH_Convert.ToRectangle(this.m_innerBounds);
            graphics.FillRectangle(Brushes.White, innerArea);

            // End if there is no graphic to be drawn.
            var previewer = Owner as ConstructionViewerComponent;
            // Until the component has solved with a construction, only an empty white box with an
            // outline is shown.
            if (previewer.Value is null)
            {
                graphics.DrawRectangle(Pens.Black, innerArea);
                return;
            }

            // Dirty implementation for the draw range.
            if (GH_Canvas.ZoomFadeLow > 0)
            {
                // The 10 pixel margin shrinks the 250 by 200 area to 230 by 180; for example, a
                // body with its pivot at (0,0) gets drawing space from (10,10) to (240,190).
                var margin = 10;
                var innerMargin = innerArea;
                innerMargin.Inflate(-margin, -margin);
                var innerWidth = innerMargin.Width;

                // Constructing elements
                var constructionType = previewer.Value;
                var penBlack = new Pen(Color.Black, 0f); penBlack.LineJoin = LineJoin.Miter;
                var fillBrush = new SolidBrush(Color.LightGray);

                // Just a work around for the limitation of the drawing area.
                if (constructionType.Thickness() > ACTUAL_WIDTH)
                {
                    penBlack = new Pen(Color.Red, 2.0f);
                    fillBrush = new SolidBrush(Color.LightPink);
                    graphics.FillRectangle(fillBrush, innerMargin);
                    graphics.DrawRectangle(penBlack, innerMargin);
                    graphics.DrawLine(penBlack, innerMargin.X, innerMargin.Y, innerMargin.X + innerMargin.Width, innerMargin.Y + innerMargin.Height);
                    graphics.DrawLine(penBlack, innerMargin.X, innerMargin.Y + innerMargin.Height, innerMargin.X + innerMargin.Width, innerMargin.Y);

                    penBlack.Dispose();
                    fillBrush.Dispose();

                    var point = new Point(innerMargin.X + innerMargin.Width / 2, innerMargin.Y + innerMargin.Height / 2);
                    GH_GraphicsUtil.RenderCenteredText(graphics, "Thickness exceeds the \ndrawing range of 1.0m.", GH_FontServer.ConsoleAdjusted, Color.Red, point);
                }
                else
                {
                    // Convert the actual dimensions to the scale
                    var shiftX = (ACTUAL_WIDTH - constructionType.Thickness()) / 2.0;
                    var startFrameX = ACTUAL_WIDTH - constructionType.Thickness() - shiftX;

                    // Data
                    double accumulatedX = startFrameX;
                    // With the 230 pixel inner width this gives 230 pixels per metre.
                    SCALE = innerWidth / ACTUAL_WIDTH;

                    var layerFrames = new List<double>();
                    layerFrames.Add(startFrameX);
                    // Layer edges are accumulated in metres from the start, with the first layer
                    // at the left next to the Inside label; two 0.1 m layers give edges 0.4, 0.5
                    // and 0.6, which scale to 92, 115 and 138 pixels.
                    foreach (var layer in constructionType.Layers)
                    {
                        accumulatedX += layer.Thickness;
                        layerFrames.Add(accumulatedX);
                    }
                    var layerFramesScaled = new List<int>();
                    foreach (var layerFrame in layerFrames)
                    {
                        // Each edge is truncated on its own rather than each width, so rounding
                        // never builds up and neighbouring bands always meet, though equal layers
                        // may differ by a pixel.
                        layerFramesScaled.Add((int)(layerFrame * SCALE));
                    }

                    // Draw rectangles
                    var scaledHeight = (int)(ACTUAL_HEIGHT * SCALE);
                    var rectangles = new List<Rectangle>();
                    // n layers give n + 1 edges and so n rectangles, each spanning two consecutive
                    // edges, and rectangle i lines up with Layers[i] in the colouring loop.
                    for (int i = 0; i < layerFramesScaled.Count - 1; i++)
                    {
                        var scaledLayerWidth = layerFramesScaled[i + 1] - layerFramesScaled[i];
                        var rectangle = new Rectangle(innerMargin.X + layerFramesScaled[i], innerMargin.Y, scaledLayerWidth, scaledHeight);
                        rectangles.Add(rectangle);
                    }

                    for (int i = 0; i < rectangles.Count; i++)
                    {
                        var layerMaterial = constructionType.Layers[i].Material;
                        // Opaque layers with conductivity below 0.1 are drawn a darker gray than
                        // other opaque layers. Sheet and shading layers are light blue,
                        // transparency and others are aqua, and every cavity kind is light green.
                        // An unlisted classification throws and aborts the render.
                        switch (layerMaterial.Classification)
                        {
                            case Classification.Opaque:
                                if (layerMaterial.Conductivity < 0.1)
                                {
                                    fillBrush = new SolidBrush(Color.Gray);
                                }
                                else
                                {
                                    fillBrush = new SolidBrush(Color.LightGray);
                                }
                                break;
                            case Classification.Sheet:
                            case Classification.LowE:
                            case Classification.WindowShade:
                            case Classification.VenetianBlind:
                                fillBrush = new SolidBrush(Color.LightBlue);
                                break;
                            case Classification.Transparency:
                            case Classification.Others:
                                fillBrush = new SolidBrush(Color.Aqua);
                                break;
                            case Classification.CavityRegardedAsWall:
                            case Classification.AirCavity:
                            case Classification.VentilatedCavity:
                            case Classification.GlassSealedCavity:
                                fillBrush = new SolidBrush(Color.LightGreen);
                                break;
                            default:
                                throw new ArgumentException($"Unknown material classification: {layerMaterial.Classification}");
                        }

                        graphics.FillRectangle(fillBrush, rectangles[i]);
                    }

                    // Edge lines are drawn after all fills, so each boundary, including the
                    // outermost two, stays visible on top of the bands.
                    foreach (var layerFrameScaled in layerFramesScaled)
                    {
                        graphics.DrawLine(penBlack, 
                            innerMargin.X + layerFrameScaled, innerMargin.Y, 
                            innerMargin.X + layerFrameScaled, innerMargin.Y + scaledHeight);
                    }

                    var pointInside = new Point(innerMargin.X + innerMargin.Width / 9, innerMargin.Y + innerMargin.Height / 2);
                    GH_GraphicsUtil.RenderCenteredText(graphics, "Inside", GH_FontServer.ConsoleAdjusted, Color.Black, pointInside);

                    // Integer division happens first: with a 230 pixel width, 230 / 8 is 28, and
                    // 28 times 7.2 is 201.6, truncated to 201; the Inside label likewise sits at
                    // 230 / 9 = 25.
                    var pointOutside = new Point(innerMargin.X + (int)(innerMargin.Width / 8 * 7.2), innerMargin.Y + innerMargin.Height / 2);
                    GH_GraphicsUtil.RenderCenteredText(graphics, "Outside", GH_FontServer.ConsoleAdjusted, Color.Black, pointOutside);


                    penBlack.Dispose();
                    fillBrush.Dispose();
                }
            }

            // Fade color
            if (GH_Canvas.ZoomFadeLow < 255)
            {
                // Alpha is 255 minus ZoomFadeLow, so the white overlay is opaque at 0 and
                // disappears as the value nears 255, fading the section in and out as the zoom
                // level changes.
                var color = Color.FromArgb(255 - GH_Canvas.ZoomFadeLow, Color.White);
                var brush = new SolidBrush(color);
                graphics.FillRectangle(brush, innerArea);
                brush.Dispose();
            }

            // Outline
            graphics.DrawRectangle(Pens.Black, innerArea);
        }
    }
}
