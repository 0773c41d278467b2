/*
 * A list of string key/value flags saved with the game, with typed reads and writes that convert
 * to and from strings. Lookups scan the list for the first matching key. SetFlag updates a flag in
 * place or appends a new one, and raises OnFlagUpdate either way. DeleteFlag removes a flag
 * without raising the event, and does nothing for an unknown key.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SaveSystem
{
    [Serializable]
    public class SFlag
    {
        public string Key;
        public string Value;
        public SFlag(string key, string value)
        {
            Key = key;
            Value = value;
        }

        /// <summary>
        /// A null Value gives null instead of converting. Otherwise Convert.ChangeType parses the
        /// string, turning "True" into true or "12" into 12, and throws if the text does not fit T.
        /// </summary>
        public T? GetFlagValue<T>() where T : struct, IConvertible
        {
            if (Value == null)
            {
                return null;
            }

            return (T)Convert.ChangeType(Value, typeof(T));
        }
    }

    [Serializable]
    public class FlagsContainer
    {
        [SerializeField, JsonProperty] private List<SFlag> _flags = new List<SFlag>();
        [JsonIgnore] public List<SFlag> Flags => _flags;

        public event Action<SFlag> OnFlagUpdate;

        /// <summary>
        /// Keys are compared with string ==, which is ordinal and case-sensitive; the first match
        /// wins.
        /// </summary>
        public SFlag GetFlagInstance(string key)
        {
            for (int i = 0; i < _flags.Count; i++)
            {
                if (_flags[i].Key == key)
                {
                    return _flags[i];
                }
            }
            return null;
        }

        public string GetFlagValue(string key)
        {
            var flag = GetFlagInstance(key);
            if (flag == null)
            {
                return null;
            }
            return flag.Value;
        }
        public T? GetFlagValue<T>(string key) where T : struct, IConvertible
        {
            var flag = GetFlagInstance(key);
            if(flag == null)
            {
                return null;
            }

            return flag.GetFlagValue<T>();
        }

        /// <summary>
        /// A missing flag or a null value reads as false.
        /// </summary>
        public bool GetFlagValueBool(string key)
        {
            var flagValue = GetFlagValue<bool>(key);
            return flagValue != null ? flagValue.Value : false;
        }

        public void SetFlag(string key, string value)
        {
            var flag = GetFlagInstance(key);
            if (flag != null)
            {
                flag.Value = value;
            }
            else
            {
                Debug.Log($"Creating new flag: <{key}:{value}>");
                flag = new SFlag(key, value);
                _flags.Add(flag);
            }

            OnFlagUpdate?.Invoke(flag);

        }

        /// <summary>
        /// The value is stored with ToString and read back with GetFlagValue&lt;T&gt;; for example,
        /// true is written as "True", which Convert parses back.
        /// </summary>
        public void SetFlag<T>(string key, T value) where T : struct, IConvertible
        {
            SetFlag(key, value.ToString());
        }

        public void DeleteFlag(string key)
        {
            var flag = GetFlagInstance(key);
            if (flag != null)
            {
                _flags.Remove(flag);
            }
        }
    }
}
