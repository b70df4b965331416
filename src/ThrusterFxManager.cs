/*
 * Drives the shader values of five thruster groups on the client. Each call to UpdatePowerFX for
 * one side first pushes that side's current power and boost values to its mesh materials if either
 * changed since the previous call. It then steps both values for the next call, so the materials
 * lag the step by one call. The arrays are filled in OnStartClient and indexed by the ThrusterSide
 * value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using Mirror;


public class SP_ThrusterFxManager : NetworkBehaviour
{
    [SerializeField] PlayerShipController control;
    public float[] isBoostingTab;
    public float[] lastIsBoostingTab;
    /// <summary>
    /// Lower is stronger: power starts at max, and meshes are hidden whenever it is at or above
    /// max.
    /// </summary>
    public float[] powerTab;
    public float[] lastPowerTab;
    /// <summary>
    /// Never assigned, so boost fades toward zero.
    /// </summary>
    private float minBoost;
    #region Gestion Material

    [SerializeField] List<MeshRenderer> back;
    [SerializeField] List<MeshRenderer> top;
    [SerializeField] List<MeshRenderer> bot;
    [SerializeField] List<MeshRenderer> left;
    [SerializeField] List<MeshRenderer> right;


    private int accelTime = 8;
    private int deAccelTime = 3;
    private float min = 0.3f;
    private float max = 10f;
    private float maxBoost = 1;
    #endregion


    public override void OnStartClient()
    {
        powerTab = new float[5];
        lastIsBoostingTab = new float[5];
        isBoostingTab = new float[5];
        lastPowerTab = new float[5];
        for (int i = 0; i < powerTab.Length; i++)
        {
            isBoostingTab[i] = 0;
            powerTab[i] = max;
            lastPowerTab[i] = max;
        }
    }

    public void UpdatePowerFX(ThrusterMode _mode, ThrusterSide _side)
    {

        if(lastPowerTab[(int) _side] != powerTab[(int)_side] || lastIsBoostingTab[(int) _side] != isBoostingTab[(int)_side])
            {
            List<MeshRenderer> thruster;
            switch (_side)
            {
                // A side outside the five named values returns before any value is stepped.
                default:
                    return;
                case (ThrusterSide.BACK):
                    thruster = back;
                    break;
                case (ThrusterSide.TOP):
                    thruster = top;
                    break;
                case (ThrusterSide.RIGHT):
                    thruster = right;
                    break;
                case (ThrusterSide.LEFT):
                    thruster = left;
                    break;
                case (ThrusterSide.BOT):
                    thruster = bot;
                    break;
            }

            foreach(MeshRenderer mesh in thruster)
            {
                mesh.material.SetFloat("_ThrusterPower", powerTab[(int)_side]);
                mesh.material.SetFloat("_IsBoosting", isBoostingTab[(int)_side]);
                if (powerTab[(int)_side] >= max)
                {
                    mesh.gameObject.SetActive(false);
                }
                else
                {
                    mesh.gameObject.SetActive(true);   
                }

            }
        }
        lastPowerTab[(int)_side] = powerTab[(int)_side];
        switch (_mode)
        {
            case ThrusterMode.INCREASE:
                // Bounds are checked before stepping, so a value can pass min or max by one
                // frame's step. From 10, INCREASE reaches 0.3 after about 1.2 s at 8 per second;
                // DECREASE climbs back at 3 per second, taking about 3.2 s.
                if(powerTab[(int)_side] > min)
                {
                    powerTab[(int)_side] -= accelTime * Time.deltaTime;
                }
                break;
            case ThrusterMode.DECREASE:
                if(powerTab[(int)_side] < max)
                {
                    powerTab[(int)_side] += deAccelTime * Time.deltaTime;

                }
                break;
        }




        lastIsBoostingTab[(int)_side] =  isBoostingTab[(int)_side];
        // Boost rises at 2.4 per second toward 1 while the ship controller reports boosting, and
        // falls at 1.5 per second otherwise.
        if (control.isBoosting)
        {
                
                if (isBoostingTab[(int)_side] < maxBoost)
                {
                    isBoostingTab[(int)_side] += 0.3f * accelTime * Time.deltaTime;
                }
        }
        else
        {
            if (isBoostingTab[(int)_side] > minBoost)
            {
                isBoostingTab[(int)_side] -= 0.5f * deAccelTime * Time.deltaTime;
            }
        }

    }

    

    public enum ThrusterMode
    {
         INCREASE,
         DECREASE
    }

    public enum ThrusterSide
    {
        BACK,
        TOP,
        BOT,
        LEFT,
        RIGHT
    }

}
