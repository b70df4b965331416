/*
 * Runs a networked, team-coloured shield that takes damage on the server and fades in and out
 * through the dissolve value of a ForceShieldWall. Start fills its durability, sets dissolve to 1
 * and begins the fade-in. Update lowers dissolve toward 0 and, once the shield is broken, raises
 * it again and destroys the object. Damage enters through IDamageable.TakeDamage and counts only
 * on an active server. Hit marks are sent to clients through an RPC.
 */
using UnityEngine;

using Mirror;

public class ShieldPortatif : NetworkBehaviour, IDamageable
{
    [SerializeField] private SoundManager soundManager;
    public float shieldDurabilityMax;
    [SyncVar]
    public float curShieldDurability;
    [SyncVar]
    public bool shieldActive;
    [SyncVar]
    private bool shieldIsDissolving;
    [SyncVar]
    public Team team;
    public Team Networkteam { get => team; set => team = value; }

    [ColorUsage(true, true)]
    [SerializeField] Color _blueTeam;
    [ColorUsage(true, true)]
    [SerializeField] Color _redTeam;

    private ForceShieldWall shieldController;
    [SyncVar] private bool isDestroy;

    // Start is called before the first frame update
    void Start()
    {
        curShieldDurability = shieldDurabilityMax;
        shieldController = GetComponent<ForceShieldWall>();
        shieldController.dissolveValue = 1;
        shieldController.visibilyValue = 1;
        shieldActive = true;
        shieldIsDissolving = true;
        soundManager.PlaySoundOneTime("ShieldOn");
        InitColorShield();
    }

    public void InitColorShield()
    {
        // Durability is reset here too, so calling this later refills the shield.
        curShieldDurability = shieldDurabilityMax;
        shieldController = GetComponent<ForceShieldWall>();
        // A team other than BLUE or RED keeps the wall's existing colour.
        if (team == Team.BLUE)
        {
            shieldController._color = _blueTeam;
        }
        else
        {
            if (team == Team.RED)
                shieldController._color = _redTeam;
        }
    }

    // Update is called once per frame
    void Update()
    {
        UpdateShield();
    }

    void UpdateShield()
    {
        // Fade-in: dissolve falls from 1 to 0 at one unit per second, so the shield is fully
        // visible after about one second.
        if (shieldIsDissolving && !isDestroy)
        {
            if (shieldController.dissolveValue > 0)
            {
                shieldController.dissolveValue = shieldController.dissolveValue - Time.deltaTime;
            }
            else if (shieldController.dissolveValue <= 0)
            {
                shieldIsDissolving = false;
            }
        }

        // Breaking stops the fade-in and reverses it, and the object is destroyed once dissolve
        // reaches 1 again, within about one second.
        if (isDestroy)
        {
            shieldController.dissolveValue = shieldController.dissolveValue + Time.deltaTime;
            if (shieldController.dissolveValue >= 1)
            {
                Destroy(gameObject);
            }
        }
    }

    [Server]
    public void CmdTakeDamage(float value, Vector3 hitPos)
    {
        if (isDestroy == false)
        {
            // Durability can go below zero: 100 durability hit for 150 leaves -50, and the shield
            // breaks only on the next hit.
            if (curShieldDurability > 0)
            {
                curShieldDurability = curShieldDurability - value;
            }
            else
            {
                if (curShieldDurability <= 0)
                {
                    RpcShieldOff();
                    shieldIsDissolving = false;
                    isDestroy = true;
                }
            }
            // The hit mark is also sent on the hit that breaks the shield.
            HitShield(hitPos, value);
        }
    }

    [ClientRpc]
    private void RpcShieldOff() => soundManager.PlaySoundOneTime("ShieldOff");

    [ClientRpc]
    private void HitShield(Vector3 hitPos, float damage)
    {
        // Mark size scales with damage: 25 damage gives 0.5; zero damage gives 0.1 so a mark still
        // shows.
        float hitSize = damage / 50;
        if(hitSize == 0) { hitSize = 0.1f; }
        shieldController.AddHit(hitPos, hitSize, hitSize);
    }

    void IDamageable.TakeDamage(float _damage, Vector3 hitPos, GameObject _damager)
    {
        // On a client this does nothing, so durability changes only on the server and reaches
        // clients through the SyncVar.
        if (isServer && NetworkServer.active)
        {
            CmdTakeDamage(_damage, hitPos);
        }
    }

    public Team GetTeam()
    {
        return team;
    }

    /// <summary>
    /// Returns raw durability, which may be negative after an overshooting hit.
    /// </summary>
    public float GetLife()
    {
        return curShieldDurability;
    }
}
