// Stand-in for TrashMan (asset-store package, prime31's object pool): a scene component that spawns GameObjects
// from the prefab of a name (Resources.Load<GameObject>(name)) and takes them back on despawn, deactivated and kept
// under itself for reuse by the next spawn of the same name.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrashMan : MonoBehaviour
{
    // How many despawned objects are kept per name; the rest are destroyed.
    const int PoolLimitPerName = 64;

    static TrashMan _instance;

    readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
    readonly Dictionary<string, Stack<GameObject>> _bins = new Dictionary<string, Stack<GameObject>>();
    readonly Dictionary<GameObject, string> _names = new Dictionary<GameObject, string>();   // object -> pool name
    readonly Dictionary<GameObject, int> _uses = new Dictionary<GameObject, int>();          // object -> spawn count
    readonly HashSet<GameObject> _despawned = new HashSet<GameObject>();

    // The TrashMan of the loaded scene, or null when there is none.
    public static TrashMan Instance
    {
        get
        {
            if (!_instance) _instance = FindObjectOfType<TrashMan>();
            return _instance;
        }
    }

    void Awake()
    {
        if (!_instance) _instance = this;
    }

    void OnDestroy()
    {
        if (ReferenceEquals(_instance, this)) _instance = null;
    }

    // The game sizes its pools by the device (0.5 on a low-end one); here every name keeps the same limit.
    public void Init(float scale)
    {
    }

    public static GameObject spawn(string name)
    {
        return Spawn(name, false, Vector3.zero, Quaternion.identity);
    }

    public static GameObject spawn(string name, Vector3 position, Quaternion rotation)
    {
        return Spawn(name, true, position, rotation);
    }

    static GameObject Spawn(string name, bool placed, Vector3 position, Quaternion rotation)
    {
        TrashMan pool = Instance;
        if (!pool)
        {
            Debug.LogError("TrashMan: no TrashMan in the scene; '" + name + "' is spawned without pooling");
            GameObject prefab = Resources.Load<GameObject>(name);
            if (prefab == null) { Debug.LogError("TrashMan: no prefab named '" + name + "'"); return null; }
            return placed ? Instantiate(prefab, position, rotation) : Instantiate(prefab);
        }
        return pool.SpawnFromPool(name, placed, position, rotation);
    }

    GameObject SpawnFromPool(string name, bool placed, Vector3 position, Quaternion rotation)
    {
        GameObject go = null;
        Stack<GameObject> bin;
        if (_bins.TryGetValue(name, out bin))
            while (bin.Count > 0 && go == null)
            {
                GameObject candidate = bin.Pop();
                _despawned.Remove(candidate);
                if (candidate) go = candidate;
                else Forget(candidate, false);
            }

        if (go != null)
        {
            go.transform.SetParent(null, true);
            if (placed) { go.transform.position = position; go.transform.rotation = rotation; }
            go.SetActive(true);
        }
        else
        {
            GameObject prefab;
            if (!_prefabs.TryGetValue(name, out prefab) || prefab == null)
            {
                prefab = Resources.Load<GameObject>(name);
                if (prefab == null) { Debug.LogError("TrashMan: no prefab named '" + name + "'"); return null; }
                _prefabs[name] = prefab;
            }
            go = placed ? Instantiate(prefab, position, rotation) : Instantiate(prefab);
            _names[go] = name;
            _uses[go] = 0;
        }
        _uses[go]++;
        return go;
    }

    // Deactivates the object and keeps it for the next spawn of its name; an object that TrashMan did not spawn
    // is destroyed.
    public static void despawn(GameObject go)
    {
        if (!go) return;
        TrashMan pool = Instance;
        if (!pool || !pool._names.ContainsKey(go)) { Destroy(go); return; }
        pool.Despawn(go);
    }

    void Despawn(GameObject go)
    {
        if (_despawned.Contains(go)) return;
        string name = _names[go];
        Stack<GameObject> bin;
        if (!_bins.TryGetValue(name, out bin)) _bins[name] = bin = new Stack<GameObject>();
        if (bin.Count >= PoolLimitPerName) { Forget(go, true); return; }
        go.SetActive(false);
        go.transform.SetParent(transform, false);
        _despawned.Add(go);
        bin.Push(go);
    }

    public static void despawnAfterDelay(GameObject go, float delay)
    {
        if (!go) return;
        TrashMan pool = Instance;
        if (!pool) { Destroy(go, delay); return; }
        int use;
        pool._uses.TryGetValue(go, out use);
        pool.StartCoroutine(pool.DespawnLater(go, use, delay));
    }

    IEnumerator DespawnLater(GameObject go, int use, float delay)
    {
        yield return new WaitForSeconds(delay);
        int now;
        _uses.TryGetValue(go, out now);
        // Skipped if the object is gone, already back in the pool, or spawned again since.
        if (go && now == use && !_despawned.Contains(go)) despawn(go);
    }

    void Forget(GameObject go, bool destroy)
    {
        _names.Remove(go);
        _uses.Remove(go);
        _despawned.Remove(go);
        if (destroy && go) Destroy(go);
    }
}
