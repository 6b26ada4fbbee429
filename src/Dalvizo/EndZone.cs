/*
 * Drives the level's exit portal. Init opens or closes it from the maze's level goal, and
 * UpdateColor, which is subscribed to the key and coin events, opens it once the goal's items are
 * all collected. While the portal is closed its box collider is solid, so OnCollisionEnter shows
 * an alert and pauses the game until CloseAlert resumes it. Once the portal is open the collider
 * is a trigger, and OnTriggerEnter ends the level when the goal's counts match. Opening switches
 * the loop clip to openLoopSound and replaces the closed particle set with the open one. Init must
 * run after mazeController is assigned and before any event or collision arrives.
 */
using System;
using UnityEngine;
using Minotia.View;

namespace Dalvizo
{
    public class EndZone : MonoBehaviour
    {
        /// <summary>
        /// Must be set before Init, because every check reads the level goal and the collected
        /// counts from it.
        /// </summary>
        public IMazeController mazeController;
        /// <summary>
        /// Used only to pause the game when the closed-portal alert appears and to resume it from
        /// CloseAlert.
        /// </summary>
        public IGameManager gameManager;

        [SerializeField]
        private ParticleSystem openParticles;
        [SerializeField]
        private ParticleSystem closedParticles;
        [SerializeField]
        private ParticleSystem enterSplash;

        /// <summary>
        /// Solid while the portal is closed and a trigger once it opens. This switch decides
        /// whether OnCollisionEnter or OnTriggerEnter fires for the player.
        /// </summary>
        private BoxCollider collider;
        /// <summary>
        /// Plays the open or closed loop clip.
        /// </summary>
        private AudioSource audioSource;
        /// <summary>
        /// A separate source added in Init, so the entry sound plays apart from the loop that
        /// PlayEnterPortal stops on audioSource.
        /// </summary>
        private AudioSource sfxaudioSource;

        [SerializeField]
        private AudioClip openLoopSound;
        [SerializeField]
        private AudioClip closeLoopSound;
        [SerializeField]
        private AudioClip enterPortalSound;

        /// <summary>
        /// Set on player contact and cleared on exit, so a second alert needs the player to leave
        /// the collider between two contacts.
        /// </summary>
        bool touchingPlayer = false;

        public void Init()
        {
            audioSource = GetComponent<AudioSource>();
            // AddComponent creates a new AudioSource each time Init runs.
            sfxaudioSource = gameObject.AddComponent<AudioSource>();
            collider = GetComponent<BoxCollider>();
            // Both events call UpdateColor, which rechecks the counts from the controller, so key
            // and coin pickups can arrive in any order.
            mazeController.OnCollectKeyEvent += UpdateColor;
            mazeController.OnHadesCoinCollectedEvent += UpdateColor;

            // Timed exit goals need no items, so the portal starts open. Every other goal starts
            // closed until UpdateColor opens it.
            if (mazeController.GetMazeData().levelGoal.Equals(MazeData.LevelGoal.FindExitInTime) || mazeController.GetMazeData().levelGoal.Equals(MazeData.LevelGoal.FindExitInTimeWithTimeCapsules))
            {
                audioSource.clip = openLoopSound;
                audioSource.Play();
                collider.isTrigger = true;

                // GetComponentsInChildren includes the system on the root object itself, so the
                // whole effect group starts or stops together.
                foreach (ParticleSystem p in openParticles.GetComponentsInChildren<ParticleSystem>())
                {
                    p.Play();
                }

                foreach (ParticleSystem p in closedParticles.GetComponentsInChildren<ParticleSystem>())
                {
                    p.Stop();
                }
            }
            else
            {
                audioSource.clip = closeLoopSound;
                audioSource.Play();
                // A solid collider lets the player bump into the portal, which raises the
                // not-ready alert in OnCollisionEnter.
                collider.isTrigger = false;

                foreach (ParticleSystem p in openParticles.GetComponentsInChildren<ParticleSystem>())
                {
                    p.Stop();
                }

                foreach (ParticleSystem p in closedParticles.GetComponentsInChildren<ParticleSystem>())
                {
                    p.Play();
                }
            }
        }

        public void UpdateColor(int keys)
        {
            // Key and artefact goals open only on an exact match. With 3 keys, the second pickup
            // leaves the portal closed and the third opens it. The early return skips the boss
            // check.
            if (mazeController.GetMazeInfo().levelGoal.Equals(MazeData.LevelGoal.FindAllKeys) || mazeController.GetMazeInfo().levelGoal.Equals(MazeData.LevelGoal.FindAllKeysWithTimeCapsules) || mazeController.GetMazeInfo().levelGoal.Equals(MazeData.LevelGoal.FindTeleportingArtefact))
            {
                if (mazeController.GetCollectedKeyCount() == mazeController.GetKeyCount())
                {
                    audioSource.clip = openLoopSound;
                    audioSource.Play();
                    collider.isTrigger = true;

                    foreach (ParticleSystem p in openParticles.GetComponentsInChildren<ParticleSystem>())
                    {
                        p.Play();
                    }

                    foreach (ParticleSystem p in closedParticles.GetComponentsInChildren<ParticleSystem>())
                    {
                        p.enableEmission = false;
                        p.Stop();
                    }

                    return;
                }
            }

            // Boss goals open once the collected coins reach or pass the total.
            if (mazeController.GetMazeInfo().levelGoal.Equals(MazeData.LevelGoal.DefeatTheBoss) && mazeController.GetCollectedHadesCoinCount() >= mazeController.GetHadesCoinCount())
            {
                audioSource.clip = openLoopSound;
                audioSource.Play();
                collider.isTrigger = true;

                foreach (ParticleSystem p in openParticles.GetComponentsInChildren<ParticleSystem>())
                {
                    p.Play();
                }

                foreach (ParticleSystem p in closedParticles.GetComponentsInChildren<ParticleSystem>())
                {
                    p.enableEmission = false;
                    p.Stop();
                }
            }
        }

        /// <summary>
        /// Fires only after the collider becomes a trigger, that is, once Init or UpdateColor has
        /// opened the portal. Each goal rechecks its own completion before ending the level.
        /// </summary>
        void OnTriggerEnter(Collider c)
        {
            Player player = c.GetComponent<Player>();

            if (player)
            {
                if (mazeController.GetMazeInfo().levelGoal.Equals(MazeData.LevelGoal.FindAllKeys) || mazeController.GetMazeInfo().levelGoal.Equals(MazeData.LevelGoal.FindAllKeysWithTimeCapsules))
                {
                    if (mazeController.GetCollectedKeyCount() == mazeController.GetKeyCount())
                    {
                        mazeController.EndOfLevel();
                        return;
                    }
                }

                if (mazeController.GetMazeInfo().levelGoal.Equals(MazeData.LevelGoal.FindTeleportingArtefact))
                {
                    // For the artefact goal, the collected key count is compared with the artefact
                    // count.
                    if (mazeController.GetCollectedKeyCount() == mazeController.GetArtefactsCount())
                    {
                        mazeController.EndOfLevel();
                    }
                }

                // Timed exit goals end the level on any player entry.
                if (mazeController.GetMazeInfo().levelGoal.Equals(MazeData.LevelGoal.FindExitInTime) || mazeController.GetMazeInfo().levelGoal.Equals(MazeData.LevelGoal.FindExitInTimeWithTimeCapsules))
                {
                    mazeController.EndOfLevel();
                }

                if (mazeController.GetMazeInfo().levelGoal.Equals(MazeData.LevelGoal.DefeatTheBoss))
                {
                    if (mazeController.GetCollectedHadesCoinCount() == mazeController.GetHadesCoinCount())
                    {
                        mazeController.EndOfLevel();
                    }
                }
            }
        }

        /// <summary>
        /// Stops only the open particles. Sounds, the collider and the closed particles are left as
        /// they are.
        /// </summary>
        public void ClosePortal()
        {
            foreach (ParticleSystem p in openParticles.GetComponentsInChildren<ParticleSystem>())
            {
                p.Stop();
            }
        }

        void OnCollisionExit(Collision c)
        {
            Player player = c.collider.GetComponent<Player>();

            if (player)
            {
                touchingPlayer = false;
            }
        }

        /// <summary>
        /// Fires only while the collider is solid. For each goal whose items are still missing, it
        /// shows an alert and pauses the game, and the alert's button calls CloseAlert.
        /// </summary>
        void OnCollisionEnter(Collision c)
        {
            Player player = c.collider.GetComponent<Player>();

            if (player && touchingPlayer == false)
            {
                if (mazeController.GetMazeInfo().levelGoal.Equals(MazeData.LevelGoal.FindAllKeys) || mazeController.GetMazeInfo().levelGoal.Equals(MazeData.LevelGoal.FindAllKeysWithTimeCapsules))
                {
                    if (mazeController.GetCollectedKeyCount() < mazeController.GetKeyCount())
                    {
                        DalvizoAlertView.Instance.ShowSingleButtonAlert("FIND THE REMAINING KEYS",
                                    "You have not collected all the keys in this maze! Go back and find them to open the portal!",
                                    delegate { CloseAlert(); }, "OK");

                        gameManager.PauseGame();
                    }
                }

                if (mazeController.GetMazeData().levelGoal.Equals(MazeData.LevelGoal.FindTeleportingArtefact))
                {
                    if (mazeController.GetCollectedKeyCount() < mazeController.GetArtefactsCount())
                    {
                        DalvizoAlertView.Instance.ShowSingleButtonAlert("FIND THE REMAINING KEYS",
                                                        "You have not collected all the keys in this maze! Go back and find them to open the portal!",
                                                        delegate { CloseAlert(); }, "OK");

                        gameManager.PauseGame();
                    }
                }

                if (mazeController.GetMazeInfo().levelGoal.Equals(MazeData.LevelGoal.DefeatTheBoss))
                {
                    if (mazeController.GetCollectedHadesCoinCount() < mazeController.GetHadesCoinCount())
                    {
                        DalvizoAlertView.Instance.ShowSingleButtonAlert("FIND THE REMAINING TOKENS",
                                        "You have not collected all the tokens in this maze! Go back and find them to open the portal!",
                                        delegate { CloseAlert(); }, "OK");

                        gameManager.PauseGame();
                    }
                }

                // Set for any player contact, even when no alert was shown.
                touchingPlayer = true;
            }
        }

        /// <summary>
        /// Resumes the game that was paused when the alert was shown.
        /// </summary>
        public void CloseAlert()
        {
            gameManager.ResumeGame();
        }

        void OnGUI()
        {
            // A shortcut drawn only when running in the Unity editor. It ends the level whatever
            // the goal.
            if (Application.isEditor)
            {
                if (GUI.Button(new Rect(5, Screen.height - 55, 100, 50), "Finish Level"))
                {
                    mazeController.EndOfLevel();
                }
            }
        }

        /// <summary>
        /// Plays the entry sound, stops the open effect and activates the splash object. The
        /// collider and the other state are left unchanged.
        /// </summary>
        public void TriggerPortalEntered()
        {
            PlayEnterPortal();
            ClosePortal();
            enterSplash.gameObject.SetActive(true);
        }

        public void PlayEnterPortal()
        {
            // Stopping the loop first leaves only the one-shot entry sound audible.
            audioSource.Stop();
            sfxaudioSource.PlayOneShot(enterPortalSound);
        }
    }
}
