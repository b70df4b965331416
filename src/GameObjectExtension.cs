/*
 * Extension methods that set the layer of a GameObject, and optionally of all its descendants, by
 * layer name or by layer index.
 */
using UnityEngine;

public static class GameObjectExtension
{
    //Change all GO childrens and itself layer
    public static void ChangeLayers(this GameObject _go, string _layerName, bool _recursive = false)
    {
        _go.layer = LayerMask.NameToLayer(_layerName);

        if (_recursive)
        {
            foreach (Transform child in _go.transform)
            {
                child.gameObject.layer = LayerMask.NameToLayer(_layerName);
                // The recursive call also visits the child's own children, so the whole hierarchy
                // below _go is covered.
                ChangeLayers(child.gameObject, _layerName, _recursive);
            }
        }
    }

    public static void ChangeLayers(this GameObject _go, int _layer, bool _recursive = false)
    {
        // The index is turned into its layer name and then handled by the string overload.
        ChangeLayers(_go, LayerMask.LayerToName(_layer), _recursive);
    }
}
