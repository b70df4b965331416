/*
 * Destroys a decal after timeToDelete seconds unless linkObject is set. If it is set, the child is
 * reparented to that transform and only the wrapper is destroyed, so the child stays attached to
 * the linked object.
 */
using UnityEngine;
using Mirror;

/// <summary>
/// Delete DecalsObject over time and link DecalsObject to an other Object
/// </summary>

public class DecalsDeleteWrapper : NetworkBehaviour
{
    private float curTime;
    [SerializeField] private float timeToDelete = 4f;

    [HideInInspector]
    [SyncVar]
    public Transform linkObject;
    [SerializeField] private GameObject child;

    private void Start()
    {
        curTime = timeToDelete;
    }
    public void LinkObject(Transform objToLink)
    {
        // A null argument is ignored, leaving any earlier link in place.
        if(objToLink != null)
        {
            linkObject = objToLink;
        }
    }

    void Update()
    {
        if(linkObject != null)
        {
            child.transform.SetParent(linkObject);
            Destroy(gameObject);
        }
        else
        {
            curTime -= Time.deltaTime;

            if (curTime <= 1f)
            {
                if (curTime <= 0f)  
                {
                    Destroy(gameObject);
                }
            }
            // Passes the remaining seconds to the shader's Alpha property, so the value falls to
            // zero as the decal expires.
            GetComponentInChildren<MeshRenderer>().material.SetFloat("Alpha", curTime);
        }
    }
}
