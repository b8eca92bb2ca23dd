/*
 * Codes five building component kinds, numbered from zero.
 */
namespace THERB.Room
{
    /// <summary>
    /// 建物部位の種類を現す列挙型。
    /// </summary>
    public enum BuildingComponentType
    {
        Wall = 0, Floor = 1, Roof = 2, Window = 3, InDoor = 4
    }
}
