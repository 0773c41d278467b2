/*
 * Mirrors Unity log messages into an on-screen list. While the component exists it subscribes to
 * Application.logMessageReceived and, for each message, instantiates a text entry under the parent
 * showing a coloured log type and the message's first line. It keeps the 40 newest entries,
 * destroying older ones, and sets the scrollbar value to 0 after each message.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class DebugCatcher : MonoBehaviour
{
    [SerializeField]
    private RectTransform _parent = default;

    [SerializeField]
    private Text _prefab = default;

    [SerializeField]
    private Scrollbar _scrollBar = default;

    private List<Text> _logs = new List<UnityEngine.UI.Text>();

    private void OnNewMessage(string condition, string stackTrace, LogType type)
    {
        Text entry = Instantiate(_prefab, _parent);

        // Gray stays for any log type not listed below.
        string color = "gray";
        switch (type)
        {
            case LogType.Error:
                color = "red";
                break;
            case LogType.Warning:
                color = "orange";
                break;
            case LogType.Log:
                color = "white";
                break;
            case LogType.Exception:
                color = "cyan";
                break;
            case LogType.Assert:
                color = "yellow";
                break;
            default:
                break;
        }

        // Only the first line of the message is shown; the stack trace is not used.
        using (StringReader reader = new StringReader(condition))
        {
            condition = reader.ReadLine();
        }

        entry.text = string.Format("<color={0}>{1}</color>: {2}", color, type.ToString(), condition);

        _logs.Add(entry);
        // Example: the 41st message removes and destroys the first entry, leaving 40.
        if (_logs.Count > 40)
        {
            var first = _logs[0];
            _logs.RemoveAt(0);
            Destroy(first.gameObject);
        }

        _scrollBar.value = 0;
    }

    private void Awake()
    {
        // Removed in OnDestroy so a destroyed catcher stops receiving messages.
        Application.logMessageReceived += OnNewMessage;
    }

    private void OnDestroy()
    {
        Application.logMessageReceived -= OnNewMessage;
    }
}
