/*
 * Keeps one ObjectList pool for each prefab key in a static dictionary that is created on first
 * use. GetActiveGameObject hands out a pooled or new instance. CallBack returns an object by
 * deactivating it.
 */
using System.Collections.Generic;
using UnityEngine;
public class ObjectListManager  {
    static Dictionary<string, ObjectList> objectListDic;
    public static Dictionary<string,ObjectList> ObjectListDic
    {
        get
        {
             if (objectListDic == null)
            {
                objectListDic = new Dictionary<string, ObjectList>();
            }
            return objectListDic;
        }
        set
        {
            objectListDic = value;
        }
    }
    public static ObjectList GetObjectList(string prefabKey)
    {
        ObjectList objectList;
        // The first request for a key creates an empty pool and stores it, so later calls reuse
        // that pool.
        if (ObjectListDic.ContainsKey(prefabKey))
        {
            objectList = objectListDic[prefabKey];
        }
        else
        {
            objectList = new ObjectList();
            ObjectListDic.Add(prefabKey, objectList);
        }
        return objectList;
    }
    public static GameObject GetActiveGameObject(string prefabKey)
    {
        
        ObjectList list = GetObjectList(prefabKey);
        return list.GetInstance(prefabKey);
        
    }

    public static void CallBack(GameObject gameObject)
    {
        // Deactivating is the whole return step, because ObjectList.GetInstance hands out inactive
        // objects again.
        gameObject.SetActive(false);
    }
}
