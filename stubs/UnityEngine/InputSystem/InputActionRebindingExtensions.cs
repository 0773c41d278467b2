// Stand-in for the Input System's UnityEngine.InputSystem.InputActionRebindingExtensions: binding overrides (apply, remove, save/load as JSON) and the interactive rebinding operation.
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public static class InputActionRebindingExtensions
    {
        /// <summary>Overrides the path of the binding at <paramref name="bindingIndex"/> in <see cref="InputAction.bindings"/>.</summary>
        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, string path)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            if (bindingIndex < 0 || bindingIndex >= action.m_BindingIndices.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(bindingIndex), "Binding index " + bindingIndex + " is out of range for action '" + action + "' with " + action.m_BindingIndices.Count + " bindings");
            }
            SetOverride(action, action.m_BindingIndices[bindingIndex], path);
            Refresh(action);
        }

        /// <summary>
        /// Puts <see cref="InputBinding.overridePath"/> of <paramref name="bindingOverride"/> on every
        /// binding of the action that the other fields of <paramref name="bindingOverride"/> match.
        /// </summary>
        public static void ApplyBindingOverride(this InputAction action, InputBinding bindingOverride)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            var mask = bindingOverride;
            mask.overridePath = null;
            foreach (var index in action.m_BindingIndices)
            {
                var binding = action.m_ActionMap.m_Bindings[index];
                if (binding.isComposite || !mask.Matches(binding))
                {
                    continue;
                }
                // Only the path is copied onto the matching bindings here; the Input System's
                // overload also carries the mask's override interactions and processors across,
                // which this stub's binding does not hold.
                SetOverride(action, index, bindingOverride.overridePath);
            }
            Refresh(action);
        }

        public static void RemoveAllBindingOverrides(this IInputActionCollection2 actions)
        {
            if (actions == null)
            {
                throw new ArgumentNullException(nameof(actions));
            }
            foreach (var action in actions)
            {
                foreach (var index in action.m_BindingIndices)
                {
                    SetOverride(action, index, null);
                }
                Refresh(action);
            }
        }

        /// <summary>The overrides as JSON: {"bindings":[{"action":"Map/Action","id":"…","path":"&lt;Keyboard&gt;/k","interactions":"null","processors":"null"}]}.</summary>
        public static string SaveBindingOverridesAsJson(this IInputActionCollection2 actions)
        {
            if (actions == null)
            {
                throw new ArgumentNullException(nameof(actions));
            }
            var overrides = new List<BindingOverrideJson>();
            foreach (var action in actions)
            {
                foreach (var index in action.m_BindingIndices)
                {
                    var binding = action.m_ActionMap.m_Bindings[index];
                    if (binding.overridePath == null)
                    {
                        continue;
                    }
                    // The interactions and processors fields are always the fixed text "null"
                    // here, whatever the binding holds; the Input System writes the binding's own
                    // override interactions and processors into them.
                    overrides.Add(new BindingOverrideJson
                    {
                        action = action.m_ActionMap.name + "/" + action.name,
                        id = binding.id.ToString(),
                        path = binding.overridePath,
                        interactions = "null",
                        processors = "null"
                    });
                }
            }
            return JsonSerializer.Serialize(new BindingOverrideListJson { bindings = overrides }, new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        }

        /// <summary>Applies overrides saved by <see cref="SaveBindingOverridesAsJson"/>; each is found by its binding id, else by its "map/action".</summary>
        public static void LoadBindingOverridesFromJson(this IInputActionCollection2 actions, string json, bool removeExisting = true)
        {
            if (actions == null)
            {
                throw new ArgumentNullException(nameof(actions));
            }
            if (removeExisting)
            {
                actions.RemoveAllBindingOverrides();
            }
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            var list = JsonSerializer.Deserialize<BindingOverrideListJson>(json, new JsonSerializerOptions { IncludeFields = true });
            if (list.bindings == null)
            {
                return;
            }
            foreach (var entry in list.bindings)
            {
                var path = entry.path == "null" ? null : entry.path;
                if (InputActionMap.TryParseId(entry.id, out var id))
                {
                    var bindingIndex = actions.FindBinding(new InputBinding { id = id }, out var action);
                    if (bindingIndex >= 0)
                    {
                        SetOverride(action, action.m_BindingIndices[bindingIndex], path);
                        Refresh(action);
                        continue;
                    }
                }
                if (!string.IsNullOrEmpty(entry.action))
                {
                    var action = actions.FindAction(entry.action);
                    if (action != null)
                    {
                        action.ApplyBindingOverride(new InputBinding { overridePath = path });
                    }
                }
            }
        }

        /// <summary>
        /// Starts building an operation that waits for the next control pressed and makes it the
        /// binding's override (the binding at <paramref name="bindingIndex"/>, or every binding of the
        /// action when it is -1).
        /// </summary>
        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex = -1)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            if (bindingIndex >= action.m_BindingIndices.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(bindingIndex));
            }
            if (bindingIndex >= 0 && action.m_ActionMap.m_Bindings[action.m_BindingIndices[bindingIndex]].isComposite)
            {
                throw new ArgumentException("Cannot perform rebinding on composite binding '" + action.bindings[bindingIndex] + "' of '" + action + "'", nameof(bindingIndex));
            }
            var operation = new RebindingOperation();
            operation.m_Action = action;
            operation.m_BindingIndex = bindingIndex;
            return operation;
        }

        private static void SetOverride(InputAction action, int mapBindingIndex, string path)
        {
            var bindings = action.m_ActionMap.m_Bindings;
            var binding = bindings[mapBindingIndex];
            binding.overridePath = path;
            bindings[mapBindingIndex] = binding;
        }

        /// <summary>An enabled action reads its controls again through the new paths.</summary>
        private static void Refresh(InputAction action)
        {
            if (action.m_Enabled)
            {
                action.Reevaluate(null);
            }
        }

        private struct BindingOverrideListJson
        {
            public List<BindingOverrideJson> bindings;
        }

        private struct BindingOverrideJson
        {
            public string action;
            public string id;
            public string path;
            public string interactions;
            public string processors;
        }

        public sealed class RebindingOperation : IDisposable
        {
            internal InputAction m_Action;
            internal int m_BindingIndex = -1;
            private readonly List<string> m_IncludePaths = new List<string>();
            private readonly List<string> m_ExcludePaths = new List<string>();
            private readonly List<string> m_CancelPaths = new List<string>();
            private Action<RebindingOperation> m_OnComplete;
            private Action<RebindingOperation> m_OnCancel;
            private Action<RebindingOperation, string> m_OnApplyBinding;
            private bool m_Started;
            private bool m_Completed;
            private bool m_Canceled;

            public InputAction action => m_Action;

            public bool started => m_Started;

            public bool completed => m_Completed;

            public bool canceled => m_Canceled;

            /// <summary>Only controls that one of these paths names (or is a parent of) are taken.</summary>
            public RebindingOperation WithControlsHavingToMatchPath(string path)
            {
                if (string.IsNullOrEmpty(path))
                {
                    throw new ArgumentNullException(nameof(path));
                }
                m_IncludePaths.Add(path);
                return this;
            }

            /// <summary>Controls that this path names (or is a parent of) are never taken.</summary>
            public RebindingOperation WithControlsExcluding(string path)
            {
                if (string.IsNullOrEmpty(path))
                {
                    throw new ArgumentNullException(nameof(path));
                }
                m_ExcludePaths.Add(path);
                return this;
            }

            /// <summary>Pressing a control on this path cancels the operation.</summary>
            public RebindingOperation WithCancelingThrough(string binding)
            {
                // Every call adds another cancel path here; the Input System keeps one cancel
                // binding, so a later call replaces an earlier one.
                if (!string.IsNullOrEmpty(binding))
                {
                    m_CancelPaths.Add(binding);
                }
                return this;
            }

            public RebindingOperation OnComplete(Action<RebindingOperation> callback)
            {
                m_OnComplete = callback;
                return this;
            }

            public RebindingOperation OnCancel(Action<RebindingOperation> callback)
            {
                m_OnCancel = callback;
                return this;
            }

            /// <summary>Replaces the default step that writes the new path as the binding's override.</summary>
            public RebindingOperation OnApplyBinding(Action<RebindingOperation, string> callback)
            {
                m_OnApplyBinding = callback;
                return this;
            }

            public RebindingOperation Start()
            {
                if (m_Started)
                {
                    return this;
                }
                if (m_Action == null)
                {
                    throw new InvalidOperationException("Must set action to rebind before starting rebind operation");
                }
                if (m_Action.enabled)
                {
                    throw new InvalidOperationException("Cannot rebind action '" + m_Action + "' while it is enabled");
                }
                m_Started = true;
                m_Completed = false;
                m_Canceled = false;
                // Pressed controls reach the operation only through OnControlPressed calls that
                // the host makes on the operations in InputSystem.s_Rebinds; the Input System
                // instead listens to incoming device events itself.
                InputSystem.s_Rebinds.Add(this);
                return this;
            }

            public void Cancel()
            {
                if (!m_Started)
                {
                    return;
                }
                StopListening();
                m_Canceled = true;
                m_OnCancel?.Invoke(this);
            }

            public void Dispose()
            {
                StopListening();
            }

            internal void StopListening()
            {
                m_Started = false;
                InputSystem.s_Rebinds.Remove(this);
            }

            /// <summary>Called for each control the host presses while the operation waits.</summary>
            internal void OnControlPressed(ButtonControl control)
            {
                if (!m_Started)
                {
                    return;
                }
                foreach (var cancelPath in m_CancelPaths)
                {
                    if (InputControlPath.MatchesPrefix(cancelPath, control))
                    {
                        Cancel();
                        return;
                    }
                }
                if (m_IncludePaths.Count > 0 && !m_IncludePaths.Exists(p => InputControlPath.MatchesPrefix(p, control)))
                {
                    return;
                }
                if (m_ExcludePaths.Exists(p => InputControlPath.MatchesPrefix(p, control)))
                {
                    return;
                }
                // The first pressed control that passes the cancel, include and exclude checks
                // completes the operation at once; the Input System weighs candidates by actuation
                // and score and can wait for further matches before completing.
                StopListening();
                m_Completed = true;
                var path = control.layoutPath;
                if (m_OnApplyBinding != null)
                {
                    m_OnApplyBinding(this, path);
                }
                else if (m_BindingIndex >= 0)
                {
                    m_Action.ApplyBindingOverride(m_BindingIndex, path);
                }
                else
                {
                    m_Action.ApplyBindingOverride(new InputBinding { overridePath = path });
                }
                m_OnComplete?.Invoke(this);
            }
        }
    }
}
