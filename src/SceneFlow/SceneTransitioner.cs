// Stand-in for loading other scenes: there are none here, so a transition is logged and raised through onTransition.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Shared
{
    /// <summary>
    /// Moves between scenes. The stand-in has no other scenes to load, so a transition is logged
    /// and raised through onTransition for whoever hosts the scenes.
    /// </summary>
    public class SceneTransitioner : MonoBehaviour
    {
        /// <summary>Passed along with the scene data; justLoadedSave is set right after loading a save.</summary>
        public class SceneTransitionMetadata
        {
            public bool justLoadedSave;
        }

        public event Action<SceneID, SceneData> onTransition;

        /// <summary>Called by a scene once it is ready; ends the loading screen.</summary>
        public Task MarkSceneAsSetUp(bool isSetUp)
        {
            Debug.Log(isSetUp ? "Scene set up" : "Scene not set up");
            return Task.CompletedTask;
        }

        public void TransitionToScene(SceneID id, params object[] data)
        {
            Debug.Log($"Scene transition: {id}");
            onTransition?.Invoke(id, new SceneData(data));
        }
    }
}
