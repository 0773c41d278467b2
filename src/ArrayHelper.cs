/*
 * Grows or shrinks an array by one element, replacing the caller's array through ref with a new
 * one.
 */
using UnityEngine;

public static class ArrayHelper
{
    /// <summary>
    /// Appends a default-constructed element and returns it.
    /// </summary>
    public static T AddArrayElement<T>(ref T[] array) where T : new()
    {
        return AddArrayElement(ref array, new T());
    }

    public static T AddArrayElement<T>(ref T[] array, T elToAdd)
    {
        // A null array becomes a one-element array holding the new element.
        if (array == null)
        {
            array = new T[1];
            array[0] = elToAdd;
            return elToAdd;
        }

        T[] tmp = new T[array.Length + 1];

        array.CopyTo(tmp, 0);

        tmp[array.Length] = elToAdd;

        array = tmp;

        return elToAdd;
    }

    public static void DeleteArrayElement<T>(ref T[] array, int index)
    {
        // An out-of-range index logs a warning and leaves the array unchanged.
        if (index >= array.Length || index < 0)
        {
            Debug.LogWarning("invalid index in DeleteArrayElement: " + index);
            return;
        }

        T[] newArray = new T[array.Length - 1];
        int i;

        // Example: length 4, index 1 copies element 0, then elements 2 and 3 into slots 1 and 2 of
        // a length-3 array.
        for (i = 0; i < index; i++)
            newArray[i] = array[i];

        for (i = index + 1; i < array.Length; i++)
            newArray[i - 1] = array[i];

        array = newArray;
    }
}
