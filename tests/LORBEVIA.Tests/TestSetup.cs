using System.IO;
using LORBEVIA.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one process-wide player: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LORBEVIA.Tests
{
    public static class TestData
    {
        /// <summary>A new, empty persistent-data folder.</summary>
        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "lorbevia-tests", Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A run of the game on the folder, up to the Common scene's objects started (or the title shown); their save data.</summary>
        public static SaveLoadManager.SaveData Common(string folder, bool title = false)
        {
            Scenes.Boot(folder);
            Assert.True(HostPlayer.RunUntil(() => SceneManager.GetSceneByName(SceneSequencer.CommonSceneName).isLoaded, 600));
            HostPlayer.Step(2);
            if (title) Assert.True(HostPlayer.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.Title && !SceneSequencer.Instance.IsLoading, 600));
            return GameData.Instance.GetSaveLoadManager().GetSaveData;
        }

        /// <summary>The AudioSource of a sound player's channel.</summary>
        public static AudioSource Channel(Component player, string name) { return player.transform.Find(name).GetComponent<AudioSource>(); }
    }
}
