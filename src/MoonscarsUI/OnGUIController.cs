using System;
using UnityEngine;

namespace MoonscarsUI
{
    /// <summary>
    /// Owner of the developer overlay. Listeners hear when the overlay is shown or hidden, so that
    /// the game UI can stop taking pointer input while it is up.
    /// </summary>
    public class OnGUIController : MonoBehaviour
    {
        public static event Action<bool> OnDevMenuToggled;
    }
}
