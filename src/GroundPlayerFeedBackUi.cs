/*
 * Local-player hit feedback: a shrinking hit marker with sound when the player's shots land, a
 * kill banner naming the victim, and damage overlays plus an arrow pointing toward the last
 * attacker. Start launches a coroutine that waits for the player system and then its network
 * player before subscribing to their events and to the weapon's hit-marker event. Damage overlays
 * are used in rotation through index, each with its own fade coroutine stored in courtineTab. The
 * arrow is re-aimed every frame from the position last sent by the player system.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;

public class GroundPlayerFeedBackUi : MonoBehaviour, IFeedbackLocal
{
    [Header("Ref's Go Feedback")]

    [SerializeField]
    private GameObject hitMarker;
    [SerializeField]
    private GameObject[] dmgTaken;
    [SerializeField]
    private GameObject arrowIndicator;
    
    [Header("Ref's Player")]
    [SerializeField]
    private GroundPlayerSystem groundPlayerSystem;
    [SerializeField]
    private GroundPlayerShoot  groundPlayerShoot;
    [SerializeField]
    private WeaponController weaponController;

    [Header("Sound Ref")]
    [SerializeField]
    private SoundManager       soundManager;

    [Header("Ui Img")]
    [SerializeField]
    private Transform tHitMarker;
    [SerializeField]
    private Transform tDmgTakenArrow;
    [SerializeField]
    private Image[] imgDmgTaken;
    /// <summary>
    /// One running fade per damage overlay slot; a null entry means that slot is free to start
    /// again.
    /// </summary>
    Coroutine[] courtineTab = new Coroutine[4];
    Coroutine   courtineFirstHit;

    [Header("Var Hud Timer")]
    [SerializeField]
    private float maxAlphaDown;
    [SerializeField]
    private float fadeDownCoef;
    [SerializeField]
    private float fadeDownCoefOther;
    [SerializeField]
    private Vector3 scaleDownLimitCH;
    [SerializeField]
    private Vector3 resetScale;
    /// <summary>
    /// Next damage overlay slot to use. It wraps back to 0 after the last image, and is also reset
    /// to 0 when the first-hit timer expires.
    /// </summary>
    [SerializeField]
    private int index;
    [SerializeField]
    private float timerResetFirstHit;

    [Header("KillFrag")]
    [SerializeField]
    private TextMeshProUGUI t;
    [SerializeField]
    private GameObject killFrag;

    Vector3 posEnemyAttacker = Vector3.zero;

    Color baseResetCol;
    Coroutine fadeFragProcess, fadeHitmarkerProcess;
    void Start()
    {
        StartCoroutine(InitEventUi());  
    }

    IEnumerator InitEventUi()
    {
        yield return new WaitUntil(() => groundPlayerSystem != null);
        groundPlayerSystem.eventDamageTaken += FeedBackDmgTaken;
        groundPlayerSystem.eventSendAttackerPos += SetPosAttacker;
        yield return new WaitUntil(() => groundPlayerSystem.networkPlayer != null);
        groundPlayerSystem.networkPlayer.eventUiPlayerKill += TriggerFragCount;
        weaponController.eventHitMarker += TriggerHitMarker;
        // Slot 1's editor colour becomes the reset colour for every slot except 0, so imgDmgTaken
        // needs at least two entries.
        baseResetCol = imgDmgTaken[1].color;
    }

    void OnDestroy()
    {
        groundPlayerSystem.eventDamageTaken -= FeedBackDmgTaken;
        groundPlayerSystem.eventSendAttackerPos -= SetPosAttacker;
        groundPlayerSystem.networkPlayer.eventUiPlayerKill -= TriggerFragCount;
        weaponController.eventHitMarker -= TriggerHitMarker;
    }

    public void TriggerFragCount(string _name)
    {
        if (!groundPlayerSystem.isActiveAndEnabled)
            return;

        // Restarting the fade on each kill keeps the banner up for the full two seconds after the
        // latest kill.
        if (fadeFragProcess != null) StopCoroutine(fadeFragProcess);
        fadeFragProcess = StartCoroutine(FadeFragCount());
        killFrag.SetActive(true);
        t.text = "You Killed  " + _name;
        soundManager.PlaySound("AddKill");
    }

    public IEnumerator FadeFragCount()
    {
        for (int count = 0; count < 2; count++)
        {
            yield return new WaitForSeconds(1);
        }
        t.text = "";
        killFrag.SetActive(false);
    }

    public void TriggerHitMarker()
    {
        hitMarker.SetActive(true);
        if (fadeHitmarkerProcess != null) StopCoroutine(fadeHitmarkerProcess);
        fadeHitmarkerProcess = StartCoroutine(FadeHitmarker());
        soundManager.PlaySound("Hitmarker");
    }

    public IEnumerator FadeHitmarker()
    {
        tHitMarker.localScale = resetScale;

        // Both axes shrink by deltaTime per frame. From a reset scale of 1 to a limit of 0.5 this
        // takes about half a second, then the scale is restored for the next hit.
        while (tHitMarker.localScale.x > scaleDownLimitCH.x)
        {
            tHitMarker.localScale = new Vector3(tHitMarker.localScale.x - Time.deltaTime,
                tHitMarker.localScale.y - Time.deltaTime, 1);
            yield return null;
        }
        tHitMarker.localScale = resetScale;
        hitMarker.SetActive(false);
    }

    public void FeedBackDmgTaken()
    {
        // Only the first hit of a burst starts the timer and shows the arrow; later hits within
        // timerResetFirstHit keep advancing the index.
        if (index == 0 && courtineFirstHit == null) //if first hit and enable arrow indic
        {
            courtineFirstHit = StartCoroutine(FirstHitTimer());
            arrowIndicator.SetActive(true);
        }

        // Full colour is restored before the check, so a slot whose fade is still running simply
        // restarts its fade from full alpha instead of getting a second coroutine.
        ResetColor(ref index);
        
        if (courtineTab[index] == null) //enable icon dmg
        {                                  
            dmgTaken[index].SetActive(true);
            courtineTab[index] = StartCoroutine(FadeFeedbackDmg(index));
        }

        // With four images the sequence is 0, 1, 2, 3, 0.
        if (index < imgDmgTaken.Length - 1)
        {
            index++;
        }
        else
            index = 0;
    }

    public IEnumerator FadeFeedbackDmg(int _i)
    {     
        float calc = 0;
        // Slot 0 fades with fadeDownCoef and the others with fadeDownCoefOther. At a coefficient
        // of 2, going from alpha 1 down to a maxAlphaDown of 0 takes about half a second.
        while (imgDmgTaken[_i].color.a > maxAlphaDown)
        {                        //calc coef
            if (_i != 0)
                calc = fadeDownCoefOther;
            
            else
                calc = fadeDownCoef;
                                              //edit alpha
            imgDmgTaken[_i].color = new Color(imgDmgTaken[_i].color.r, 
            imgDmgTaken[_i].color.g, imgDmgTaken[_i].color.b, imgDmgTaken[_i].color.a - Time.deltaTime * calc);
            yield return null;
        } 
        
        ResetColor(ref _i);
        courtineTab[_i] = null;

        StopCoroutine(FadeFeedbackDmg(_i));
        dmgTaken[_i].SetActive(false);
    }

    public void SetDmgTakenIndicator()
    {
        // Takes the direction from the player toward the attacker, flattened to the ground plane,
        // and compares it with the player's flattened forward around the up axis. For example, an
        // attacker directly to the right gives +90, and the arrow is rotated -90 on Z, so an
        // upward-pointing arrow points right.
        Vector3 _calcPlayerOrientation = (groundPlayerSystem.transform.position - posEnemyAttacker).normalized;
        Vector3 forward = new Vector3(-_calcPlayerOrientation.x, 0, -_calcPlayerOrientation.z);
        float angle = Vector3.SignedAngle((Vector3.ProjectOnPlane(groundPlayerSystem.transform.forward, Vector3.up)), forward, Vector3.up);
        tDmgTakenArrow.rotation = Quaternion.Euler(0, 0, -angle);
    }

    public void SetPosAttacker(Vector3 _pos)
    {
        posEnemyAttacker = _pos;
    }

    private void ResetColor(ref int _i)
    {
        if (_i == 0)
        {
            // Slot 0 always resets to opaque red; other slots use the colour captured at init.
            imgDmgTaken[_i].color = Color.red;
            return;
        }
        imgDmgTaken[_i].color = baseResetCol;
    }

    private IEnumerator FirstHitTimer()
    {       
        yield return new WaitForSeconds(timerResetFirstHit);
        courtineFirstHit = null;
        index = 0;
        arrowIndicator.SetActive(false);
        StopCoroutine(FirstHitTimer());
    }


    void Update()
    {
        SetDmgTakenIndicator();
    }
}
