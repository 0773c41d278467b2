/// <summary>
/// Two strings kept together, for example the two flag keys that a behaviour query reads.
/// </summary>
[System.Serializable]
public class StringPair
{
    public string String1;
    public string String2;
}
