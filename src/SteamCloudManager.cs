/*
 * A singleton exposing a read-only SyncComplete flag, false until set, beside a list of save slot
 * names filled in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;
using SaveSystem;
using Newtonsoft.Json;

public class SteamCloudManager : Singleton<SteamCloudManager>
{
    [SerializeField] private List<string> _saveSlotsNames;

    private bool _syncComplete = false;
    public bool SyncComplete => _syncComplete;
}
