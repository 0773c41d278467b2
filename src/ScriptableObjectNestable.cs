/*
 * Base for ScriptableObjects created as children of another asset. Both factory methods create an
 * instance, name it and call the InitInternal hook before returning it; DeleteNestable destroys
 * the object, and DeepClone is an empty hook for subclasses that own other objects.
 */
using UnityEngine;

public class ScriptableObjectNestable : ScriptableObject
{
    public static T CreateNestedInstance<T>(ScriptableObject parentAsset, string fileName) where T : ScriptableObjectNestable
    {
        T nestedInstance = ScriptableObject.CreateInstance<T>();
        nestedInstance.name = fileName;
        nestedInstance.InitInternal();
        return nestedInstance;
    }

    public static ScriptableObjectNestable CreateNestedInstance(System.Type nestedType, ScriptableObject parentAsset, string fileName)
    {
        Debug.Log("Attempting SO creation: " + nestedType.ToString());
        // The as-cast yields null for a type not derived from ScriptableObjectNestable, which the
        // next check reports.
        ScriptableObjectNestable nestedInstance = ScriptableObject.CreateInstance(nestedType) as ScriptableObjectNestable;
        if (nestedInstance == null)
            {
            Debug.LogError("Need type inherited from ScriptableObjectNestable");
            return null;
        }

        nestedInstance.name = fileName;
        nestedInstance.InitInternal();
        return nestedInstance;
    }

    /// <summary>
    /// Runs once per factory creation, after the name is set; instances made any other way skip it.
    /// </summary>
    protected virtual void InitInternal()
    {
    }

    public virtual void DeepClone()
    {
    }

    public virtual void DeleteNestable()
    {
        // Passing true lets DestroyImmediate destroy the object even when it is an asset.
        DestroyImmediate(this, true);
    }

    protected void SetDirty()
    {
    }
}
