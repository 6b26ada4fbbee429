/*
 * Loads a configured scene after a delay. Start waits until Zenject has injected the
 * SceneController, then waits waitXSeconds more, then starts the asynchronous load of
 * sceneToLoad.scene.
 */
using UnityEngine;
using System.Collections;
using Minotia;
using Minotia.Controller;
using Zenject;

public class LoadScene : MonoBehaviour {

    [Inject]
    private SceneController sceneController;

    public float waitXSeconds;
    public SceneLoader sceneToLoad;
    [PostInject]
    void Initialize()
    {
        Debug.Log("LoadScene Init");
        Debug.Log(sceneController + sceneToLoad.scene);
    }

    IEnumerator Start () 
    {
        while (sceneController == null)
        {
            yield return null;
        }
        yield return new WaitForSeconds(waitXSeconds);
        sceneController.LoadSceneAsyncNow(sceneToLoad.scene);
	}
}
