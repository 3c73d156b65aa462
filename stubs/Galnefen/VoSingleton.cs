// Stand-in for the studio's shared library: VoSingleton<T>, the MonoBehaviour singleton base.
using System;
using UnityEngine;

namespace Galnefen
{
    /// <summary>
    /// Marks a library-owned singleton whose <c>I</c> creates a GameObject with the component on first access.
    /// Game singletons do not carry it, so their <c>I</c> stays null until their own Awake ran.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class AutoCreateSingletonAttribute : Attribute
    {
    }

    public abstract class VoSingleton<T> : MonoBehaviour where T : VoSingleton<T>
    {
        private static readonly bool autoCreate = typeof(T).IsDefined(typeof(AutoCreateSingletonAttribute), false);
        private static T instance;

        /// <summary>The Awake'd instance; compares equal to null once it is destroyed.</summary>
        public static T I
        {
            get
            {
                // Awake sets instance.
                if (instance == null && autoCreate) new GameObject(typeof(T).Name).AddComponent<T>();
                return instance;
            }
        }

        public virtual void Awake()
        {
            instance = (T)this;
        }
    }
}
