/*
 * Advances the credits display one page when clicked.
 */
using UnityEngine;

public class NextCreditButton : GUIButton {

	public CreditsDisplay credits;

	protected override void _clickHandler()
	{
		credits.nextPage();
	}
}
