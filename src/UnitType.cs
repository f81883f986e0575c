/// <summary>
/// 地图物件类型，UnitConfig 按类型给出质量
/// </summary>
public enum UnitType
{
    /// <summary>
    /// Values count from 0 in this order, so reordering renumbers every later member.
    /// </summary>
    wall,
    littleTree,
    smallTree,
    midTree,
    largeTree,
    box,
    windMill,
    smallHouse,
    midHouse,
    largeHouse,
    grass,
    chair,
    snowMan,
}
