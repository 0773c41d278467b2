/*
 * A nestable ScriptableObject that owns an ordered list of other nestable objects. It creates
 * elements through CreateNestedInstance, appends them, and destroys each element it removes.
 * DeepClone swaps every element for an instantiated copy and recurses into it, so a clone shares
 * no elements with its source. DeleteNestable destroys all children before the list itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ReordableSOList : ScriptableObjectNestable
{
    /// <summary>
    /// Stores an element type by name since Unity cannot serialize System.Type; ToType returns null
    /// when Type.GetType cannot resolve the name.
    /// </summary>
    [Serializable]
    public struct SOListContentType
    {
        public string TypeStr;
        public string Label;

        public SOListContentType(Type type, string label)
        {
            TypeStr = type.ToString();
            Label = label;
        }
        public Type ToType()
        {
            return Type.GetType(TypeStr);
        }
    }

    [SerializeField] private string _label = "Reordable SO List";
    [SerializeField] protected List<ScriptableObjectNestable> _list = new List<ScriptableObjectNestable>();
    [SerializeField] protected SOListContentType[] _addTypes = new SOListContentType[0];
    public List<ScriptableObjectNestable> List { get { return _list; } }
    public string Label { get { return _label; } set { _label = value; } }

    public SOListContentType[] GetAvailableElementTypes()
    {
        return _addTypes;
    }

    public void SetAvailableElementTypes(params SOListContentType[] addTypes)
    {
        _addTypes = addTypes;
    }

    /// <summary>
    /// The element is named from T's full name, e.g. "Nested SO Element: MyNamespace.MyType".
    /// </summary>
    public T AddNew<T>(string fileName) where T: ScriptableObjectNestable
    {
        T newObject = CreateNestedInstance<T>(this, "Nested SO Element: " + typeof(T).ToString());

        _list.Add(newObject);
        SetDirty();

        return newObject;
    }

    /// <summary>
    /// Takes the element name from fileName.
    /// </summary>
    public virtual ScriptableObjectNestable AddNew(Type nestedType, string fileName)
    {
        ScriptableObjectNestable newObject = CreateNestedInstance(nestedType, this, fileName);

        _list.Add(newObject);
        SetDirty();

        return newObject;
    }

    /// <summary>
    /// Returns null when the element is not a T; an index outside the list throws.
    /// </summary>
    public virtual T GetAtIndex<T>(int index) where T : ScriptableObjectNestable
    {
        return _list[index] as T;
    }

    public int GetCount()
    {
        return _list.Count;
    }

    /// <summary>
    /// Resolves the element and uses the object overload, so removal and destruction follow one
    /// path.
    /// </summary>
    public void Delete(int index)
    {
        Delete(_list[index]);
    }

    /// <summary>
    /// Deleting an object not in the list does nothing; it is removed from the list before being
    /// destroyed.
    /// </summary>
    public virtual void Delete(ScriptableObjectNestable target)
    {
        if (_list.Contains(target))
        {
            _list.Remove(target);
            target.DeleteNestable();
            SetDirty();
        }
    }

    public virtual void DeleteAllListElements()
    {
        // Walks from the end so each removal shrinks the list without shifting elements not yet
        // visited.
        for (int i = _list.Count - 1; i >= 0; i--)
        {
            Delete(i);
        }
    }

    /// <summary>
    /// Each element is replaced by its Instantiate copy before DeepClone runs on that copy, so
    /// nested lists copy their own children too; a two-element list ends with two new objects.
    /// </summary>
    public override void DeepClone()
    {
        base.DeepClone();

        for (int i = 0; i < _list.Count; i++)
        {
            _list[i] = Instantiate(_list[i]);
            _list[i].DeepClone();
        }
    }

    [ContextMenu("Delete Nestable")]
    public override void DeleteNestable()
    {
        DeleteAllListElements();
        base.DeleteNestable();
    }
}
