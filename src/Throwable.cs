/*
 * Runs a thrown grenade in a networked game. After a server timer it either flashes nearby players
 * or damages nearby damageable objects, then destroys itself across the network. The server does
 * the area query. A flash is applied directly when the player is controlled on that machine and is
 * otherwise sent to that player's client, where the screen and line-of-sight checks use the local
 * main camera. Clients spawn the explosion effect when the object stops on them. The behaviour is
 * picked by nameThrow, and "shield" skips both the timer and the effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;


public class Throwable : NetworkBehaviour
{
    [Header("Stats")]
    [SerializeField] public float coefForce;
    [SerializeField] public Rigidbody rb;
    [SerializeField] public GameObject prefabThrow;
    [SerializeField]    public float radius;
    [SerializeField] private float timeExplode;
    [SerializeField] public string nameThrow;
    [SerializeField] private GameObject fxExplode;
    [Header("Flash")]
    [SerializeField] private float flashCoefRevertWhiteFade;
    [Header("Frag")]
    [SerializeField] public float dammage;
    [Header("RefThrower")]
    public WeaponController refPlayerThrower;
    [Header("Sound")]
    [SerializeField] private SoundManager soundManager;

    private void OnDrawGizmos()
    {
        Gizmos.DrawSphere(transform.position, radius);
    }

    [Server]
    public IEnumerator StartTimer()
    {
        // A shield returns at once, so no effect, sound or destruction comes from this coroutine.
        if (nameThrow == "shield") yield break;
        yield return new WaitForSeconds(timeExplode);
        CheckDistAoe();
        if (soundManager != null)
        {
            soundManager.PlaySound(nameThrow, transform.position);
        }
        // Destroying through the server removes the object on every client, which runs
        // OnStopClient there and spawns the explosion effect.
        NetworkServer.Destroy(gameObject);
    }
    
    private bool IsOnScreen()
    {
        Vector3 viewportPoint = Camera.main.WorldToViewportPoint(transform.position);
       
        // Check if the viewport point is on screen
        return viewportPoint.x > 0 && viewportPoint.x < 1 && viewportPoint.y > 0 && viewportPoint.y < 1 &&
               viewportPoint.z > 0;
    }
    
    private bool IsObstacle()
    {
        if (Camera.main == null)
        {
            return false;
        }
        
        // Get the direction between the camera and the object
        Ray ray = new Ray(Camera.main.transform.position, transform.position - Camera.main.transform.position);
    
        // Perform the raycast
        RaycastHit hit;
        
        LayerMask targetableLayers = ~LayerMask.GetMask("Targetable", "Ignore Raycast","Interactable","DroppedGun");

        // Returns true when the ray, out to 100 units, hits nothing or hits something else first,
        // so the flash lands only when this object is the first thing seen.
        return !Physics.Raycast(ray, out hit, 100, targetableLayers) || hit.transform.gameObject != gameObject;
    }
    
    [TargetRpc]
    private void TargetFlash(NetworkConnection _conn, GroundPlayerSystem _go)
    {
        if (IsOnScreen() && !IsObstacle())
        {
            _go.localUI.GetComponent<FlashBangUi>().FadeBang(flashCoefRevertWhiteFade);
        }
    }
    
    [Server]
    private void CheckDistAoe()
    {
        HashSet<IDamageable> damaged = new HashSet<IDamageable>();
        // Récupère tout les collider dans un rayon
        foreach (Collider col in Physics.OverlapSphere(transform.position, radius))
        {
            IDamageable gotAgent;
            
            if(nameThrow== "flash")
            {
                GroundPlayerSystem gotPlayer = col.gameObject.GetComponent<GroundPlayerSystem>();
                
                if (gotPlayer == null)
                {
                    gotPlayer = col.gameObject.GetComponentInParent<GroundPlayerSystem>();
                    if (gotPlayer == null)
                    {
                        continue;
                    }
                }

                // A player with authority here is controlled on the server machine itself, so its
                // UI is faded directly instead of through an RPC.
                if (gotPlayer.hasAuthority)
                {
                    if (IsOnScreen() && !IsObstacle())
                    {
                        gotPlayer.localUI.GetComponent<FlashBangUi>().FadeBang(flashCoefRevertWhiteFade);
                    }
                }
                else
                {
                    TargetFlash(gotPlayer.connectionToClient, gotPlayer);
                }
                
            }
            else
            {
                gotAgent = col.gameObject.GetComponent<IDamageable>();
                
                if (gotAgent == null)
                {
                    gotAgent = col.gameObject.GetComponentInParent<IDamageable>();
                    if (gotAgent == null)
                    {
                        continue;
                    }
                }
                // A target reached through several colliders is damaged only once.
                if (!damaged.Add(gotAgent)) continue;
                // Damage lands at the collider point nearest the blast centre.
                gotAgent.TakeDamage(dammage,col.ClosestPoint(transform.position), refPlayerThrower.gameObject);
                // The thrower gets a hit marker for each distinct target damaged.
                refPlayerThrower.HitMarkerActive();
            }
        }
    }
    
    [Client]
    private void CreateFxExplosion()
    {
        Instantiate(fxExplode,transform.position, Quaternion.Euler(-90, 0, 0));
    }

    public override void OnStopClient()
    {
        if (nameThrow == "shield") return;
        CreateFxExplosion();
    }
}
