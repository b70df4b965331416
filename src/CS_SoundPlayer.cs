/*
 * Requests the corridor and thruster ambience by name every frame, and switches the losing and
 * destruction ambience from the linked CS_DegradationStatement.
 */
using UnityEngine;

public class CS_SoundPlayer : MonoBehaviour
{
    [SerializeField] SoundManager soundManager;
    [SerializeField] private CS_DegradationStatement degradationStatement;

    void Update()
    {
        soundManager.PlaySoundOneTime("AmbiantCorridorFL");
        soundManager.PlaySoundOneTime("AmbiantCorridorML");
        soundManager.PlaySoundOneTime("AmbiantCorridorML2");
        soundManager.PlaySoundOneTime("AmbiantCorridorBL");
        soundManager.PlaySoundOneTime("AmbiantCorridorFR");
        soundManager.PlaySoundOneTime("AmbiantCorridorMR");
        soundManager.PlaySoundOneTime("AmbiantCorridorMR2");
        soundManager.PlaySoundOneTime("AmbiantCorridorBR");

        soundManager.PlaySoundOneTime("AmbiantThrusterL");
        soundManager.PlaySoundOneTime("AmbiantThrusterR");

        // Without a degradation statement only the ambient loops are requested. The losing
        // ambience plays while the ship is losing but not yet destroyed and is stopped otherwise,
        // including once destroyed, when the destruction ambience is requested instead.
        if (degradationStatement != null)
        {
            if (degradationStatement.isLoosing && !degradationStatement.isDestroyed)
            {
                soundManager.PlaySoundOneTime("AmbianteLoosing");
            }
            else
                soundManager.StopSound("AmbianteLoosing");

            if (degradationStatement.isDestroyed)
            {
                soundManager.PlaySoundOneTime("AmbianteDestruction");
            }
        }


        

        
    }
}
