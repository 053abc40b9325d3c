using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Converts between typed and untyped collections, and copies public non-class fields to and from
/// Hashtables.
/// </summary>
public class SerializeUtility
{
    /// <summary>
    /// Converts the array to a list.
    /// </summary>
    /// <returns>The array list.</returns>
    /// <param name="data">Data.</param>
    public static ArrayList ArrayToArrayList<T, U>(T[] data, Converter<T, U> converter)
    {
        // Adapter wraps the converted array, so the returned ArrayList is fixed size and Add or
        // Remove throw NotSupportedException.
        return ArrayList.Adapter(Array.ConvertAll<T, U>(data, converter));
    }

    /// <summary>
    /// Converts the list to an array.
    /// </summary>
    /// <returns>The array list to list.</returns>
    /// <param name="data">Data.</param>
    public static U[] ArrayListToArray<T, U>(System.Collections.ArrayList data, Converter<T, U> converter)
    {
        if (data != null)
        {
            // ToArray throws InvalidCastException if any element is not a T. A null list gives an
            // empty array.
            return Array.ConvertAll<T, U>((T[])data.ToArray(typeof(T)), converter);
        }

        return new U[0];
    }

    /// <summary>
    /// Converts the dictonary to hash table.
    /// </summary>
    /// <returns>The dictonary to hash table.</returns>
    /// <param name="data">Data.</param>
    /// <param name="converter">Converter.</param>
    public static Hashtable DictonaryToHashtable<T, U>(Dictionary<string, T> data, Converter<T, U> converter)
    {
        Hashtable hashTable = new Hashtable();

        foreach (string key in data.Keys)
        {
            hashTable[key] = converter(data[key]);
        }

        return hashTable;
    }

    /// <summary>
    /// Converts the hash table to dictonary.
    /// </summary>
    /// <returns>The hash table to dictonary.</returns>
    /// <param name="data">Data.</param>
    /// <param name="converter">Converter.</param>
    public static Dictionary<string, U> HashtableToDictonary<T, U>(Hashtable data, Converter<T, U> converter)
    {
        Dictionary<string, U> dictionary = new Dictionary<string, U>();

        foreach (object key in data.Keys)
        {
            // Keys pass through Convert.ToString, so two keys with the same text collapse into one
            // entry. A value that is not a T throws InvalidCastException.
            dictionary[Convert.ToString(key)] = converter((T)data[key]);
        }

        return dictionary;
    }

    /// <summary>
    /// Serializes the specified object.
    /// </summary>
    /// <param name="obj">Object.</param>
    public static Hashtable Serialize(object obj)
    {
        Hashtable hashData = new Hashtable();

        if (obj != null)
        {
            // Only public fields whose type is not a class are stored: primitives, enums and
            // structs. Strings, arrays and object references are skipped because they are classes.
            FieldInfo[] fields = obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);

            foreach (FieldInfo field in fields)
            {
                if (field.IsPublic)
                {
                    if (!field.FieldType.IsClass)
                    {
                        if (field.FieldType.IsEnum)
                        {
                            // Enums are stored as int and read back with Convert.ToInt32.
                            hashData[field.Name] = Convert.ToInt32(field.GetValue(obj));
                        }
                        else
                        {
                            hashData[field.Name] = field.GetValue(obj);
                        }
                    }
                }
            }
        }

        return hashData;
    }

    /// <summary>
    /// Serializes the specified parent.
    /// </summary>
    /// <param name="parent">Parent.</param>
    public static Hashtable Serialize(Transform parent)
    {
        // With no MonoBehaviour on the parent, its own part is an empty table. Children are keyed
        // by name, so same-named siblings, or a child named like a field, overwrite each other.
        Hashtable hashData = SerializeUtility.Serialize(parent.GetComponent<MonoBehaviour>());
        int numberOfChilds = parent.childCount;

        for (int i = 0; i < numberOfChilds; i++)
        {
            Transform child = parent.GetChild(i);

            hashData[child.name] = SerializeUtility.Serialize(child);
        }

        return hashData;
    }

    /// <summary>
    /// Deserialize the specified object and data.
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="data">Data.</param>
    public static void Deserialize(object obj, Hashtable data)
    {
        if ((obj != null) && (data != null))
        {
            // Fields with no key in data keep their current values.
            FieldInfo[] fields = obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);

            foreach (FieldInfo field in fields)
            {
                if (field.IsPublic)
                {
                    if (!field.FieldType.IsClass)
                    {
                        if (data.ContainsKey(field.Name))
                        {
                            if (field.FieldType.IsEnum)
                            {
                                field.SetValue(obj, Convert.ToInt32(data[field.Name]));
                            }
                            else
                            {
                                // ChangeType rounds to the nearest even number, so 2.5 stored for
                                // an int field becomes 2 and 3.5 becomes 4. Structs such as
                                // Vector3 only pass when stored as that exact type; otherwise it
                                // throws InvalidCastException.
                                field.SetValue(obj, Convert.ChangeType(data[field.Name], field.FieldType));
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Deserialize the parent with the specified data.
    /// </summary>
    /// <param name="parent">Parent.</param>
    /// <param name="data">Data.</param>
    public static void Deserialize(Transform parent, Hashtable data)
    {
        // Null data changes nothing. A child whose entry is missing or is not a Hashtable is left
        // unchanged.
        if (data != null)
        {
            SerializeUtility.Deserialize(parent.GetComponent<MonoBehaviour>(), data);
            int numberOfChilds = parent.childCount;

            for (int i = 0; i < numberOfChilds; i++)
            {
                Transform child = parent.GetChild(i);

                if (data.ContainsKey(child.name))
                {
                    SerializeUtility.Deserialize(child, data[child.name] as Hashtable);
                }
            }
        }
    }
}
