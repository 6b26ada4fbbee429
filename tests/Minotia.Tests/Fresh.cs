using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Minotia.Tests
{
    /// <summary>Starts each test on an empty engine, new PlayerPrefs and data folders and no project installers.</summary>
    static class Fresh
    {
        public static void Engine()
        {
            UnityEngine.Engine.Reset();
            UnityEngine.Engine.Quiet = true;
            string folder = Path.Combine(Path.GetTempPath(), "minotia-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            UnityEngine.Engine.PlayerPrefsPath = Path.Combine(folder, "playerprefs.json");
            UnityEngine.Engine.PersistentDataPath = folder;
            Zenject.ProjectCompositionRoot.InstallerTypes.Clear();
        }
    }
}
