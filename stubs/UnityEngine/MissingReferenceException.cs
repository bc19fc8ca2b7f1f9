// Stand-in for the Unity engine's exception for a destroyed object that is still used.
using System;

namespace UnityEngine
{
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}
