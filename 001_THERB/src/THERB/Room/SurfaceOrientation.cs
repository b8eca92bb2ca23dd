/*
 * Orientation codes: compass faces 1 to 4, then downward, upward and sloped.
 */
namespace THERB.Room
{
    /// <summary>
    /// 面の鉛直方向角度の区分
    /// </summary>
    public enum SurfaceOrientation
    {
        South = 1, West = 2, North = 3, East = 4,
        Downward = 5, Upward = 6,
        Sloped = 7
    }
}
