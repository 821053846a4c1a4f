/*
 * Shows either a confirm group or a purchase group for the accessory named by each switch,
 * configuration-start or unlock event. For a paid accessory it also fills in the price and passes
 * the id to the purchase handler.
 */
using UnityEngine;
using UnityEngine.UI;
using Dratetix;

public class AccessoryConfirmGroup : MonoBehaviour
{
	public GameObject confirmGroup;
	public GameObject purchaseGroup;
	public Text priceTag;
	public TitleUIListener purchaseHandler;
	
	protected int currentAccessory;
	
	
	private void Start()
	{
		TitleControl.Events.register(EventName.SwitchAccessory, onSwitchAccessory);
		TitleControl.Events.register(EventName.ToAccessoryConfigBegin, onSwitchAccessory);
		TitleControl.Events.register(EventName.AccessoryUnlocked, onSwitchAccessory);
	}
	
	
	private void onSwitchAccessory(object sender, object args)
	{
		// The event argument must be a boxed int; any other payload throws InvalidCastException
		// here.
		int accessoryId = (int)args;
		
		if(AccessoryCache.Instance.needPurchase(accessoryId))
		{
			confirmGroup.SetActive(false);
			purchaseGroup.SetActive(true);
			
			priceTag.text = AccessoryCache.Instance.getPrice(accessoryId).ToString();
			purchaseHandler.accessoryId = accessoryId;
		}
		else
		{
			confirmGroup.SetActive(true);
			purchaseGroup.SetActive(false);
		}
	}
	
	private void onUnlocked(object sender, object args)
	{
	}
}
