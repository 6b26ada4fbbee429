/*
 * An empty class with a no-argument constructor and no members or state.
 */
using Minotia.Pool;
using UnityEngine;

namespace Dalvizo
{
    public class IPowerUpController
    {
        public IPowerUpController()
        {
        }
    }
}
