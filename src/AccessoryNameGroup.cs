/*
 * Shows the name of the accessory whose id each switch or configuration-start event carries. The
 * text is bold when the ChineseVersion flag is set.
 */
using UnityEngine;
using UnityEngine.UI;
using Dratetix;

public class AccessoryNameGroup : MonoBehaviour
{
	public Text nameText;

	private void Start()
	{
		TitleControl.Events.register(EventName.SwitchAccessory, onSwitchAccessory);
		TitleControl.Events.register(EventName.ToAccessoryConfigBegin, onSwitchAccessory);
		
		if(TitleControl.getInstance().ChineseVersion)
		{
			nameText.fontStyle = FontStyle.Bold;
		}
	}
	
	private void onSwitchAccessory(object sender, object args)
	{
		nameText.text = AccessoryCache.Instance.getAccessoryName((int)args);
	}
}
