/*
 * Holds per-type mass values set in the Inspector and exposes the instance through ins, which is
 * assigned in Awake. GetUnitMass maps each UnitType case to its field, and MapUnit reads it at
 * Start to set Rigidbody mass.
 */
using UnityEngine;

public class UnitConfig : MonoBehaviour
{
    public static UnitConfig ins;
    public int wall;
    public int littleTree;
    public int smallTree;
    public int midTree;
    public int largeTree;
    public int box;
    public int windMill;
    public int smallHouse;
    public int midHouse;
    public int largeHouse;
    public int grass;
    public int chair;
    public int snowMan;

    private void Awake()
    {
        ins = this;
    }
    /// <summary>
    /// The configured integer is returned as is, so a field left at 0 in the Inspector gives that
    /// unit type a mass of 0.
    /// </summary>
    public int GetUnitMass(UnitType type)
    {
        switch (type)
        {
                case UnitType.wall:
                    return wall;
                case UnitType.littleTree:
                    return littleTree;
                case UnitType.smallTree:
                    return smallTree;
                case UnitType.midTree:
                    return midTree;
                case UnitType.largeTree:
                    return largeTree;
                case UnitType.box:
                    return box;
                case UnitType.windMill:
                    return windMill;
                case UnitType.smallHouse:
                    return smallHouse;
                case UnitType.midHouse:
                    return midHouse;
                case UnitType.largeHouse:
                    return largeHouse;
                case UnitType.grass:
                   return grass;
                case UnitType.chair:
                    return chair;
                case UnitType.snowMan:
                    return snowMan;
        }
        // Any UnitType value not matched by a case gets a mass of 1.
        return 1;
    }
}
