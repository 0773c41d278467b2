// Stand-in for Unity's UnityEngine.Gradient: a colour gradient asset that the game only passes on (serialized fields handed to a line renderer).
using System;

namespace UnityEngine
{
    [Serializable]
    public class Gradient
    {
        public Gradient()
        {
        }
    }
}
