using Cinemachine;
using Mirror;
using System.Collections;
using UnityEngine;

/// <summary>
/// script plutot "Server-Side" used to manage all game logic about the end scene
/// </summary>
public class EndCameraManager : NetworkBehaviour
{
    /// <summary>
    /// The header says Blue Win while the fields start with R_. Initilize uses the R_ set when Blue
    /// wins.
    /// </summary>
    [Header("Team Blue Win")]
    [SerializeField] private CinemachineVirtualCamera R_camStart;
    [SerializeField] private CinemachineVirtualCamera R_camEnd;
    [SerializeField] private ModelsActivator R_ModelActivator;
    public Camera R_cam;

    [Header("Team Red Win")]
    [SerializeField] private CinemachineVirtualCamera B_camStart;
    [SerializeField] private CinemachineVirtualCamera B_camEnd;
    [SerializeField] private ModelsActivator B_ModelActivator;
    public Camera B_cam;

    [HideInInspector] public bool isInit;


    /// <summary>
    /// Every virtual camera starts disabled so that nothing takes over the view until Initilize
    /// picks one set.
    /// </summary>
    public override void OnStartClient()
    {
        R_camStart.enabled = false;
        R_camEnd.enabled = false;

        B_camStart.enabled = false;
        B_camEnd.enabled = false;
    }

    /// <summary>
    /// Runs once; isInit ignores repeat calls. Team.NONE sets up no cameras but still starts the
    /// transition and sets isInit.
    /// </summary>
    public void Initilize(Team _team)
    {
        if (!isInit)
        {
            if (_team == Team.BLUE)
            {
                R_cam.gameObject.SetActive(true);
                //set the first camera
                R_camStart.enabled = true;
                R_ModelActivator.EnableEndgame();
            }
            else if (_team == Team.RED)
            {
                B_cam.gameObject.SetActive(true);
                //set the first camera
                B_camStart.enabled = true;
                B_ModelActivator.EnableEndgame();
            }

            StartCoroutine(SetTransition(_team));

            isInit = true;
        }
    }

    /// <summary>
    /// Get the end camera depend on the team
    /// </summary>
    public Camera SetCamera(Team _team)
    {
        // Any team other than BLUE, NONE included, gets B_cam.
        if (_team == Team.BLUE) return R_cam;
        return B_cam;
    }

    /// <summary>
    /// Set the transition between the 2 cameras
    /// </summary>
    private IEnumerator SetTransition(Team _team)
    {
        // The short wait lets the start camera become live first, so enabling the end camera makes
        // Cinemachine blend from one to the other.
        yield return new WaitForSeconds(0.2f);

        if (_team == Team.BLUE) R_camEnd.enabled = true;

        else if (_team == Team.RED) B_camEnd.enabled = true;

        yield return null;
    }
}
