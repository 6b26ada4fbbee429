/*
 * Shows a key column's state with three particle effects. OnEnable resets the column to the
 * dormant effect. Once SetKey links an Artefact, that artefact's collected event switches the
 * column to the powered effect and plays a collect burst.
 */
using UnityEngine;
using Minotia.View;

namespace Dalvizo
{
    public class KeyCollumn: MonoBehaviour
    {
        public IMazeController mazeController;
        private Artefact artefact;

        
        [SerializeField]
        private ParticleSystem dormantParticle;
        [SerializeField]
        private ParticleSystem poweredParticle;
        [SerializeField]
        private ParticleSystem collectParticle;

        
        public KeyCollumn()
        {
        }

        void OnEnable()
        {
            dormantParticle.Play();
            poweredParticle.Stop();
            collectParticle.Stop();           
        }

        public void SetKey(Artefact key)
        {
            artefact = key;
            // Each call adds another handler to the artefact's event.
            artefact.OnCollectedEvent += CollectKey;
        }


        public void CollectKey()
        {
            dormantParticle.Stop();
            poweredParticle.Play();
            collectParticle.Play();
        }


    }
}
