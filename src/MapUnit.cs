/*
 * Sets the attached Rigidbody's mass on Start from the UnitConfig value for this object's
 * unitType; UnitConfig.ins must already exist.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Collider))]
public class MapUnit : MonoBehaviour
{
    public UnitType unitType;
    void Start()
    {
        CheckKinematic();
    }
    public int GetMass()
    {
        return UnitConfig.ins.GetUnitMass(unitType);
    }
    
    public void CheckKinematic()
    {
        GetComponent<Rigidbody>().mass = GetMass();
    }
}
