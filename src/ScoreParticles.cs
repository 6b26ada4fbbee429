using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ScoreParticles : MonoBehaviour {
    
    [SerializeField] private Transform target;                     // The target to move the particles towards
    [SerializeField] private float speed = 5f;                     // How fast the particles should move towards the target
    
    private Vector3 targetPosition;                               // Store the target position for easy movement reference
    private ParticleSystem particleReference;                       // Store a reference to the particle system for easy access
    private ParticleSystem.Particle[] emission;                     //Store a reference to the particle system emission.

    //Initialize values
    void Start () 
    {
        particleReference = GetComponent<ParticleSystem>();
        targetPosition = target.position;
    }

    //Manage particle movements.
    //Note: We use get/set particle function instead of particleEmitter.particles to avoid garbage collection alloc.
    void Update () 
    {
        // Reads the live particles every frame. The target position is captured once in Start, so
        // moving the target later is not followed.
        emission = ParticleHelpers.Particles(particleReference);
        if (emission.Length > 0) 
        {
			for (int i = 0; i < emission.Length; i++) 
            {
				// Each frame moves a particle a fraction deltaTime*speed of its remaining
				// distance, so it eases in rather than arriving. At 60 fps with speed 5 it covers
				// about 8% of the gap per frame.
				emission[i].position = Vector3.Lerp(emission[i].position, targetPosition, Time.deltaTime * speed);
            }
            // Without writing the array back, the changed positions would be lost.
            particleReference.SetParticles(emission,emission.Length);
        }
    }
}
