/*
 * Holds a fixed key string and value string.
 */
using UnityEngine;

public class TEMP_SaveSystemTest : MonoBehaviour
{
    private string _flagValue = "value";
    private string _flagKey = "key";
}
