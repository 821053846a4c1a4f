/*
 * Slides the object's local position between two fixed points, title and accessory, over
 * switchTime seconds. Start builds one linear animation. Each switch method rewinds that animation
 * in the needed direction and raises the flag. Update then applies the animation each frame until
 * it reports completion.
 */
using UnityEngine;
using Dratetix;

public class CameraTransition : MonoBehaviour {

	public Vector3 titlePos;
	public Vector3 accessoryPos;
	public float switchTime = 0.5f;

	protected ParamAnimation<Vector3> switchAnim;
	protected bool switching;

	// Use this for initialization
	void Start () {		
		switchAnim = new ParamAnimation<Vector3>(titlePos,   accessoryPos, 
			                                     switchTime, new LinearVector3Animator());	
	}
	
	// Update is called once per frame
	void Update () {
		if(switching) {
			transform.localPosition = switchAnim.progress(Time.deltaTime);
			if(switchAnim.Completed) {
				switching = false;
			}
		}
	}

	public void switchToAccessory() {
		switchAnim.reset(titlePos, accessoryPos, switchTime);
		switching = true;
	}

	public void switchToTitle() {	
		switchAnim.reset(accessoryPos, titlePos, switchTime);
		switching = true;
	}

}
