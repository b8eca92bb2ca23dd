/*
 * Codes 1 to 7 match ElementNumber, with Window standing for Glazing; Shading adds 8.
 */
namespace THERB.Room
{
    /// <summary>
    /// 表面の分類コード
    /// </summary>
    public enum SurfaceType
    {
        ExteriorWall = 1,
        InteriorWall = 2,
        FloorAndCeiling = 3,
        Roof = 4,
        Ground = 5,
        Window = 6,
        InteriorDoor = 7,
        Shading = 8
    }
}
