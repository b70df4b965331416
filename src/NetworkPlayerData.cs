/*
 * Holds the local player name across scene loads as a lazily created singleton; the name starts as
 * "Player".
 */
using UnityEngine;

public class NetworkPlayerData : MonoBehaviour
{
    private static NetworkPlayerData instance;
    public static NetworkPlayerData Instance
    {
        get
        {
            if(instance == null)
            {
                // AddComponent runs Awake immediately, which registers the new object and marks it
                // DontDestroyOnLoad before this assignment.
                instance = new GameObject("NetworkPlayerData").AddComponent<NetworkPlayerData>();
            }

            return instance;
        }
    }

    private string playerName = "Player";
    public string PlayerName
    {
        get { return playerName; }
        set { playerName = value; }
    }

    private void Awake() {
        // A second copy, such as one placed in a reloaded scene, destroys itself and keeps the
        // first.
        if(instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void ChangePlayerName(string _name)
    {
        PlayerName = _name;
    }
}
