/*
 * A map region that shows itself only while discovered and hides its transition objects toward
 * each neighbouring region once that neighbour is discovered too. The controller sets discovery on
 * every area first, then calls UpdateConnections on each one, because each connection reads its
 * target's discovery flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MoonscarsUI
{
    public class MapArea : MonoBehaviour
    {
        [SerializeField]
        private int _index;
        [SerializeField]
        private List<MapConnection> _connections;
        [SerializeField]
        private List<MapPredefinedMarker> _predefinedMarkers;

        private bool _isDiscovered;

        public int Index => _index;
        public bool IsDiscovered => _isDiscovered;

        /// <summary>
        /// Turning the GameObject on or off shows or hides the whole area, and the area's
        /// predefined markers are checked again every time discovery is set.
        /// </summary>
        public void SetDiscovered(bool value)
        {
            _isDiscovered = value;
            gameObject.SetActive(value);
            UpdatePredefinedMarkers();
        }

        public void UpdateConnections()
        {
            for (int conn = 0; conn < _connections.Count; conn++)
            {
                bool state = _connections[conn].Target.IsDiscovered;
                List<GameObject> transitions = _connections[conn].Transitions;
                for (int ind = 0; ind < transitions.Count; ind++)
                {
                    // A transition stays visible only while its target area is undiscovered and is
                    // hidden once the target is discovered.
                    transitions[ind].SetActive(state == false);
                }
            }
        }

        public void UpdatePredefinedMarkers()
        {
            for (int i = 0; i < _predefinedMarkers.Count; i++)
            {
                _predefinedMarkers[i].Init();
            }
        }

        [Serializable]
        public class MapConnection
        {
            public MapArea Target;
            public List<GameObject> Transitions = new List<GameObject>();
        }
    }
}
