using UnityEngine;

namespace Minotia.View
{
    /// <summary>
    /// Something that transitions in and out on screen through its game object.
    /// </summary>
    public interface ITransitionable
    {
        GameObject gameObject { get; }
    }
}
