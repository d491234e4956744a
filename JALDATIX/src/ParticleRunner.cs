/*
 * Advances all child particle systems manually on real elapsed time, so they keep playing
 * independently of Time.timeScale. It simulates only once more than frameTime seconds have passed,
 * by the whole accumulated interval.
 */
using UnityEngine;

public class ParticleRunner : MonoBehaviour {

    private ParticleSystem[] particles;

    public float frameTime = 0.03f;

    private float lastUpdateTime = float.PositiveInfinity;

    void Start()
    {
        lastUpdateTime = Time.realtimeSinceStartup;
        particles = GetComponentsInChildren<ParticleSystem>();
        // Removes only this component when there are no particle systems to drive.
        if (particles == null || particles.Length == 0)
            Destroy(this);
    }

    void Update() {
        float curTime = Time.realtimeSinceStartup;
        float deltaTime = curTime - lastUpdateTime;
        // Example: with frameTime 0.03 and 0.05 s since the last step, each system is advanced by
        // 0.05 s; at 0.02 s nothing happens and time keeps accumulating.
        if (deltaTime > frameTime)
        {
            foreach (var particle in particles)
            {
                // restart is false, so the system continues from its current state rather than
                // rewinding.
                particle.Simulate(deltaTime, false, false);
            }
            lastUpdateTime = curTime;
        }
    }
}
