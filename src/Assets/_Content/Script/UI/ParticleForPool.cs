/*
 * Plays pooled particle effects that follow an optional target. Each effect hands itself back to
 * its pool once deleteTime seconds have passed since Play, or when the Title state starts.
 */
using UniRx;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleForPool : MonoBehaviour
{
    private bool isFirstStart = true;

    private ComponentPool<ParticleForPool> pool;
    public ParticleSystem[]                particles;
    private Transform                      target;
    private float                          time;
    private float                          deleteTime;


    private void OnEnable()
    {
        // Set-up and the Title subscription happen on the first enable only, so reuse from the
        // pool does not stack subscriptions.
        if(!isFirstStart) return;
        isFirstStart = false;
        // Title から起動で別のオブジェクトが消えてしまうので、直接参照させない。
        if(particles[0] == null) particles[0] = GetComponent<ParticleSystem>();

        // タイトル画面でゲームオブジェクトが消えないように
        StateManager.Title.OnStart.Subscribe(_ =>
        {
            // 万が一プールがない場合の対策です
            if(pool != null) pool.Return(this);
        });
    }

    void Update()
    {
        // Keeps calling Return on every frame past deleteTime while the object stays enabled. pool
        // is null until Play is called.
        if(time > deleteTime)
        {
            // ゲームオブジェクトを破棄すると以下略
            if(pool != null) pool.Return(this);
        }

        time += Time.deltaTime;

        if(target != null)
        {
            transform.position = target.transform.position;
        }
    }

    public void Play(float deleteTime, ComponentPool<ParticleForPool> pool, Transform target)
    {
        if(particles[0] == null) particles[0] = GetComponent<ParticleSystem>();

        time           = 0;
        this.deleteTime = deleteTime;
        this.pool       = pool;
        this.target     = target;
        foreach (var particle in particles)
        {
            // Calling Stop then Play restarts each system from the beginning when the effect is
            // reused.
            particle.Stop();
            particle.Play();
        }
    }
}
