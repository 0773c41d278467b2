/*******************************************************************
* DATE:       2023-01-07
* FILENAME:   EditorLinksSO.cs
* PURPOSE:    Container holding assets on which runtime scripts of different classes depend,
*             without creating an unnecessary monobehaviour singleton just for serializing fields.
* DESCRIPTION:  e.g. PlayerSpellsHolder depends on the <PlayerSpellsHolderHUD> prefab.
*********************************************************************/

using UnityEngine;
        
[CreateAssetMenu(fileName = "EditorLinks", menuName = "Global SO/Editor Links Container")]
public class EditorLinksSO : ScriptableObject
{
    public Material SpriteRotationMaterial;
    public Material SpriteDefaultMaterial;
    public GameObject PlayerPrefab;
}
