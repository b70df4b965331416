using UnityEngine;
using Mirror;

/// <summary>
/// Classe qui sert à faire en sorteKe si l'entité si elle est de votre groupe, alors le crosshair sera vert sinon il sera rouge.
/// </summary>
public class GroundPlayerOutline : NetworkBehaviour
{
    [HideInInspector]
    public Team team;
    public GroundCrosshair crosshair;

    [SerializeField]
    private LayerMask layer;
    private void Start()
    {
        if (hasAuthority)
        {
            team = GetComponent<GroundPlayerSystem>().groundPlayerTeam;
        }

        // AI entities tagged "Entity" take their team from GroundAI, which is what the second
        // overload compares against.
        if (transform.tag == "Entity")
        {
            team = GetComponent<GroundAI>().team;
        }
    }

    private void CheckTeamGroundCharacter()
    { 

    }

    /// <summary>
    /// Fonction qui vérifie la team d'un joueur sur votre monde et va faire changer la couleur du crosshair.
    /// </summary>
    /// <param name="_onlineTarget">le joueur en question</param>
    private void CheckTeamGroundCharacter(NetworkPlayer _onlineTarget)
    {
        if (_onlineTarget.playerTeam == team)
        {
            crosshair.ChangeColorCrosshair(Color.green);
        }
        else
        {
            crosshair.ChangeColorCrosshair(Color.red);
        }
    }

    /// <summary>
    /// Fonction qui vérifie la team d'un joueur sur votre monde et va faire changer la couleur du crosshair.
    /// </summary>
    /// <param name="_aiTarget">le joueur en question</param>
    private void CheckTeamGroundCharacter(GroundPlayerOutline _aiTarget)
    {
        if (_aiTarget.team == team)
        {
            crosshair.ChangeColorCrosshair(Color.green);
        }
        else
        {
            crosshair.ChangeColorCrosshair(Color.red);
        }
    }

    /// <summary>
    /// function que si le jour cible quelqu'un alors le crosshair va se modifier en fonction des codes couleurs.
    /// </summary>
    private void Update()
    {
        if (!hasAuthority)
        {
            return;
        }
        Ray ray = new Ray(GetComponent<GroundPlayerSystem>().fpsCamera.transform.position, GetComponent<GroundPlayerSystem>().fpsCamera.transform.forward);

        RaycastHit hit;
        // Range of 1500 units for the team check, far longer than the interaction range.
        float range = 1500;

        if (Physics.Raycast(ray, out hit, range, layer))
        {
            if (hit.collider != null)
            {
                // Hits on the player's own body are ignored and leave the crosshair colour
                // unchanged.
                if (hit.collider.transform.root.gameObject == gameObject)
                {
                    return;
                }

                // Real players are recognised by GroundPlayerSystem and compared by their network
                // player's team; anything else carrying this component is compared by its own
                // team.
                if (hit.collider.transform.root.GetComponent<GroundPlayerSystem>() != null)
                {
                    CheckTeamGroundCharacter(hit.collider.transform.root.GetComponent<GroundPlayerSystem>().networkPlayer);
                    
                }
                else if(hit.collider.transform.root.GetComponent<GroundPlayerOutline>() != null)
                {
                    CheckTeamGroundCharacter(hit.collider.transform.root.GetComponent<GroundPlayerOutline>());
                }
                else
                {
                    crosshair.ChangeColorCrosshair(Color.white);
                }
            }
            else
            {
                crosshair.ChangeColorCrosshair(Color.white);
            }
        }
        else
        {
            crosshair.ChangeColorCrosshair(Color.white);
        }
    }
}
