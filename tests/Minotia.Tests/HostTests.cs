using System;
using System.Linq;
using System.Reflection;
using Minotia.View;
using MinotiaHost;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Minotia.Tests
{
    /// <summary>Tests that run the host's scenes: reading and using the screen, and the screen transitions put back after.</summary>
    public abstract class HostTests : IDisposable
    {
        // The menu shortens every screen transition through a static; other tests expect it as it was.
        readonly float tweenLength = TransitionController.TWEEN_LENGTH;
        public void Dispose() => TransitionController.TWEEN_LENGTH = tweenLength;

        /// <summary>A first launch from "00 - Init", that many frames run.</summary>
        protected static void Launch(int frames)
        {
            Fresh.Engine();
            Scenes.Register();
            Scenes.Start();
            Engine.Run(frames);
        }

        protected static T Showing<T>() where T : MinotiaView => Object.FindObjectsOfType<T>().FirstOrDefault(v => v.state == ViewState.On);

        protected static string Label(object view, string field) =>
            ((UILabel)view.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(view)).text;

        protected static T Resolve<T>() => Object.FindObjectOfType<Zenject.SceneCompositionRoot>().Container.Resolve<T>();

        protected static void Click(string button, int frames)
        {
            Assert.True(Scenes.Click(button), "no visible button " + button);
            Engine.Run(frames);
        }
    }
}
