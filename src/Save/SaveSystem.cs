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
    /// Writes save files as JSON, in a folder under the system temp path.
    /// </summary>
    public class SaveSystem
    {
        private static SaveSystem instance;
        public static SaveSystem I => instance ??= new SaveSystem();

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

            var path = Path.Combine(Path.GetTempPath(), "tracking-saves", "tracking-autosave.json");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Written synchronously: the save is small and the caller resumes on the next line.
            File.WriteAllText(path, JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true }));
            Debug.Log($"Autosaved tracking to {path}");

            return Task.CompletedTask;
        }
    }
}
