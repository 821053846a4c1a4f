using UnityEngine;
using Dratetix;

/// <summary>
/// Returns to the title scene through the game logic, passing the configured scene index.
/// </summary>
public class TitleButton : GUIButton {
	
	public int titleSceneIdx;
	
	protected override void _clickHandler()
	{
		MainLogic.getInstance().execute( Command.BackToTitle, titleSceneIdx );
	}
}
