/*
 * Plays a particle burst at random intervals between flareDelayMin and flareDelayMax seconds while
 * started. StopFlares only clears the flag, so the loop ends after its current wait. The check
 * after the wait keeps a stopped flare from firing once more.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemFlare : MonoBehaviour
{

    public ParticleSystem flareSystem;
    public float flareDelayMin = 2.0f;
    public float flareDelayMax = 4.0f;

    private bool showFlares;

    public void StartFlares()
    {
        showFlares = true;
        StartCoroutine(FlareDelay());
    }

    public void StopFlares()
    {
        showFlares = false;
    }

    private IEnumerator FlareDelay()
    {
        while (gameObject.activeSelf && showFlares)
        {
            float delay = UnityEngine.Random.Range(flareDelayMin, flareDelayMax);
            yield return new WaitForSeconds(delay);
            if (showFlares) { flareSystem.Play(); }
        }
    }
}
