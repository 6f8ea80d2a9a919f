// Stand-in for the Unity editor's project settings (Unity engine): the layer names, the Input
// Manager's buttons and axes and the 2D physics query setting are the game's own, read from the ProjectSettings.json that ships
// with it (beside the running program).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    internal static class ProjectSettings
    {
        internal class Data
        {
            public Dictionary<string, int> layers { get; set; }
            public Dictionary<string, KeyCode[]> input { get; set; }
            public bool queriesStartInColliders { get; set; }
        }

        static Data data;

        static Data Read()
        {
            if (data != null) return data;
            string path = Path.Combine(AppContext.BaseDirectory, "ProjectSettings.json");
            var options = new JsonSerializerOptions();
            options.Converters.Add(new System.Text.Json.Serialization.JsonStringEnumConverter());
            return data = JsonSerializer.Deserialize<Data>(File.ReadAllText(path), options);
        }

        internal static Dictionary<string, int> layers { get { return Read().layers; } }

        // Whether ray and box casts that start inside a collider hit it (at distance 0).
        internal static bool queriesStartInColliders { get { return Read().queriesStartInColliders; } }

        // The keys of an Input Manager button or axis; Unity's error for a name it lacks.
        internal static KeyCode[] Keys(string name)
        {
            if (!Read().input.TryGetValue(name, out KeyCode[] keys))
            {
                throw new ArgumentException("Input Button " + name + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
            }
            return keys;
        }
    }
}
