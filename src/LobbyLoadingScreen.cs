/*
 * Registers itself as the static instance, then hides until a game launch shows it.
 */
using UnityEngine;

public class LobbyLoadingScreen : MonoBehaviour
{
    public static LobbyLoadingScreen instance;

    void Awake()
    {
        instance = this;
        gameObject.SetActive(false);
    }
}
