using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker.Save
{
    /// <summary>
    /// Writes save files as JSON. The folder comes from the TRACKING_SAVE_DIR environment variable,
    /// or a folder under the system temp path.
    /// </summary>
    public class SaveSystem
    {
        public const string SaveDirVariable = "TRACKING_SAVE_DIR";
        public const string AutosaveFileName = "tracking-autosave.json";

        private static SaveSystem instance;
        public static SaveSystem I => instance ??= new SaveSystem();

        public string saveDirectory
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable(SaveDirVariable);
                return string.IsNullOrEmpty(dir) ? Path.Combine(Path.GetTempPath(), "tracking-saves") : dir;
            }
        }

        public string autosavePath => Path.Combine(saveDirectory, AutosaveFileName);

        /// <summary>Saves the selected expedition on entering a tracking region.</summary>
        public Task AutosaveTracking()
        {
            var expedition = GlobalGameData.I.selectedExpedition;
            var data = new Dictionary<string, object>
            {
                ["kind"] = "tracking",
                ["expedition"] = expedition.name,
                ["location"] = expedition.locationName,
                ["cluesFound"] = expedition.cluesFound,
                ["savedAtUtc"] = DateTime.UtcNow.ToString("o")
            };

            try
            {
                var path = autosavePath;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // Written synchronously: the save is small and the caller resumes on the next line.
                File.WriteAllText(path, JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true }));
                Debug.Log($"Autosaved tracking to {path}");
            }
            catch (Exception e)
            {
                Debug.LogError($"Tracking autosave failed: {e.Message}");
            }

            return Task.CompletedTask;
        }
    }
}
