/*
 * Contract for local gameplay feedback covering the frag count, the hit marker and damage taken,
 * where each trigger method is paired with an IEnumerator fade; the attacker's position can also
 * be set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public interface IFeedbackLocal 
{

    //gameplay feedbacks
    void TriggerFragCount(string sender);
    IEnumerator FadeFragCount();

    void TriggerHitMarker();
    IEnumerator FadeHitmarker();

    void FeedBackDmgTaken();
    IEnumerator FadeFeedbackDmg(int _i);

    void SetDmgTakenIndicator();
    void SetPosAttacker(Vector3 _pos);
}
