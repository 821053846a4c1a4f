/*
 * Shows a price string on its label; clicking runs no handler of its own.
 */
using UnityEngine;

public class PurchaseSardineButton : GUIButton {

	public GUIText costText = null;
	public SardinePanelGroup sardinePanelGroup;

	public void setCost( string cost )
	{
		costText.text = cost;
	}
}
