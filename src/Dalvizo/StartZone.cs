/*
 * Controls the level's start portal. OnEnable stops its particle effect, TriggerPortalOpen plays
 * the effect together with the exit sound, and GetNormalizedDirection gives the facing from the
 * zone toward directionPointer.
 */
using UnityEngine;

namespace Dalvizo
{
    public class StartZone: MonoBehaviour
    {
        [SerializeField]
        private AudioClip exitPortalSound;
        

        [SerializeField]
        private ParticleSystem portal;
        
        private AudioSource _audioSource;
        /// <summary>
        /// Looks up the AudioSource lazily, so PlayExitPortal still finds it if called before
        /// OnEnable.
        /// </summary>
        private AudioSource audioSource
        {
            get
            {
                if (_audioSource == null)
                {
                    _audioSource = GetComponent<AudioSource>();
                }
                return _audioSource;
            }
            set { _audioSource = value; }
        }
        
        public Transform directionPointer;
        
        public void OnEnable()
        {
            audioSource = GetComponent<AudioSource>();
            portal.Stop();
        }

        public void TriggerPortalOpen()
        {            
            portal.Play();
            PlayExitPortal();
        }

        public Vector3 GetNormalizedDirection() {
            // Returns a unit vector in world space. If the pointer sits at the zone's position,
            // the result is the zero vector.
            return (directionPointer.position - transform.position).normalized;
        }
        
        public void PlayExitPortal()
        {
            audioSource.PlayOneShot(exitPortalSound, 0.75f);
        }
    }
}
