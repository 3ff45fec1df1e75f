/*
 * Keeps deactivated copies of prefabs for reuse through two static maps that every caller shares:
 * _prefabOf ties each copy Spawn instantiated to its prefab, and _despawned holds a stack of
 * returned copies per prefab. Spawn pops that stack until it finds a live copy, which it moves and
 * reactivates, and instantiates only when the stack runs dry. Despawn deactivates any object but
 * stacks only those that Spawn made.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses copies of a prefab: Despawn deactivates a copy and Spawn hands it out again.
/// </summary>
public static class SimplePool
{
    private static readonly Dictionary<GameObject, Stack<GameObject>> _despawned = new Dictionary<GameObject, Stack<GameObject>>();
    private static readonly Dictionary<GameObject, GameObject> _prefabOf = new Dictionary<GameObject, GameObject>();

    public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        Stack<GameObject> despawned;
        if (_despawned.TryGetValue(prefab, out despawned))
        {
            while (despawned.Count > 0)
            {
                GameObject obj = despawned.Pop();
                // A copy destroyed with its scene is dropped.
                if (obj != null)
                {
                    // Position and rotation are set before SetActive, so scripts woken by it
                    // already see the new pose.
                    obj.transform.position = position;
                    obj.transform.rotation = rotation;
                    obj.SetActive(true);
                    return obj;
                }
            }
        }

        GameObject copy = Object.Instantiate(prefab, position, rotation);
        _prefabOf[copy] = prefab;
        return copy;
    }

    public static void Despawn(GameObject obj)
    {
        obj.SetActive(false);

        GameObject prefab;
        if (_prefabOf.TryGetValue(obj, out prefab))
        {
            if (!_despawned.ContainsKey(prefab))
            {
                _despawned[prefab] = new Stack<GameObject>();
            }
            _despawned[prefab].Push(obj);
        }
    }
}
