// Stand-in for Unity's UnityEngine.EventSystems.StandaloneInputModule: keyboard and gamepad navigation, submit and cancel for the selected UI object.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Reads the keys the host presses, as the engine's default axes name them (the arrows, WASD,
    /// the gamepad d-pad and left stick move; enter, space or the gamepad south button submits;
    /// escape or the gamepad east button cancels), and sends move, submit and cancel events to the
    /// selected object while the event system sends navigation events. A held direction repeats
    /// after a delay, in unscaled time, so menus work while the game is paused. Keys already held
    /// when the module starts working count as pressed earlier: the press that loaded a scene does
    /// not also submit in it.
    /// </summary>
    public class StandaloneInputModule : BaseInputModule
    {
        private static readonly string[] s_LeftKeys = { "left", "a", "gamepad/dpad/left", "gamepad/leftstick/left" };
        private static readonly string[] s_RightKeys = { "right", "d", "gamepad/dpad/right", "gamepad/leftstick/right" };
        private static readonly string[] s_UpKeys = { "up", "w", "gamepad/dpad/up", "gamepad/leftstick/up" };
        private static readonly string[] s_DownKeys = { "down", "s", "gamepad/dpad/down", "gamepad/leftstick/down" };
        private static readonly string[] s_SubmitKeys = { "enter", "space", "gamepad/buttonsouth" };
        private static readonly string[] s_CancelKeys = { "escape", "gamepad/buttoneast" };

        [SerializeField]
        private float m_InputActionsPerSecond = 10;

        [SerializeField]
        private float m_RepeatDelay = 0.5f;

        private readonly HashSet<string> m_HeldLastFrame = new HashSet<string>();
        private readonly HashSet<string> m_PressedThisFrame = new HashSet<string>();

        private float m_PrevActionTime;
        private Vector2 m_LastMoveVector;
        private int m_ConsecutiveMoveCount;

        /// <summary>
        /// Keeps the current selection, or selects the event system's first selected object.
        /// </summary>
        public override void ActivateModule()
        {
            base.ActivateModule();
            m_HeldLastFrame.Clear();
            foreach (string[] keys in new[] { s_LeftKeys, s_RightKeys, s_UpKeys, s_DownKeys, s_SubmitKeys, s_CancelKeys })
            {
                foreach (string key in keys)
                {
                    if (UnityEngine.StandIn.Engine.IsKeyHeld(key))
                    {
                        m_HeldLastFrame.Add(key);
                    }
                }
            }
            // A direction already held repeats only after the delay, like a hold that began earlier.
            m_LastMoveVector = HeldMoveVector();
            m_ConsecutiveMoveCount = m_LastMoveVector == Vector2.zero ? 0 : 1;
            m_PrevActionTime = Time.unscaledTime;
            GameObject toSelect = eventSystem.currentSelectedGameObject;
            if (toSelect == null)
            {
                toSelect = eventSystem.firstSelectedGameObject;
            }
            eventSystem.SetSelectedGameObject(toSelect, new BaseEventData(eventSystem));
        }

        public override void DeactivateModule()
        {
            base.DeactivateModule();
            m_HeldLastFrame.Clear();
            m_PressedThisFrame.Clear();
            m_ConsecutiveMoveCount = 0;
        }

        public override void Process()
        {
            SampleKeys();

            if (eventSystem == null || !eventSystem.sendNavigationEvents)
            {
                return;
            }

            SendMoveEventToSelectedObject();
            SendSubmitEventToSelectedObject();
        }

        private void SampleKeys()
        {
            m_PressedThisFrame.Clear();
            SampleKeys(s_LeftKeys);
            SampleKeys(s_RightKeys);
            SampleKeys(s_UpKeys);
            SampleKeys(s_DownKeys);
            SampleKeys(s_SubmitKeys);
            SampleKeys(s_CancelKeys);
        }

        private void SampleKeys(string[] keys)
        {
            foreach (string key in keys)
            {
                bool held = UnityEngine.StandIn.Engine.IsKeyHeld(key);
                if (held && !m_HeldLastFrame.Contains(key))
                {
                    m_PressedThisFrame.Add(key);
                }
                if (held)
                {
                    m_HeldLastFrame.Add(key);
                }
                else
                {
                    m_HeldLastFrame.Remove(key);
                }
            }
        }

        private bool AnyHeld(string[] keys)
        {
            foreach (string key in keys)
            {
                if (m_HeldLastFrame.Contains(key))
                {
                    return true;
                }
            }
            return false;
        }

        private Vector2 HeldMoveVector()
        {
            float x = (AnyHeld(s_RightKeys) ? 1f : 0f) - (AnyHeld(s_LeftKeys) ? 1f : 0f);
            float y = (AnyHeld(s_UpKeys) ? 1f : 0f) - (AnyHeld(s_DownKeys) ? 1f : 0f);
            return new Vector2(x, y);
        }

        private bool AnyPressed(string[] keys)
        {
            foreach (string key in keys)
            {
                if (m_PressedThisFrame.Contains(key))
                {
                    return true;
                }
            }
            return false;
        }

        private void SendSubmitEventToSelectedObject()
        {
            GameObject selected = eventSystem.currentSelectedGameObject;
            if (selected == null)
            {
                return;
            }

            BaseEventData data = new BaseEventData(eventSystem);
            if (AnyPressed(s_SubmitKeys))
            {
                ExecuteEvents.Execute(selected, data, ExecuteEvents.submitHandler);
            }
            if (AnyPressed(s_CancelKeys))
            {
                ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.cancelHandler);
            }
        }

        /// <summary>
        /// A fresh press moves at once; a held direction moves again after the repeat delay, then
        /// at the given rate.
        /// </summary>
        private void SendMoveEventToSelectedObject()
        {
            Vector2 movement = HeldMoveVector();
            float x = movement.x;
            float y = movement.y;

            if (x == 0f && y == 0f)
            {
                m_ConsecutiveMoveCount = 0;
                return;
            }

            float time = Time.unscaledTime;
            bool freshPress = AnyPressed(s_LeftKeys) || AnyPressed(s_RightKeys) || AnyPressed(s_UpKeys) || AnyPressed(s_DownKeys);
            bool similarDir = Vector2.Dot(movement, m_LastMoveVector) > 0;

            if (freshPress || !similarDir)
            {
                m_ConsecutiveMoveCount = 0;
            }
            else if (m_ConsecutiveMoveCount == 1)
            {
                if (time <= m_PrevActionTime + m_RepeatDelay)
                {
                    return;
                }
            }
            else if (time <= m_PrevActionTime + 1f / m_InputActionsPerSecond)
            {
                return;
            }

            AxisEventData axisEventData = new AxisEventData(eventSystem);
            axisEventData.moveVector = movement;
            axisEventData.moveDir = DetermineMoveDirection(x, y, 0.6f);
            if (axisEventData.moveDir != MoveDirection.None)
            {
                ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, axisEventData, ExecuteEvents.moveHandler);
            }

            m_ConsecutiveMoveCount++;
            m_PrevActionTime = time;
            m_LastMoveVector = movement;
        }
    }
}
