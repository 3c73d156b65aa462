// Stand-in for the studio's shared library: AddressableMonoBehaviour, base of behaviours spawned from Addressables.
using UnityEngine;

namespace Galnefen.AssetManagement
{
    // Declares no Awake: subclasses declare their own (Companion's protected virtual async Awake).
    public class AddressableMonoBehaviour : MonoBehaviour
    {
    }
}
