// Stand-in for the Input System's UnityEngine.InputSystem.InputControl: one named control (key, button, stick) on a device.
using System;

namespace UnityEngine.InputSystem
{
    public class InputControl
    {
        internal string m_Name;
        internal string m_RelativePath;
        internal InputDevice m_Device;

        /// <summary>The control's name, e.g. "space" or "buttonSouth"; a device's name for a device.</summary>
        public string name => m_Name;

        public InputDevice device => m_Device;

        /// <summary>Full path, e.g. "/Keyboard/space".</summary>
        public string path
        {
            get
            {
                if (m_Device == null || ReferenceEquals(m_Device, this))
                {
                    return "/" + m_Name;
                }
                return "/" + m_Device.name + "/" + m_RelativePath;
            }
        }

        /// <summary>Path that names the control by the layout that introduced it, e.g. "&lt;Keyboard&gt;/space".</summary>
        internal string layoutPath => "<" + m_Device.baseLayout + ">/" + m_RelativePath;

        public override string ToString()
        {
            return GetType().Name + ":" + path;
        }
    }
}
