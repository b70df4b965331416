/*
 * Scene singleton, set in Awake, that maps a team to its preview container object.
 */
using UnityEngine;

public class SelectTeamPreview : MonoBehaviour
{
    public static SelectTeamPreview instance;

    [SerializeField] private GameObject blueTeamPreview;
    [SerializeField] private GameObject redTeamPreview;
    [SerializeField] private GameObject noneTeamGarbage;

    private void Awake()
    {
        instance = this;
    }

    public GameObject GetTeamPreviewObject(Team _team)
    {
        switch (_team)
        {
            case Team.BLUE:
                return blueTeamPreview;
            case Team.RED:
                return redTeamPreview;
            // Any team other than BLUE or RED, such as NONE, gets the noneTeamGarbage object.
            default:
                return noneTeamGarbage;

        }
    }
}
