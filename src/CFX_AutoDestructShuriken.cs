using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// CartoonFX
/// 
/// Auto-Destruct script for particle systems:
///   -> Destroys the Particle System GameObject when no particle is alive any more
///   -> Requires that the particle system has the "Auto Destruct" checkbox disabled!
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour
{
	public bool OnlyDeactivate;

    void OnEnable()
    {
		// Restarts on each enable, so a deactivated object checks again when it is reused.
		StartCoroutine("CheckIfAlive");
    }

	IEnumerator CheckIfAlive ()
	{
		while(true) {
			// Polled each half second, so removal can lag the last particle by up to 0.5 s.
			yield return new WaitForSeconds(0.5f);
			if(!particleSystem.IsAlive(true))
			{
				if(OnlyDeactivate)
                {
					gameObject.SetActive(false);
				}
				else
					Destroy(gameObject);
				break;
			}
		}
	}
}
