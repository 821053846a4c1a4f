/*
 * Shows the selected kitty's name in a UI text. The index is read from the selectedKitty
 * preference at late init. When a switch begins, the text is cleared and the new index is taken
 * from the event argument; when the switch ends, the name is filled in.
 */
using Debug = UnityEngine.Debug;
using UnityEngine;
using UnityEngine.UI;
using Dratetix;

public class NameGroup : MonoBehaviour {

	public Text nameText; // the Text object
	
	protected int kittyIdx;
	
	void Start(){
		TitleControl.Events.register(EventName.TitleLateInit, onLateInitDone);
		TitleControl.Events.register(EventName.SwitchKittyBegin, onSwitchKitty);
		TitleControl.Events.register(EventName.SwitchKittyEnd, onSwitchEnd);
		if(TitleControl.getInstance().ChineseVersion){
			nameText.fontStyle = FontStyle.Bold;
		}
	}
	
	void onLateInitDone(object sender, object args){
		kittyIdx = PlayerPrefs.GetInt("selectedKitty");
		onSwitchEnd(null, null);
	}
	
	void onSwitchKitty(object sender, object args){
		kittyIdx = (int)args;
		nameText.text = string.Empty;
	}
	
	void onSwitchEnd(object sender, object args){
		nameText.text = TitleControl.getInstance().getKittyName(kittyIdx);
	}
}
