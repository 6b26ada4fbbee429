using System;
using Zenject;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Minotia.Controller
{    
    /// <summary>
    /// Controller class for handling scene changes. This class listens for
    /// enum status changes and takes in a scene parameter to cause scene
    /// changes.
    /// 
    /// This is important as the controller should be housed on an object 
    /// that is unloaded between scenes.
    /// </summary>
    /// <summary>
    /// Runs Reset, Preload, Load, Unload, Postload, Ready and back to Run, one step per Tick,
    /// firing exit then will-enter events at each change.
    /// </summary>
    public class SceneController : MinotiaClass, IInitializable, ITickable 
    {
        /// <summary>
        /// Set of available states that the program can be in with respect to
        /// scene changes.
        /// </summary>
        public enum SceneState { Reset, Preload, Load, Unload, Postload, Ready, Run }
        public SceneState CurrentSceneState { get; protected set; }

        // These will only change when the scene has finished loading.
        static string currentSceneName;
        static string nextSceneName;

        public static event SceneControllerDelegate OnWillEnterStateEvent;
        public static event SceneControllerDelegate OnExitStateEvent;
        public static event BasicDelegate OnSceneLoadEvent;
        public static event BasicDelegate CleanUpEvent;
        public static event FloatDelegate SceneLoadingEvent;


        AsyncOperation resourceUnloadTask;
        AsyncOperation sceneLoadTask;
        /// <summary>
        /// Set here but not read in this class.
        /// </summary>
        bool loadScene;
        bool waitingForSceneLoadInterupt;

        bool loggingEnabled;

        /// <summary>
        /// Loads scene asynchronously and changes to new scene as soon as
        /// it's loaded.
        /// </summary>
        /// <param name="_nextSceneName"> String of next scene name. </param>
        public void LoadSceneAsyncNow(string _nextSceneName)
        {
            // Make sure not to load if already loaded
            if (currentSceneName != _nextSceneName)
            {   
                // A request only sets nextSceneName; Run starts the change on a later Tick when
                // the names differ.
                loadScene = true;
                nextSceneName = _nextSceneName;
            }
        }

        /// <summary>
        /// Called by a loading scene which loads mostly because it looks cool
        /// but is mostly just an excuse to load a new scene at a certain time.
        /// </summary>
        /// <param name="_nextSceneName"></param>
        public void StartLoadingSceneAsync(string _nextSceneName)
        {
            // Same trigger as LoadSceneAsyncNow, so both start the same state sequence.
            if (currentSceneName != _nextSceneName)
            {
                loadScene = false;
                nextSceneName = _nextSceneName;
            } 
        }

        /// <summary>
        /// Loads at once and jumps straight to Ready, skipping the Reset, Preload, Load and Unload
        /// steps.
        /// </summary>
        public void LoadSceneStandard(string _nextSceneName)
        {
            currentSceneName = _nextSceneName;
            nextSceneName = _nextSceneName;
            SceneManager.LoadScene(currentSceneName);
            PostLoad(); // no such thing as preload for iOS :(
            currentSceneName = _nextSceneName;
            nextSceneName = _nextSceneName;
        }

        /// <summary>
        /// Enables the loading scene, called by the loading scene when it's done.
        /// </summary>
        public void FinishLoadingSceneAsync()
        {
            if (this.sceneLoadTask != null)
            {
                    // Only matters if sceneLoadTask was set; it stays null in this class, so this
                    // is otherwise a no-op.
                    this.sceneLoadTask.allowSceneActivation = true;
                if (loggingEnabled)
                {
                    Debug.Log("Finish Loading Async " + this.sceneLoadTask.progress);
                }
            }
        }

        public void Initialize()
        {
            // Starting in Run with equal names means nothing loads until a new scene is requested.
            currentSceneName = Application.loadedLevelName;
            nextSceneName = currentSceneName;
            CurrentSceneState = SceneState.Run;
            Debug.Log("SceneController Initialized");
        }

        public void LogActivity(bool doLog)
        {
            loggingEnabled = doLog;
        }

        
        public void Tick()
        {
            switch (CurrentSceneState)
            {
                case SceneState.Load:
                    Load();
                    break;
                case SceneState.Postload:
                    PostLoad();
                    break;
                case SceneState.Preload:
                    PreLoad();
                    break;
                case SceneState.Ready:
                    Ready();
                    break;
                case SceneState.Reset:
                    Reset();
                    break;
                case SceneState.Run:
                    Run();
                    break;
                case SceneState.Unload:
                    Unload();
                    break;
                default:
                    Debug.LogError("SCENE CONTROLLER FAILED");
                    CurrentSceneState = SceneState.Run;
                    break;
            }
        }

        private void Reset()
        {
            // The unload is started without waiting; Unload later waits on its own unload task.
            Resources.UnloadUnusedAssets();
            GC.Collect();
            CurrentSceneState = SceneState.Preload;
            if (OnExitStateEvent != null)
            {
                OnExitStateEvent(SceneState.Reset);
            }
            if (OnWillEnterStateEvent != null)
            {
                OnWillEnterStateEvent(SceneState.Preload);
            }
        }

        private void PreLoad()
        {
            // Synchronous load, so Load finds no task and moves on to Unload on the next Tick.
            SceneManager.LoadScene(nextSceneName);
            ExitPreLoad();
        }

        private void ExitPreLoad()
        {
            CurrentSceneState = SceneState.Load;
            if (OnExitStateEvent != null)
            {
                OnExitStateEvent(SceneState.Preload);
            }
            if (OnWillEnterStateEvent != null)
            {
                OnWillEnterStateEvent(SceneState.Load);
            }
        }

        private void Load()
        {
            if (SceneLoadingEvent != null && sceneLoadTask != null)
            {
                SceneLoadingEvent(sceneLoadTask.progress);
            }

            // Check if scene is ready to run
            if (sceneLoadTask == null || sceneLoadTask.isDone)
            {
                sceneLoadTask = null;
                CurrentSceneState = SceneState.Unload;
                if (OnExitStateEvent != null)
                {
                    OnExitStateEvent(SceneState.Load);
                }
                if (OnWillEnterStateEvent != null)
                {
                    OnWillEnterStateEvent(SceneState.Unload);
                }
                if (OnSceneLoadEvent != null)
                {
                    OnSceneLoadEvent();
                }
            }
        }

        private void Unload()
        {
            // First Tick fires CleanUpEvent and starts the unload; later Ticks wait for it to
            // finish.
            if (resourceUnloadTask == null)
            {
                if (CleanUpEvent != null)
                {
                    CleanUpEvent();
                }
                resourceUnloadTask = Resources.UnloadUnusedAssets();
            }
            else if (resourceUnloadTask.isDone)
            {
                resourceUnloadTask = null;
                CurrentSceneState = SceneState.Postload;
                if (OnExitStateEvent != null)
                {
                    OnExitStateEvent(SceneState.Unload);
                }
                if (OnWillEnterStateEvent != null)
                {
                    OnWillEnterStateEvent(SceneState.Postload);
                }
            }
        }

        private void PostLoad()
        {
            loadScene = true;
            // The names are reset from the loaded scene, which ends the change request that Run
            // detected.
            currentSceneName = Application.loadedLevelName;
            nextSceneName = currentSceneName;
            CurrentSceneState = SceneState.Ready;
            if (OnExitStateEvent != null)
            {
                OnExitStateEvent(SceneState.Postload);
            }
            if (OnWillEnterStateEvent != null)
            {
                OnWillEnterStateEvent(SceneState.Ready);
            }
        }

        private void Ready()
        {
            GC.Collect();
            CurrentSceneState = SceneState.Run;
            if (OnExitStateEvent != null)
            {
                OnExitStateEvent(SceneState.Ready);
            }
            if (OnWillEnterStateEvent != null)
            {
                OnWillEnterStateEvent(SceneState.Run);
            }

        }

        private void Run()
        {
            // Unequal names are the only trigger for a scene change.
            if (currentSceneName != nextSceneName)
            {
                CurrentSceneState = SceneState.Reset;
                if (OnExitStateEvent != null)
                {
                    OnExitStateEvent(SceneState.Run);
                }
                if (OnWillEnterStateEvent != null)
                {
                    OnWillEnterStateEvent(SceneState.Reset);
                }
            }
        }
    }
}
