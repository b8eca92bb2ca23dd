/*
 * Reads a text file whose path comes from the single input and outputs its whole content as one
 * string. A missing file raises an error message and leaves the output empty.
 */
using System;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;
using THERB.Schedule;
using THERB_UI.Constants;

namespace THERB_UI.Schedule;

public class AirConditioningComponent : GH_Component
{
  /// <inheritdoc />
  public AirConditioningComponent()
    : base(
      "Air Conditioning",
      "AC",
      "Heating and Cooling Schedule",
      ComponentCategories.PRIMARY, // "THERB",
      "Schedule")
  {
  }

  /// <inheritdoc />
  protected override void RegisterInputParams(GH_InputParamManager pManager)
  {
    pManager.AddTextParameter("Air Conditioning", "AirCon", "Air Conditioning data set file", GH_ParamAccess.item);
  }

  /// <inheritdoc />
  protected override void RegisterOutputParams(GH_OutputParamManager pManager)
  {
    pManager.AddTextParameter("Air Conditioning", "T", "Text", GH_ParamAccess.item);
  }

  /// <inheritdoc />
  protected override void SolveInstance(IGH_DataAccess DA)
  {
    string filePath = "";
    if (!DA.GetData(0, ref filePath))
      return;
    // File.Exists also returns false for an empty path, or one the process cannot check, so these
    // cases get the same "File not found" error.
    if (!File.Exists(filePath))
    {
      AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"File not found({filePath})");
      return;
    }

    // ReadAllLines strips line endings, so joining with "\n" turns CRLF files into LF text and
    // drops any trailing newline.
    string[] lines = File.ReadAllLines(filePath);

    DA.SetData(0, string.Join("\n", lines));
  }

  /// <inheritdoc />
  protected override Bitmap Icon => Properties.Resources.cube_78954_24px; // 24x24 pixel bitmap

  /// <inheritdoc />
  public override Guid ComponentGuid => new Guid("807870A2-B4E0-4F05-91BB-652D311DA1A5");

  public override GH_Exposure Exposure => GH_Exposure.hidden;

}
