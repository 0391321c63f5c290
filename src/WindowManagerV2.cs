using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows views from their prefabs, Resources/Prefabs/View/&lt;viewName&gt;, and closes them by
/// layer. Views shown on one layer stack: CloseView closes the one shown last.
/// </summary>
public static class WindowManagerV2
{
    private static Dictionary<int, List<GameObject>> mLayerViews = new Dictionary<int, List<GameObject>>();

    /// <summary>
    /// The flags and sortingOrder only dress the view on a device (a title bar, a full-screen
    /// mask); here they change nothing. Returns the shown view, or null when it has no prefab.
    /// </summary>
    public static GameObject ShowView(string viewName, int layer = Layer.STONE_BLAST_WIN, bool fullScreen = true, bool titleBar = true, bool mask = true, int sortingOrder = 0)
    {
        GameObject prefab = Resources.Load<GameObject>("Prefabs/View/" + viewName);
        if (prefab == null)
        {
            Debug.LogError("WindowManagerV2: no view prefab " + viewName);
            return null;
        }
        GameObject view = Object.Instantiate(prefab);
        if (!mLayerViews.ContainsKey(layer))
        {
            mLayerViews[layer] = new List<GameObject>();
        }
        mLayerViews[layer].Add(view);
        return view;
    }

    /// <summary>
    /// Views destroyed some other way, for example with their scene, are skipped.
    /// </summary>
    public static void CloseView(int layer)
    {
        List<GameObject> views;
        if (!mLayerViews.TryGetValue(layer, out views))
        {
            return;
        }
        while (views.Count > 0)
        {
            GameObject view = views[views.Count - 1];
            views.RemoveAt(views.Count - 1);
            if (view != null)
            {
                Object.Destroy(view);
                return;
            }
        }
    }
}
