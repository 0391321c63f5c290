using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool for one prefab key. The first inactive object is handed out again. Only destroyed objects
/// are removed.
/// </summary>
public class ObjectList  {

    List<GameObject> listObject;
    public List<GameObject> ListObject
    {
        get
        {
            if(listObject==null)
            {
                listObject = new List<GameObject>();
            }
            return listObject;
        }
        set
        {
            listObject = value;
        }
    }
 
   public  GameObject GetInstance(string prefabKey)
    {
        for (int i = 0; i < ListObject.Count; i++)
        {
            // A destroyed pooled object is dropped from the list.
            if(ListObject[i]==null)
            {
                ListObject.RemoveAt(i--);
                continue;
            }

            if (!ListObject[i].activeSelf)
            {
                ListObject[i].SetActive(true);             
                return ListObject[i];
            }
        }
        GameObject obj = GameObject.Instantiate(Prefabmanager.GetInstance(prefabKey));
        ListObject.Add(obj);
        return obj;
    } 

}
