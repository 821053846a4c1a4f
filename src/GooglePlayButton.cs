using UnityEngine;
using Dratetix;

/// <summary>
/// Connects or disconnects the play service on click, swapping among three icons to show connect,
/// disconnect and waiting states.
/// </summary>
public class GooglePlayButton : GUIButton {
	public Texture2D[] icons;

	/// <summary>
	/// icons must hold at least three textures, indexed by these constants.
	/// </summary>
	protected static int ICON_IDX_CONNECT = 0;
	protected static int ICON_IDX_DISCONNECT = 1;
	protected static int ICON_IDX_WAITING = 2;

	protected bool toConnect = true;
	protected bool waitingForResult = false;

	protected override void _additionalInit()
	{
		// Runs at Start, so the title hub must already exist; each result event updates the icon
		// and the next action.
		TitleControl.Events.register( EventName.PlayServiceInitialized, onConnectResult );
		TitleControl.Events.register( EventName.PlayServiceDisconnected, onDisconnected );
	}
	
	protected override void _clickHandler()
	{
		// While a request is pending, clicks are ignored until a result or disconnect event
		// arrives.
		if( !waitingForResult )
		{
			waitingForResult = true;
			guiTexture.texture = icons[ICON_IDX_WAITING];
			if( toConnect )
			{
				TitleControl.getInstance().execute( Command.ConnectPlayService );
			}
			else
			{
				TitleControl.getInstance().execute( Command.DisconnectPlayService );
			}
		}
	}

	void onConnectResult( object sender, object args )
	{
		waitingForResult = false;

		// args must be a boxed bool; true means connected, so the icon and the next click switch to
		// the disconnect action.
		toConnect = !(bool)args;
		if( (bool)args )
		{
			guiTexture.texture = icons[ICON_IDX_DISCONNECT];
		}
		else
		{
			guiTexture.texture = icons[ICON_IDX_CONNECT];
		}
	}

	/// <summary>
	/// A disconnect always returns the button to the connect state, whatever was pending.
	/// </summary>
	void onDisconnected( object sender, object args )
	{
		waitingForResult = false;
		toConnect = true;
		guiTexture.texture = icons[ICON_IDX_CONNECT];
	}
}
