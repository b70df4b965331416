/*
 * Shows the damage state of a team's ship from the durability of its CS_SpawnObjectif and plays a
 * destruction countdown. Each frame one damage level object is enabled according to the durability
 * fraction, and after Start none is disabled. Once the ship is losing and its team's points in
 * ClientGameManager are at zero, TimeToExplode counts down and enables three explosion states in
 * turn.
 */
using UnityEngine;

public class CS_DegradationStatement : MonoBehaviour
{
    [SerializeField] CS_SpawnObjectif shipObjectif;
    [SerializeField] ClientGameManager client;

    [SerializeField] GameObject level1;
    [SerializeField] GameObject level2;
    [SerializeField] GameObject level3;

    [SerializeField] GameObject state1;
    [SerializeField] GameObject state2;
    [SerializeField] GameObject state3;

    [SerializeField] private float timeExplodeMax = 13f;

    private float TimeToExplode = 13f;

    public bool isLoosing = false;
    public bool isDestroyed = false;
    void Start()
    {
        level3.SetActive(false);
        level2.SetActive(false);
        level1.SetActive(false);

        state1.SetActive(false);
        state2.SetActive(false);
        state3.SetActive(false);
        TimeToExplode = timeExplodeMax;
    }

    void Update()
    {
        // Example with durabilityMax 300: below 75 enables level3 and sets isLoosing, below 150
        // level2, below 200 level1; only the first matching branch runs, so a drop straight under
        // 75 skips the lower levels.
        if(shipObjectif.curDurability < shipObjectif.durabilityMax / 4)
        {
            level3.SetActive(true);

            isLoosing = true;

        }
        else if(shipObjectif.curDurability < shipObjectif.durabilityMax / 2)
        {
            level2.SetActive(true);
        }
        else if (shipObjectif.curDurability < shipObjectif.durabilityMax / 1.5)
        {
            level1.SetActive(true);
        }


        if(shipObjectif.team == Team.BLUE && isLoosing && client.blueTeamPoint <= 0)
        {
            isDestroyed = true;

            TimeToExplode -= Time.deltaTime;

            // With timeExplodeMax 13, state1 appears after 12 seconds of countdown, state2 after
            // 12.5 and state3 after 13.
            if (TimeToExplode <= 1)
            {
                state1.SetActive(true);

            }
            if (TimeToExplode <= 0.5f)
            {
                state2.SetActive(true);
            }
            if (TimeToExplode <= 0)
            {
                state3.SetActive(true);
            }
        }
        if(shipObjectif.team == Team.RED && isLoosing && client.redTeamPoint <= 0)
        {
            isDestroyed = true;

            TimeToExplode -= Time.deltaTime;
            if (TimeToExplode <= 1)
            {
                state1.SetActive(true);

            }
            if (TimeToExplode <= 0.5f)
            {
                state2.SetActive(true);
            }
            if (TimeToExplode <= 0)
            {
                state3.SetActive(true);
            }
        }
    }
}
