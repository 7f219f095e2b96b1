using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Builds the start's scene with a save folder of the test's own and drives it through the
    /// start's command lines.
    /// </summary>
    public static class Game
    {
        public static string Start(string saveFolder = null)
        {
            if (saveFolder == null)
            {
                saveFolder = Path.Combine(Path.GetTempPath(), "braroria-tests", System.Guid.NewGuid().ToString("N"));
            }
            Application.persistentDataPath = saveFolder;
            // The game's statics outlive a scene; a screen left open by an earlier test would
            // keep world clicks off.
            Braroria.BlockEvents.clickingDisabled = false;
            Example.Scene.Build();
            return saveFolder;
        }

        public static string Run(params string[] lines)
        {
            string status = null;
            foreach (string line in lines)
                status = Example.Program.Run(line);
            return status;
        }
    }
}
