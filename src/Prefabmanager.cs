/*
 * Loads prefabs from Resources by key and caches each one in a static dictionary that is created
 * when first read.
 */
using System.Collections.Generic;
using UnityEngine;

public class Prefabmanager {

    public static Dictionary<string, GameObject> PrefabDic { get {
            if(prefabDic==null)
            {
                prefabDic = new Dictionary<string, GameObject>();
            }
            return prefabDic;}
            set {
                prefabDic = value;
            } }

    static Dictionary<string, GameObject> prefabDic;

    public static GameObject GetInstance(string prefabKey)
    {
        GameObject prefab;
        if (PrefabDic.ContainsKey(prefabKey))
        {
            prefab = PrefabDic[prefabKey];
        }
        else
        {
            // Resources.Load gives null for a path it cannot find. That null is cached too, so
            // later calls return null without loading again.
            prefab = Resources.Load<GameObject>(prefabKey);
            PrefabDic.Add(prefabKey, prefab);
        }
        return prefab;
    }
}
