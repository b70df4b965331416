/*
 * Team ticket HUD showing red and blue points as text and as fill bars, along with the local
 * player's team icon. When a ClientGameManager exists, OnEnable subscribes to both point events,
 * fills the bars, writes the current values and starts a coroutine that sets the icon; OnDisable
 * unsubscribes. Each event handler stores the new value, updates the text and sets the bar fill to
 * the value divided by maxTeamPoint.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UiDeathMatchThicket : MonoBehaviour
{
    int UiRedTeamTicket;
    int UiBlueTeamTicket;

    [SerializeField] private TextMeshProUGUI txtRedTeam;
    [SerializeField] private TextMeshProUGUI txtBlueTeam;
    [SerializeField] private Image redTeamBar;
    [SerializeField] private Image blueTeamBar;

    [SerializeField] private Image curIconSquadTeam;
    [SerializeField] Sprite iconRedTeam;
    [SerializeField] Sprite iconBlueTeam;

    private void RegisterEvents()
    {
        ClientGameManager.instance.OnRedTeamPointChange += SetRedTeamThicket;
        ClientGameManager.instance.OnBlueTeamPointChange += SetBlueTeamThicket;
    }
    private void UnregisterEvents()
    {
        ClientGameManager.instance.OnRedTeamPointChange -= SetRedTeamThicket;
        ClientGameManager.instance.OnBlueTeamPointChange -= SetBlueTeamThicket;
    }
    private void SetValueSliderStats()
    {
        redTeamBar.fillAmount = ClientGameManager.instance.redTeamPoint / ClientGameManager.instance.maxTeamPoint;
        blueTeamBar.fillAmount = ClientGameManager.instance.blueTeamPoint / ClientGameManager.instance.maxTeamPoint;
    }

    IEnumerator SetIconTeam()
    {
        // The coroutine first waits for the local player to exist and then for it to pick a team,
        // since its team is NONE until it does.
        yield return new WaitUntil(() => NetworkPlayer.Local != null);
        yield return new WaitUntil(()=> NetworkPlayer.Local.playerTeam != Team.NONE);
        switch(NetworkPlayer.Local.playerTeam)
        {
            case Team.BLUE:
                curIconSquadTeam.sprite = iconBlueTeam;
                break; 
            case Team.RED:
                curIconSquadTeam.sprite = iconRedTeam;
                break;
            default:
                // Any other team after the wait is logged as an error, and the icon is left
                // unchanged.
                Debug.LogError("setIconTeamPb");
                break;
        }
    }
    void OnEnable()
    {
        if (ClientGameManager.instance == null)
            return;

        RegisterEvents();
        SetValueSliderStats();

        // The handlers are called once with the current values, so the text is filled before the
        // first event arrives.
        SetBlueTeamThicket(ClientGameManager.instance.blueTeamPoint);
        SetRedTeamThicket(ClientGameManager.instance.redTeamPoint);
 
        StartCoroutine(SetIconTeam());
    }
    void OnDisable()
    {
        if (ClientGameManager.instance == null)
            return;

        UnregisterEvents();
    }

    private void UpdateThicketBarVisual(Image _s, int _newValue)
    {
        // The float cast keeps the ratio fractional: with 30 of 100 points, the bar fills to 0.3.
        _s.fillAmount = ((float) _newValue / ClientGameManager.instance.maxTeamPoint);
    }
    private void SetRedTeamThicket(int _newValue)
    {
        UiRedTeamTicket = _newValue;
        txtRedTeam.text = UiRedTeamTicket.ToString();

        UpdateThicketBarVisual(redTeamBar, _newValue);
    }
    private void SetBlueTeamThicket(int _newValue)
    {
        UiBlueTeamTicket = _newValue;
        txtBlueTeam.text = UiBlueTeamTicket.ToString();

        UpdateThicketBarVisual(blueTeamBar, _newValue);
    }
}
