/*
 * Declares two internal enums: product editions coded 0 to 4, and humidity calculation levels
 * None, Simple and Detailed coded 0 to 2.
 */
namespace THERB.Startup
{
    /// <summary>
    /// このプロダクト
    /// </summary>
    internal enum ProductType
    {
        Standard = 0,
        Pro = 1,
        Premium = 2,
        TStart = 3,
        THERB_Mac = 4
    }
    /// <summary>
    /// 湿気シミュレーション計算モード
    /// </summary>
    internal enum HumidityCalculationMode
    {
        None = 0,
        Simple = 1,
        Detailed = 2
    }
}
