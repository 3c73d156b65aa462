// Stand-in for the studio's shared library: CachedAttribute (editor-time field wiring; inert here).
using System;

namespace Galnefen.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class CachedAttribute : Attribute
    {
    }
}
