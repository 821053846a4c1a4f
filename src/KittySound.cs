/*
 * Plays a kitty's sound effects in response to game events that Start subscribes to on
 * MainLogic.Events. Clip selection is set up by initKittySound, which, per kitty descriptor index,
 * shuffles an inclusive range of indices into each clip array. Each handler then steps through
 * that order with a cursor that wraps at the range size, or picks a clip at random. initKittySound
 * must be called before any play event fires, and every clip is gated by the useSfx flag read from
 * PlayerPrefs.
 */
using UnityEngine;
using Dratetix;

public class KittySound : MonoBehaviour {
	/// <summary>
	/// Indices into the sounds array; onEatFruit plays sounds[SOUND_EAT_FRUIT], so that array needs
	/// at least seven entries.
	/// </summary>
	protected static readonly int SOUND_MEOW_BEGIN = 0;
	protected static readonly int SOUND_MEOW_END = 3;
	protected static readonly int SOUND_SLIDE = 4;
	protected static readonly int SOUND_BUMP_BOX = 5;
	protected static readonly int SOUND_EAT_FRUIT = 6;
	protected static readonly int SOUND_KITTY_LAND = 7;

	public AudioSource[] sounds;

	public AudioSource[] fallSfx;
	public AudioSource[] failSfx;
	public AudioSource[] runSfx;
	public AudioSource[] jumpSfx;
	public AudioSource[] slideSfx;
	public AudioSource[] winSfx;
	public AudioSource[] hitSfx;
	public AudioSource[] landSfx;
	/// <summary>
	/// Cursors into the matching shuffle arrays; each advances modulo its count after use, so
	/// playback cycles through the shuffled order.
	/// </summary>
	protected int runSfxIdx;
	protected int jumpSfxIdx;
	protected int hitSfxIdx;
	protected int fallSfxIdx;
	protected int winSfxIdx;
	protected int failSfxIdx;
	protected int landSfxIdx;

	/// <summary>
	/// Each holds indices into the matching AudioSource array and is built by initKittySound; the
	/// handlers read these arrays without a null check, so that method must run first.
	/// </summary>
	protected int[] runIdxShuffle;
	protected int[] jumpIdxShuffle;
	protected int[] hitIdxShuffle;
	protected int[] fallIdxShuffle;
	protected int[] winIdxShuffle;
	protected int[] failIdxShuffle;
	protected int[] landIdxShuffle;
	protected bool useSfx = true;

	/// <summary>
	/// Entry counts of the shuffle arrays; a count of zero (an empty array) makes the run, jump and
	/// win handlers play nothing.
	/// </summary>
	protected int runSfxNum = 1;
	protected int jumpSfxNum = 1;
	protected int hitSfxNum = 1;
	protected int fallSfxNum = 1;
	protected int winSfxNum = 1;
	protected int failSfxNum = 1;
	protected int landSfxNum = 1;

	// Use this for initialization
	void Start () {
		registerEvents();
		// PlayerPrefs.GetInt returns 0 for a missing key, so sound effects stay off until "UseSfx"
		// has been stored as 1.
		useSfx = PlayerPrefs.GetInt("UseSfx") == 1;
	}

	private void registerEvents() 
	{
		MainLogic.Events.register(EventName.ResetEnd, stopAllSounds);
		MainLogic.Events.register(EventName.GameOver, stopRunning);
		MainLogic.Events.register(EventName.KittyRunBegin, onRunBegin);
		MainLogic.Events.register(EventName.KittyRunEnd, onRunEnd);
		MainLogic.Events.register(EventName.KittyJumpBegin, onJumpBegin);
		MainLogic.Events.register(EventName.KittySlideBegin, onSlideBegin);
		MainLogic.Events.register(EventName.KittyHitBoxBegin, onBumped);
		MainLogic.Events.register(EventName.KittyEatFruit, onEatFruit);

		MainLogic.Events.register(EventName.KittyPreTransitionEnd, onWin);
		MainLogic.Events.register(EventName.KittyLanded, onLanded);
		MainLogic.Events.register(EventName.KittyLandOnCake, onLanded);
		MainLogic.Events.register(EventName.KittyFallen, onFallen);
		MainLogic.Events.register(EventName.KittyMissBox, onFailed);
	}

	/// <summary>
	/// Returns the integers from..to inclusive in random order, e.g. 5..6 gives [5,6] or [6,5]. It
	/// does len swaps, each between two positions taken from Random.value scaled to 0..100 modulo
	/// len, so a one-element range comes back unchanged.
	/// </summary>
	private int[] shuffleIndices(AudioSource[] src, int from, int to)
	{
		int len = to - from + 1;
		int[] outp = new int[len];

		for (int i = from; i <= to; ++i)
			outp[i-from] = i;

		for (int i = 0; i < outp.Length; ++i)
		{
			int si = (int)(Random.value * 100f) % outp.Length;
			int di = (int)(Random.value * 100f) % outp.Length;

			int swapper = outp[si];
			outp[si] = outp[di];
			outp[di] = swapper;
		}

		return outp;
	}

	public void initKittySound(KittyDesc desc)
	{
		// Each kitty index selects its own inclusive slice of each clip array. For index 10, run
		// slice 0..2 gives runSfxNum 3 and win slice 6..7 gives winSfxNum 2; slice ends must lie
		// inside the inspector arrays. Assigning new int[0] silences that category for the kitty.
		switch (desc.index)
		{
			case 5:
				runIdxShuffle = shuffleIndices(runSfx, 4, 4);
				jumpIdxShuffle = shuffleIndices(jumpSfx, 5, 6);
				fallIdxShuffle = shuffleIndices(fallSfx, 4, 4);
				winIdxShuffle = shuffleIndices(winSfx, 5, 5);
				failIdxShuffle = shuffleIndices(failSfx, 5, 5);
			break;
			case 10:
				runIdxShuffle = shuffleIndices(runSfx, 0, 2);
				jumpIdxShuffle = shuffleIndices(jumpSfx, 7, 8);
				fallIdxShuffle = shuffleIndices(fallSfx, 5, 5);
				winIdxShuffle = shuffleIndices(winSfx, 6, 7);
				failIdxShuffle = shuffleIndices(failSfx, 6, 6);
			break;
			case 9:
				runIdxShuffle = shuffleIndices(runSfx, 5, 5);
				jumpIdxShuffle = shuffleIndices(jumpSfx, 9, 9);
				fallIdxShuffle = shuffleIndices(fallSfx, 6, 6);
				winIdxShuffle = new int[0];
				failIdxShuffle = shuffleIndices(failSfx, 7, 7);
			break;
			case 11:
				runIdxShuffle = shuffleIndices(runSfx, 6, 6);
				jumpIdxShuffle = shuffleIndices(jumpSfx, 10, 10);
				fallIdxShuffle = shuffleIndices(fallSfx, 7, 7);
				winIdxShuffle = shuffleIndices(winSfx, 8, 8);
				failIdxShuffle = shuffleIndices(failSfx, 8, 8);
			break;
			case 3:
				runIdxShuffle = shuffleIndices(runSfx, 7, 7);
				jumpIdxShuffle = shuffleIndices(jumpSfx, 11, 11);
				fallIdxShuffle = shuffleIndices(fallSfx, 8, 8);
				winIdxShuffle = shuffleIndices(winSfx, 9, 10);
				failIdxShuffle = shuffleIndices(failSfx, 9, 9);
			break;
			case 12:
				runIdxShuffle = shuffleIndices(runSfx, 8, 8);
				jumpIdxShuffle = shuffleIndices(jumpSfx, 12, 12);
				fallIdxShuffle = shuffleIndices(fallSfx, 9, 9);
				winIdxShuffle = shuffleIndices(winSfx, 11, 11);
				failIdxShuffle = shuffleIndices(failSfx, 10, 10);
			break;
			case 7:
				runIdxShuffle = shuffleIndices(runSfx, 9, 9);
				jumpIdxShuffle = shuffleIndices(jumpSfx, 13, 13);
				fallIdxShuffle = shuffleIndices(fallSfx, 10, 10);
				winIdxShuffle = new int[0];
				failIdxShuffle = shuffleIndices(failSfx, 11, 11);
			break;
			case 4:
				runIdxShuffle = new int[0];
				jumpIdxShuffle = new int[0];
				fallIdxShuffle = shuffleIndices(fallSfx, 11, 11);
				winIdxShuffle = shuffleIndices(winSfx, 12, 13);
				failIdxShuffle = shuffleIndices(failSfx, 12, 12);
			break;
			default:
				runIdxShuffle = shuffleIndices(runSfx, 0, 2);
				jumpIdxShuffle = shuffleIndices(jumpSfx, 0, 2);
				fallIdxShuffle = shuffleIndices(fallSfx, 0, 2);
				winIdxShuffle = shuffleIndices(winSfx, 0, 2);
				failIdxShuffle = shuffleIndices(failSfx, 0, 3);
			break;
		}
		// Hit clips are not per kitty: all of hitSfx is shuffled. It must hold at least one clip,
		// since onBumped and onLanded take their cursor modulo hitSfxNum.
		hitIdxShuffle = shuffleIndices(hitSfx, 0, hitSfx.Length-1);

		runSfxNum = runIdxShuffle.Length;
		jumpSfxNum = jumpIdxShuffle.Length;
		hitSfxNum = hitIdxShuffle.Length;
		fallSfxNum = fallIdxShuffle.Length;
		winSfxNum = winIdxShuffle.Length;
		failSfxNum = failIdxShuffle.Length;
	}

	/// <summary>
	/// Handles ResetEnd by stopping every source in every array, whatever is playing.
	/// </summary>
	void stopAllSounds(object sender, object args) {
		for (int i = 0; i < sounds.Length; ++i)
			sounds[i].Stop();

		foreach (AudioSource a in fallSfx)
			a.Stop();
		foreach (AudioSource a in failSfx)
			a.Stop();
		foreach (AudioSource a in runSfx)
			a.Stop();
		foreach (AudioSource a in jumpSfx)
			a.Stop();
		foreach (AudioSource a in slideSfx)
			a.Stop();
		foreach (AudioSource a in winSfx)
			a.Stop();
		foreach (AudioSource a in hitSfx)
			a.Stop();
		foreach (AudioSource a in landSfx)
			a.Stop();
	}

	/// <summary>
	/// On GameOver only the running clips are stopped; other clips are left to finish.
	/// </summary>
	void stopRunning(object sender, object args) {
		foreach (AudioSource a in runSfx)
			a.Stop();
	}

	void onRunBegin(object sender, object args) {
		if (useSfx && runSfxNum > 0)
			runSfx[runIdxShuffle[runSfxIdx]].Play();
	}

	/// <summary>
	/// Stops the same source onRunBegin started, then advances the cursor so the next run uses the
	/// next shuffled clip. Stopping is not gated by useSfx.
	/// </summary>
	void onRunEnd(object sender, object args) {
		if (runSfxNum > 0)
		{
			runSfx[runIdxShuffle[runSfxIdx]].Stop();
			runSfxIdx = (runSfxIdx + 1) % runSfxNum;
		}
	}

	void onJumpBegin(object sender, object args) {
		if (useSfx && jumpSfxNum > 0)
		{
			jumpSfx[jumpIdxShuffle[jumpSfxIdx]].Play();
			jumpSfxIdx = (jumpSfxIdx + 1) % jumpSfxNum;
		}
	}

	/// <summary>
	/// Slide clips bypass the shuffle setup and pick any slideSfx entry by a Random.value-derived
	/// number modulo its length.
	/// </summary>
	void onSlideBegin(object sender, object args) {
		if (useSfx)
		{
			slideSfx[(int)(Random.value * 100) % slideSfx.Length].Play();
		}
	}

	void onBumped(object sender, object args) {
		if (useSfx)
		{
			hitSfx[hitIdxShuffle[hitSfxIdx]].Play();
			hitSfxIdx = (hitSfxIdx + 1) % hitSfxNum;
		}
	}

	void onEatFruit(object sender, object args) {
		if (useSfx)
			sounds[SOUND_EAT_FRUIT].Play();
	}

	/// <summary>
	/// Landing, including on the cake, reuses the hit clips and shares hitSfxIdx with onBumped, so
	/// bumps and landings advance one common cycle.
	/// </summary>
	void onLanded(object sender, object args) {
		if (useSfx)
		{
			hitSfx[hitIdxShuffle[hitSfxIdx]].Play();
			hitSfxIdx = (hitSfxIdx + 1) % hitSfxNum;
		}		
	}

	/// <summary>
	/// Here the next win clip is chosen at random with Random.Range, whose integer max is
	/// exclusive, giving 0..winSfxNum-1.
	/// </summary>
	void onWin(object sender, object args) {
		if (useSfx && winSfxNum > 0)
		{
			winSfx[winIdxShuffle[winSfxIdx]].Play();
			winSfxIdx = Random.Range(0, winSfxNum);
		}
	}

	/// <summary>
	/// Picks a random fail clip each time; every case in initKittySound gives failIdxShuffle at
	/// least one entry, so failSfxNum is not zero once initialized.
	/// </summary>
	void onFailed(object sender, object args) {
		if (useSfx)
		{
			failSfx[failIdxShuffle[(int)(Random.value * 100) % failSfxNum]].Play();
		}
	}

	void onFallen(object sender, object args) {
		if (useSfx)
		{
			fallSfx[fallIdxShuffle[fallSfxIdx]].Play();
			fallSfxIdx = (fallSfxIdx + 1) % fallSfxNum;
		}
	}
}
