/*
 * Shows intro messages through the prompt text: a level-up event's int argument picks the message,
 * and completing the intro shows message 0.
 */
using UnityEngine;
using Dratetix;

public class IntroLevelUpPrompt : MonoBehaviour {
	public string[] messages;
	
	public IntroLevelUpPromptText promptText;
	
	protected static int MSG_IDX_COMPLETED = 0;
	
	void Start() {
		MainLogic.Events.register(EventName.IntroLevelUp, onIntroLevelUp);
		MainLogic.Events.register(EventName.IntroCompleted, onIntroCompleted);
	}
	
	void onIntroLevelUp(object sender, object args) {
		promptText.prompt(messages[(int)args]);
	}
	
	void onIntroCompleted(object sender, object args) {
		promptText.prompt(messages[MSG_IDX_COMPLETED]);
	}
}
