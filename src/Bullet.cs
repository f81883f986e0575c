/*
 * Fires a projectile from an NPC's position along its facing at speed 5 and turns the projectile
 * to match that heading. It destroys itself after `time` seconds through a named delay timer,
 * which OnDestroy also removes if the bullet goes away earlier.
 */
using UnityEngine;

public class Bullet : MonoBehaviour {
    public float time;
    public Player player;
    public NPC npc;
    public ParticleSystem eff;
    public void Shoot(Player _player, NPC _npc)
    {
        player = _player;
        npc = _npc;
        eff.Play();
        transform.position = npc.transform.position + Vector3.up * 0.25f;
        Vector3 velocity = npc.transform.forward.normalized * 5;
        GetComponent<Rigidbody>().velocity = velocity;
        // Vector3.Angle returns an unsigned angle from 0 to 180, and negating it when x < 0 turns
        // it into a signed yaw. Example: velocity (-5,0,0) gives 90 * -1 = -90.
        DateSetting.SetEulerAnglesY(transform, Vector3.Angle(velocity, Vector3.forward) * (velocity.x < 0 ? -1 : 1));
        TimerManager.AddDelayTimer("waitDes"+GetInstanceID(), time, args => { Destroy(gameObject); });
    }

    // Use this for initialization
    void Start () {

    }
	
	// Update is called once per frame
	void Update ()
	{
	}

    private void OnDestroy()
    {
        // Uses the same instance-id key as Shoot, so each bullet removes only its own timer.
        TimerManager.Destroy("waitDes"+GetInstanceID());
    }
}
