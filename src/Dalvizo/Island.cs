/*
 * An empty MonoBehaviour with no fields and only a parameterless constructor.
 */
using UnityEngine;
using Minotia.View;

namespace Dalvizo
{
    public class Island : MonoBehaviour
    {
        public Island()
        {
        }
    }
}
