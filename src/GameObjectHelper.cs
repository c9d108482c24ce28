/*
 * Finds a named object anywhere below another, depth first, checking each child before that
 * child's own descendants. It also instantiates a prefab at a position and parents it.
 */
using UnityEngine;

public static class GameObjectHelper
{
    /// <summary>
    /// The first descendant with that name, depth first; null if there is none.
    /// </summary>
    public static GameObject FindInChildren(GameObject gameObject, string name)
    {
        foreach (Transform child in gameObject.transform)
        {
            if (child.name == name)
                return child.gameObject;
            // A match deep inside an earlier child wins over a later sibling with that name.
            GameObject found = FindInChildren(child.gameObject, name);
            if (found != null)
                return found;
        }
        return null;
    }

    public static GameObject Create(GameObject prefab, Transform parent, Vector3 position)
    {
        GameObject created = Object.Instantiate(prefab, position, Quaternion.identity);
        created.transform.SetParent(parent);
        return created;
    }
}
