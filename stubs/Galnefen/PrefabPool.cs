// Stand-in for the studio's shared library: PrefabPool, a pool of prefab instances kept as children of the pool.
using System.Collections.Generic;
using UnityEngine;

namespace Galnefen
{
    public class PrefabPool : MonoBehaviour
    {
        public Component prefab;

        private readonly List<Component> instances = new List<Component>();

        /// <summary>
        /// Reuses the first despawned instance, or instantiates the prefab under the pool; activates it
        /// (OnEnable runs) and returns its T component.
        /// </summary>
        public T Spawn<T>()
        {
            Component spawned = null;
            foreach (var instance in instances)
            {
                if (!instance.gameObject.activeSelf)
                {
                    spawned = instance;
                    break;
                }
            }

            if (spawned == null)
            {
                spawned = Instantiate(prefab, transform, false);
                instances.Add(spawned);
            }

            spawned.gameObject.SetActive(true);
            return spawned.GetComponent<T>();
        }

        /// <summary>Deactivates every live instance; they stay children of the pool for reuse.</summary>
        public void DespawnAll()
        {
            foreach (var instance in instances)
            {
                instance.gameObject.SetActive(false);
            }
        }
    }
}
