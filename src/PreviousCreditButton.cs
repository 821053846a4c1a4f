using UnityEngine;

public class PreviousCreditButton : GUIButton {

	public CreditsDisplay credits;

	protected override void _clickHandler()
	{
		// Moves the credits display back one page when clicked.
		credits.prevPage();
	}
}
