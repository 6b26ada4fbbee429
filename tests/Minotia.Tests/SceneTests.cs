/*
 * Checks how SceneController moves through its scene states. A standard load builds the target
 * scene at once and stays at Ready until one Tick moves it to Run. An asynchronous load steps
 * through every state, one Tick at a time, while the static exit and enter events report each
 * change. A start scene holding a LoadScene component switches to its configured scene only after
 * its wait.
 */
using System.Collections.Generic;
using Minotia.Controller;
using UnityEngine;
using Xunit;
using Zenject;
using State = Minotia.Controller.SceneController.SceneState;

namespace Minotia.Tests
{
    public class SceneTests
    {
        [Fact]
        public void StandardLoadBuildsTheSceneAndIsReady()
        {
            Fresh.Engine();
            int built = 0;
            // The build callback counts its calls, so the assertion below shows the standard load
            // built the scene exactly once.
            Engine.RegisterScene("Next", () => built++);
            var scenes = new SceneController();
            scenes.Initialize();

            scenes.LoadSceneStandard("Next");

            Assert.Equal(1, built);
            Assert.Equal("Next", Application.loadedLevelName);
            Assert.Equal(State.Ready, scenes.CurrentSceneState);
            scenes.Tick();
            Assert.Equal(State.Run, scenes.CurrentSceneState);
        }

        [Fact]
        public void AsynchronousRequestRunsEveryStateInOrderByTick()
        {
            Fresh.Engine();
            Engine.RegisterScene("First", () => { });
            Engine.RegisterScene("Second", () => { });
            Engine.LoadScene("First");
            var scenes = new SceneController();
            scenes.Initialize();
            var events = new List<string>();
            // The two events are static, so the handlers are removed in finally; left attached,
            // they would record changes made by later tests.
            SceneControllerDelegate exit = s => events.Add("exit " + s), enter = s => events.Add("enter " + s);
            SceneController.OnExitStateEvent += exit;
            SceneController.OnWillEnterStateEvent += enter;
            try
            {
                scenes.LoadSceneAsyncNow("Second");
                // Ten passes are more than the states need, and the exact list match shows no
                // further change happens once Run is reached.
                for (int i = 0; i < 10; i++) { scenes.Tick(); Engine.Frame(); }
            }
            finally
            {
                SceneController.OnExitStateEvent -= exit;
                SceneController.OnWillEnterStateEvent -= enter;
            }

            Assert.Equal(new[] {
                "exit Run", "enter Reset", "exit Reset", "enter Preload", "exit Preload", "enter Load",
                "exit Load", "enter Unload", "exit Unload", "enter Postload", "exit Postload", "enter Ready",
                "exit Ready", "enter Run" }, events);
            Assert.Equal("Second", Application.loadedLevelName);
            Assert.Equal(State.Run, scenes.CurrentSceneState);
        }

        [Fact]
        public void StartSceneGoesOnToItsNextSceneAfterItsWait()
        {
            Fresh.Engine();
            // FrameworkInstaller is registered with the project composition root before any scene
            // loads, so its bindings exist when Init builds its SceneCompositionRoot.
            ProjectCompositionRoot.InstallerTypes.Add(typeof(FrameworkInstaller));
            Engine.RegisterScene("Init", () =>
            {
                new GameObject("SceneRoot").AddComponent<SceneCompositionRoot>();
                var load = new GameObject("LoadScene").AddComponent<LoadScene>();
                load.waitXSeconds = 1f;
                load.sceneToLoad.scene = "Menu";
            });
            Engine.RegisterScene("Menu", () => { });

            Engine.LoadScene("Init");
            // After twenty frames the wait has not run out and the scene is still Init; thirty
            // more frames carry it past the wait to Menu.
            Engine.Run(20);
            Assert.Equal("Init", Application.loadedLevelName);
            Engine.Run(30);

            Assert.Equal("Menu", Application.loadedLevelName);
        }
    }
}
