/*
 * Shows or hides the snow object, either from the local clock via check or directly via play and
 * stop.
 */
using UnityEngine;

public class SnowControl : MonoBehaviour
{
	public GameObject snow;	

	public SnowControl() {
	}
	
	/// <summary>
	/// Uses local time; in any year other than the two tested, snow keeps its current active state.
	/// </summary>
	public	void check(){
		System.DateTime date = System.DateTime.Now;
		
		//日付が12月24日以降か確認		
		if(date.Year==2014){
			if(date.Month==12 && date.Day>=24){
				snow.SetActive(true);
			}else{
				snow.SetActive(false);
			}
		}else if(date.Year==2015){
			if(date.Month<=1 && date.Day<=7){
				snow.SetActive(true);
			}else{
				snow.SetActive(false);
			}
		}
	}
	
	public void play(){
		snow.SetActive(true);
	}
	
	public void stop(){
		snow.SetActive(false);
	}
}
