/*
 * Animates one continue token on the continue dialog. When spent, it shakes upward and then slides
 * below its own bottom edge, and at the end it calls usageSpent on the linked timer. regain snaps
 * it back into place. initialize must run before spend, since it creates the animations and
 * derives outPos and shakeOffset from the rect height.
 */
using UnityEngine;
using UnityEngine.UI;
using Dratetix;

namespace Dratetix {
	/// <summary>
	/// Continue Indicator.
	/// </summary>
	public sealed class ContinueIndicator : MonoBehaviour {

		public RectTransform rectTr;
		public CountdownGroup timer;
		public UnityEngine.UI.Image image;
		
		public float shakeTime = 0.1f;
		public float slideTime = 0.15f;
		
		public Vector3 inPos;
		public Vector3 outPos;
		public Vector3 shakeOffset;
		
		private ParamAnimation<Vector3> slideAnim;
		private ParamAnimation<Vector3> shakeAnim;
		
		private bool initialized;
		private bool spent;
		private bool movingOut;
		private bool shaking;
		
		public void initialize() {
			if(!initialized) {
				rectTr = gameObject.GetComponent<RectTransform>();
				// outPos.y is overwritten with minus the rect height. With a height of 80, the
				// token moves to y -80 and the shake offset is 8.
				outPos.y = -rectTr.rect.height;
				shakeOffset.y = rectTr.rect.height * 0.1f;
				slideAnim = new ParamAnimation<Vector3>(inPos, outPos, slideTime, 
				                                        new LinearVector3Animator());
				shakeAnim = new ParamAnimation<Vector3>(Vector3.zero, Vector3.one, 
				                                        shakeTime, new LinearVector3Animator());
				initialized = true;
			}
		}
		
		public void regain() {
			spent = false;
			// Only the position is restored; an unfinished slide is not stopped here.
			rectTr.localPosition = inPos;
		}
		
		public void spend() {
			spent = true;
			movingOut = true;
			shaking = true;
			
			shakeAnim.reset(inPos, inPos + shakeOffset, shakeTime);
			slideAnim.reset(inPos + shakeOffset, outPos, slideTime);
		}
		
		private void Update() {
			if(movingOut) {
				if(!shaking) {
					rectTr.localPosition = slideAnim.progress(Time.deltaTime);
					if(slideAnim.Completed) {
						movingOut = false;
						// Runs once per spend, because movingOut is cleared first.
						timer.usageSpent();
					}
				} else {
					rectTr.localPosition = shakeAnim.progress(Time.deltaTime);
					if(shakeAnim.Completed) {
						shaking = false;
					}
				}	
			}
		}
	}
}
