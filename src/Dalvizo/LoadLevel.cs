/*
 * Waits delayDuration seconds after the component starts, then loads the scene named levelName; an
 * empty name only logs a warning and loads nothing.
 */
using UnityEngine;
using System.Collections;

namespace Dalvizo {

    public class LoadLevel : MonoBehaviour {
        public string levelName = string.Empty;
        public float delayDuration = 3f;

        public IEnumerator Start() {
            if (levelName == string.Empty) {
                Debug.LogWarning("Please assign a level name!");
                yield break;
            }

            yield return new WaitForSeconds(delayDuration);

            Application.LoadLevel(levelName);
        }
    }
}
