// Stand-in for the Input System's UnityEngine.InputSystem.InputBinding: one binding of an action (path, override, composite flags).
using System;

namespace UnityEngine.InputSystem
{
    [Serializable]
    public struct InputBinding
    {
        public InputBinding(string path, string action = null, string groups = null, string processors = null, string interactions = null, string name = null)
        {
            this.path = path;
            this.action = action;
            this.groups = groups;
            this.processors = processors;
            this.interactions = interactions;
            this.name = name;
            id = Guid.Empty;
            overridePath = null;
            isComposite = false;
            isPartOfComposite = false;
        }

        /// <summary>The binding's name; for a part of a composite, the part it fills ("Negative", "up", ...).</summary>
        public string name { get; set; }

        public Guid id { get; set; }

        public string path { get; set; }

        /// <summary>Path that replaces <see cref="path"/> while set; null when there is no override.</summary>
        public string overridePath { get; set; }

        public string effectivePath => overridePath ?? path;

        public string groups { get; set; }

        /// <summary>Name of the action the binding triggers.</summary>
        public string action { get; set; }

        public string interactions { get; set; }

        public string processors { get; set; }

        public bool isComposite { get; set; }

        public bool isPartOfComposite { get; set; }

        /// <summary>
        /// True when every field set on this mask (path, action, name, groups, id) agrees with the
        /// binding; a mask with nothing set takes every binding.
        /// </summary>
        internal bool Matches(InputBinding binding)
        {
            if (path != null && !string.Equals(path, binding.path, StringComparison.OrdinalIgnoreCase)
                && !string.Equals(path, binding.effectivePath, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (action != null && !string.Equals(action, binding.action, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (name != null && !string.Equals(name, binding.name, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (id != Guid.Empty && id != binding.id)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(groups))
            {
                if (string.IsNullOrEmpty(binding.groups))
                {
                    return false;
                }
                var wanted = groups.Split(';', StringSplitOptions.RemoveEmptyEntries);
                var have = binding.groups.Split(';', StringSplitOptions.RemoveEmptyEntries);
                var found = false;
                foreach (var group in wanted)
                {
                    if (Array.Exists(have, g => string.Equals(g, group, StringComparison.OrdinalIgnoreCase)))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    return false;
                }
            }
            return true;
        }

        public override string ToString()
        {
            var text = effectivePath ?? string.Empty;
            if (!string.IsNullOrEmpty(action))
            {
                text = action + ":" + text;
            }
            if (isComposite && !string.IsNullOrEmpty(name))
            {
                text = name + (text.Length > 0 ? " " + text : string.Empty);
            }
            return text;
        }
    }
}
