namespace THERB_UI.Constants;

/// <summary>
/// Categories of the components on the Grasshopper ribbon.
/// </summary>
public static class ComponentCategories
{
  public const string PRIMARY = "THERB";
}
