/*
 * Outputs the full text of the file named by its single path input, joined into one string. When
 * the file does not exist, it adds an error message and sets no output.
 */
using System;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;
using THERB_UI.Constants;

namespace THERB_UI.Schedule;

public class AirVentilationComponent : GH_Component
{
  /// <inheritdoc />
  public AirVentilationComponent()
    : base(
      "Air Ventilation",
      "AV",
      "Hourly data of forced room air ventilation",
      ComponentCategories.PRIMARY, // "THERB",
      "Schedule")
  {
  }

  /// <inheritdoc />
  protected override void RegisterInputParams(GH_InputParamManager pManager)
  {
    pManager.AddTextParameter("Air Ventilation", "AirVent", "Air Ventilation data set file", GH_ParamAccess.item);
  }

  /// <inheritdoc />
  protected override void RegisterOutputParams(GH_OutputParamManager pManager)
  {
    pManager.AddTextParameter("Air Ventilation", "T", "Text", GH_ParamAccess.item);
  }

  /// <inheritdoc />
  protected override void SolveInstance(IGH_DataAccess DA)
  {
    string filePath = "";
    if (!DA.GetData(0, ref filePath))
      return;
    // An empty or unreachable path also fails File.Exists and is reported with the same message.
    if (!File.Exists(filePath))
    {
      AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"File not found({filePath})");
      return;
    }

    // ReadAllLines removes each line's terminator, so the joined output always uses "\n" between
    // lines and has no trailing newline.
    string[] lines = File.ReadAllLines(filePath);

    DA.SetData(0, string.Join("\n", lines));
  }

  /// <inheritdoc />
  protected override Bitmap Icon => Properties.Resources.cube_78954_24px;

  /// <inheritdoc />
  public override Guid ComponentGuid => new Guid("8813B076-C500-49AF-8692-6EE3A4942DF6");

  public override GH_Exposure Exposure => GH_Exposure.hidden;

}
