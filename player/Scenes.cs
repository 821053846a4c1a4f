/*
 * Builds each level's objects in code. build clears the shared roots and prefabs lists, dispatches
 * on the level, then passes each collected prefab to Engine.asset and hands every root to
 * Wiring.wire. The helpers below create objects and record the parentless ones and the prefabs in
 * those lists, so the lists describe only the build in progress. Component fields are filled in
 * directly, and object names double as the names the player's click command and screen use. Both
 * box tests first build the whole session and then add their own objects.
 */
using System;
using System.Collections.Generic;
using Dratetix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the scenes as the editor saved them, from code: the objects that the scripts look up,
/// hold in their fields or carry a job's entry, with blank placeholders for art and sound. Scene
/// 0 is the title, 1 the session, 2 and 3 the two box-test screens.
/// </summary>
public static class Scenes {
	/// <summary>
	/// Unity's layer for UI; TestDriver receives it as a mask, 1 &lt;&lt; 5 = 32.
	/// </summary>
	const int uiLayer = 5;

	/// <summary>The address that the connection test pings: this machine.</summary>
	public static string pingAddress = "127.0.0.1";
	/// <summary>
	/// Every parentless object created during the current build, in creation order; build resets it
	/// and Wiring.wire reads it.
	/// </summary>
	static List<GameObject> roots;
	/// <summary>
	/// Objects made by prefab, registered as assets once the scene is complete.
	/// </summary>
	static List<GameObject> prefabs;

	internal static void build(int level) {
		roots = new List<GameObject>();
		prefabs = new List<GameObject>();
		// Levels above 2 and negative levels all fall to the super box test.
		switch(level) {
			case 0: title(); break;
			case 1: session(); break;
			case 2: boxTest(); break;
			default: superBoxTest(); break;
		}
		foreach(GameObject go in prefabs) {
			Engine.asset(go);
		}
		Wiring.wire(roots);
	}

	// ---------------------------------------------------------------- helpers

	static GameObject obj(string name, GameObject parent, params Type[] types) {
		GameObject go = new GameObject(name);
		if(parent != null) {
			// False keeps the new object's local values instead of preserving its world position;
			// a child takes its parent's layer, and only parentless objects become roots.
			go.transform.SetParent(parent.transform, false);
			go.layer = parent.layer;
		}
		else {
			roots.Add(go);
		}
		foreach(Type t in types) {
			go.AddComponent(t);
		}
		return go;
	}

	static GameObject ui(string name, GameObject parent, params Type[] types) {
		GameObject go = obj(name, parent);
		// The RectTransform and the UI layer come before the extra components, so a uGUI child
		// sits on layer 5 whatever its parent's layer is.
		go.AddComponent<RectTransform>();
		go.layer = uiLayer;
		foreach(Type t in types) {
			go.AddComponent(t);
		}
		return go;
	}

	static T add<T>(string name, GameObject parent) where T : Component {
		return obj(name, parent).AddComponent<T>();
	}

	static Text label(string name, GameObject parent, string text) {
		Text t = ui(name, parent).AddComponent<Text>();
		t.text = text;
		return t;
	}

	static Button button(string name, GameObject parent, UnityAction onClick) {
		// Each button carries an Image and a Button, and its object name is what click and screen
		// use.
		GameObject go = ui(name, parent, typeof(Image));
		Button b = go.AddComponent<Button>();
		b.onClick.AddListener(onClick);
		return b;
	}

	static T legacy<T>(GameObject parent) where T : Component {
		// The object is named after the component type, so legacy<StartButton> makes
		// "StartButton"; its 100 × 50 inset at the origin gives click a centre of (50, 25).
		GameObject go = obj(typeof(T).Name, parent, typeof(GUITexture));
		go.GetComponent<GUITexture>().pixelInset = new Rect(0, 0, 100, 50);
		return go.AddComponent<T>();
	}

	static GameObject prefab(string name, params Type[] types) {
		GameObject go = new GameObject(name);
		foreach(Type t in types) {
			go.AddComponent(t);
		}
		// A prefab has no parent, so it also counts as a root; callers get back whatever
		// Engine.asset returns.
		roots.Add(go);
		prefabs.Add(go);
		return Engine.asset(go);
	}

	static ConfirmDialog dialog(string name, GameObject parent, int id, Action<int> ok, Action<int> cancel) {
		ConfirmDialog dlg = ui(name, parent).AddComponent<ConfirmDialog>();
		dlg.dlgId = id;
		dlg.outPos = new Vector3(0, 2, 0);
		// Buttons are named from the dialog, so "quitConfirmDlg" gets quitConfirmDlgOK and
		// quitConfirmDlgCancel; each lambda passes the dialog's own id, and a null cancel leaves
		// out the second button.
		button(name + "OK", dlg.gameObject, () => ok(id));
		if(cancel != null) {
			button(name + "Cancel", dlg.gameObject, () => cancel(id));
		}
		return dlg;
	}

	static PirateNotice pirateNotice() {
		// A root object with three legacy texts; each call makes a fresh one.
		PirateNotice notice = add<PirateNotice>("pirateNotice", null);
		notice.pirate = add<GUIText>("pirate", notice.gameObject);
		notice.pirate.text = "This copy of the game is not genuine.";
		notice.download = add<GUIText>("download", notice.gameObject);
		notice.download.text = "Please download the game from its store.";
		notice.copyright = add<GUIText>("copyright", notice.gameObject);
		notice.copyright.text = "All rights reserved.";
		return notice;
	}

	// The Chinese labels: uGUI texts first, then the pirate notice's legacy texts.
	static void replacer(GameObject owner, string path, params Text[] texts) {
		TextReplacerCN replacer = owner.AddComponent<TextReplacerCN>();
		replacer.path = path;
		replacer.textList = texts;
		// Each call adds another notice root, so every scene that calls this gets exactly one.
		PirateNotice notice = pirateNotice();
		replacer.legacyTextList = new[] { notice.pirate, notice.download, notice.copyright };
	}

	// The sardine shop: a button for each of the three packs, buy and close; it starts hidden.
	static SardinePanelGroup sardineShop(GameObject canvas, UnityAction purchase, UnityAction close) {
		GameObject panel = ui("sardinePanelObj", canvas, typeof(SardinePanelGroup));
		SardinePanelGroup group = panel.GetComponent<SardinePanelGroup>();
		// The three arrays line up with tiers: tier i has its select frame and price tag at index
		// i and its button named with i + 1.
		group.tiers = new[] { CurrencyTier.SardineTier1, CurrencyTier.SardineTier2, CurrencyTier.SardineTier3 };
		group.priceList = new string[3];
		group.selectFrames = new GameObject[3];
		group.priceTags = new Text[3];
		for(int i = 0; i < 3; ++i) {
			// The copy gives each lambda its own index; a for loop's variable is shared, so
			// capturing i directly would make every button pass 3 once the loop ends.
			int tier = i;
			button("selectSardine" + (i + 1), panel, () => group.selectSardineButton(tier));
			group.selectFrames[i] = ui("selectFrame" + (i + 1), panel);
			group.priceTags[i] = label("priceTag" + (i + 1), panel, "");
		}
		button("purchaseSardine", panel, purchase);
		button("closeSardinePanel", panel, close);
		// The panel is deactivated after its children exist, so screen skips the whole panel until
		// it is toggled on.
		panel.SetActive(false);
		return group;
	}

	static GameConfig config() {
		GameConfig c = new GameConfig();
		// Five equal chances that sum to 1.
		c.baseLengthProb = new float[] { 0.2f, 0.2f, 0.2f, 0.2f, 0.2f };
		return c;
	}

	static Camera camera() {
		GameObject cam = obj("Main Camera", null, typeof(Camera));
		// Camera.main finds the camera by this tag, and the player's click uses it to project
		// collider objects.
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 5, -10);
		return cam.GetComponent<Camera>();
	}

	/// <summary>
	/// Shared by the title's three kitties: a mesh child, a hat anchor, an Animator, then the
	/// KittyVisual component.
	/// </summary>
	static KittyVisual visual(string name, GameObject parent) {
		GameObject go = obj(name, parent);
		obj("catGeo", go, typeof(MeshRenderer));
		obj("anchorHat", go);
		go.AddComponent<Animator>();
		return go.AddComponent<KittyVisual>();
	}

	static GameObject hat(string name) {
		GameObject go = prefab(name, typeof(Accessory));
		// Each hat is also stored under "Accessories/" plus its name, so "Crown" is found as
		// "Accessories/Crown".
		Resources.prefabs["Accessories/" + name] = go;
		return go;
	}

	// ---------------------------------------------------------------- title (scene 0)

	static void title() {
		camera();
		foreach(string name in new[] { "Bow", "Crown", "PartyHat", "TopHat" }) {
			hat(name);
		}
		TitleControl control = add<TitleControl>("TitleControl", null);
		control.config = config();
		// The two arrays pair by index: PartyHatPurchased goes with accessory id 2 and
		// TopHatPurchased with id 3.
		control.purchaseProperties = new[] { PropertyName.PartyHatPurchased, PropertyName.TopHatPurchased };
		control.propertyAccessoryIds = new[] { 2, 3 };
		// The connection test sits on the TitleControl object and pings pingAddress.
		ConnTest conn = control.gameObject.AddComponent<ConnTest>();
		conn.testIP = pingAddress;
		conn.forTitle = true;
		control.connTest = conn;
		obj("TitleUI", null, typeof(TitleUI));
		obj("IntroLogo", null, typeof(IntroLogo));

		KittySwitch kittySwitch = add<KittySwitch>("kittySwitch", null);
		kittySwitch.leftVisual = visual("leftVisual", kittySwitch.gameObject);
		kittySwitch.rightVisual = visual("rightVisual", kittySwitch.gameObject);
		// Each side's visual, transform and model all refer to the same object.
		kittySwitch.leftKittyTr = kittySwitch.leftVisual.transform;
		kittySwitch.rightKittyTr = kittySwitch.rightVisual.transform;
		kittySwitch.leftModel = kittySwitch.leftVisual.gameObject;
		kittySwitch.rightModel = kittySwitch.rightVisual.gameObject;
		GameObject accessoryKitty = obj("accessoryKitty", null, typeof(Rigidbody), typeof(AccessoryKitty));
		// Kinematic, so physics does not move the body while the flag stays set.
		accessoryKitty.GetComponent<Rigidbody>().isKinematic = true;
		// What the hat screen's kitty lands on once dropped.
		obj("floor", null, typeof(BoxCollider)).transform.position = new Vector3(0, -1, 0);
		kittySwitch.accessoryVisual = visual("accessoryVisual", accessoryKitty);
		obj("cameraTransition", null, typeof(CameraTransition));

		GameObject canvas = ui("Canvas", null);
		TitleUIListener listener = ui("TitleUIListener", canvas).AddComponent<TitleUIListener>();
		// While initMask exists, the player's clickable refuses every uGUI object outside it, so
		// only the mask's own children could be clicked.
		GameObject initMask = ui("initMask", canvas, typeof(Image));
		label("prompt", initMask, "");
		initMask.AddComponent<InitMaskPrompt>().promptTexts = new[] { "Loading", "Loading.", "Loading.." };
		// The second mask starts inactive.
		ui("secondMask", canvas, typeof(Image)).SetActive(false);
		button("reloadSceneBtn", canvas, listener.onReloadScene);
		GameObject selection = ui("selectionButtons", canvas);
		button("onNextKitty", selection, listener.onNextKitty);
		button("onPrevKitty", selection, listener.onPrevKitty);
		// The title group stays in place, while the accessory group built below starts off screen.
		GameObject titleGroup = slider("titleGroup", canvas, true);
		listener.startBtn = button("startBtn", titleGroup, listener.onStart);
		button("onConfigAccessory", titleGroup, listener.onConfigAccessory);
		button("onEveryplay", titleGroup, listener.onEveryplay);
		button("onShowLeaderboard", titleGroup, listener.onShowLeaderboard);
		button("onShowAchievement", titleGroup, listener.onShowAchievement);
		button("onQuitGame", titleGroup, listener.onQuitGame);
		// This handler takes an argument, so a lambda supplies it.
		button("onOpenURL", titleGroup, () => listener.onOpenURL("https://www.kickstarter.com"));
		button("toggleSardinePanel", titleGroup, listener.toggleSardinePanel);
		button("toggleSettingPanel", titleGroup, listener.toggleSettingPanel);
		button("toggleTipsPanel", titleGroup, listener.toggleTipsPanel);
		button("toggleCreditPanel", titleGroup, listener.toggleCreditPanel);
		control.removeAdsBtn = button("onPurchaseAdsRemoval", titleGroup, listener.onPurchaseAdsRemoval).gameObject;
		control.restoreBtn = button("restoreBtn", titleGroup, listener.onRestorePurchase).gameObject;
		// Kept for the text replacer at the end of this method, as its only uGUI text.
		Text adsRemoved = label("adsRemovedLabel", titleGroup, "Ads removed");

		GameObject names = ui("NameGroup", titleGroup, typeof(NameGroup));
		label("nameText", names, "");
		GameObject condition = ui("KittyCondition", titleGroup, typeof(KittyCondition));
		GameObject locked = ui("lockedGroup", condition);
		label("conditionText", locked, "");
		GameObject purchase = ui("purchasePrompt", locked);
		label("priceText", purchase, "");
		// The purchase button sits three levels inside the condition group: lockedGroup, then
		// purchasePrompt.
		condition.GetComponent<KittyCondition>().purchaseBtn = button("onPurchaseKitty", purchase, listener.onPurchaseKitty);
		ui("unlockedGroup", condition);
		GameObject sardines = ui("SardineDisplay", canvas, typeof(SardineDisplay));
		sardines.GetComponent<SardineDisplay>().forTitle = true;
		label("count", sardines, "");

		// Built with forTitle false, so it starts at -2 × Screen.height; at a height of 600 that
		// is y -1200, which the player's hidden test reports as off screen for it and its
		// children.
		GameObject hats = slider("AccessoryUI", canvas, false);
		GameObject hatName = ui("AccessoryNameGroup", hats, typeof(AccessoryNameGroup));
		hatName.GetComponent<AccessoryNameGroup>().nameText = label("hatName", hatName, "");
		GameObject confirm = ui("AccessoryConfirmGroup", hats, typeof(AccessoryConfirmGroup));
		GameObject confirmGroup = ui("confirmGroup", confirm);
		button("onConfirmAccessory", confirmGroup, listener.onConfirmAccessory);
		GameObject purchaseGroup = ui("purchaseGroup", confirm);
		label("priceTag", purchaseGroup, "");
		button("onPurchaseAccessory", purchaseGroup, listener.onPurchaseAccessory);
		button("onCancelAccessory", hats, listener.onCancelAccessory);
		TransitionControl transition = add<TransitionControl>("transitionControl", null);
		transition.selectionButtons = selection;
		// Each array holds one GroupSlider, taken from the two slider groups above.
		transition.titleUIGroups = new[] { titleGroup.GetComponent<GroupSlider>() };
		transition.accessoryUIGroups = new[] { hats.GetComponent<GroupSlider>() };

		GameObject settings = ui("settingPanelObj", canvas);
		// One toggle for each of the four settings, built under the panel before it is
		// deactivated.
		listener.toggles = new DratetixSlideToggleButton[] {
			toggle<ToggleMusicButton>(settings), toggle<ToggleSoundButton>(settings),
			toggle<ToggleRecordingButton>(settings), toggle<ToggleTutorialButton>(settings) };
		settings.SetActive(false);
		GameObject tips = ui("tipsPanelObj", canvas, typeof(TipSwitch));
		button("onNextTip", tips, listener.onNextTip);
		button("onPrevTip", tips, listener.onPrevTip);
		tips.SetActive(false);
		GameObject creditPanel = ui("creditPanelObj", canvas);
		CreditsDisplay credits = ui("credits", creditPanel).AddComponent<CreditsDisplay>();
		credits.nextBtn = button("onNextCredit", creditPanel, listener.onNextCredit).gameObject;
		credits.prevBtn = button("onPrevCredit", creditPanel, listener.onPrevCredit).gameObject;
		creditPanel.SetActive(false);
		SardinePanelGroup group = sardineShop(canvas, listener.purchaseSardine, listener.toggleSardinePanel);
		GameObject sardinePanel = group.gameObject;

		// Dialog ids 0 to 5 are unique within the title; the legacy quit buttons below repeat id 5
		// to match quitConfirmDlg.
		control.spendSardineConfirm = dialog("spendSardineConfirm", canvas, 0, listener.onConfirmDialog, listener.onCancelDialog);
		control.spendSardineConfirm.gameObject.AddComponent<SpendSardineConfirm>();
		// The chained assignment makes TitleControl and the listener share this one dialog.
		control.noSardineConfirm = listener.noSardineDlg = dialog("noSardineDlg", canvas, 1, listener.onConfirmDialog, listener.onCancelDialog);
		// The update note has an OK button only.
		dialog("updateNoteDlg", canvas, 2, listener.onConfirmDialog, null);
		control.noNetworkDlg = dialog("noNetworkDlg", canvas, 3, listener.onConfirmDialog, listener.onCancelDialog);
		listener.cantPurchaseDlg = dialog("cantPurchaseDlg", canvas, 4, listener.onConfirmDialog, listener.onCancelDialog);
		listener.quitConfirmDlg = dialog("quitConfirmDlg", canvas, 5, listener.onConfirmDialog, listener.onCancelDialog);

		GameObject legacyUI = obj("LegacyUI", null);
		// Legacy buttons are named after their types, so they are clicked as StartButton,
		// NextCatButton and so on.
		legacy<StartButton>(legacyUI);
		legacy<NextCatButton>(legacyUI);
		legacy<PrevCatButton>(legacyUI);
		legacy<ConfigAccessoryButton>(legacyUI);
		legacy<ConfirmConfigButton>(legacyUI);
		legacy<PurchaseKittyButton>(legacyUI);
		legacy<PurchaseAccessoryButton>(legacyUI).accessoryId = 2;
		legacy<AchievementButton>(legacyUI).forTitle = true;
		legacy<LeaderboardButton>(legacyUI).forTitle = true;
		legacy<GooglePlayButton>(legacyUI);
		legacy<EveryplayButton>(legacyUI);
		legacy<KickstarterLink>(legacyUI).url = "https://www.kickstarter.com";
		legacy<AdsRemoveButton>(legacyUI);
		legacy<RestorePurchaseButton>(legacyUI);
		// The panel buttons refer to the same panels that start inactive above.
		legacy<ToggleSettingsPanelButton>(legacyUI).panelRef = settings;
		legacy<SettingsPanelOKButton>(legacyUI);
		legacy<ToggleTutPanelButton>(legacyUI).panelRef = tips;
		legacy<TutPanelOKButton>(legacyUI);
		legacy<NextTipButton>(legacyUI);
		legacy<PreviousTipButton>(legacyUI);
		legacy<ShowCreditsButton>(legacyUI).creditsPanel = creditPanel;
		legacy<CloseCreditsButton>(legacyUI).creditsPanel = creditPanel;
		legacy<NextCreditButton>(legacyUI).credits = credits;
		legacy<PreviousCreditButton>(legacyUI).credits = credits;
		ToggleSardinePanelButton sardineToggle = legacy<ToggleSardinePanelButton>(legacyUI);
		sardineToggle.panelRef = sardinePanel;
		sardineToggle.forTitle = true;
		// These three sit inside the sardine panel, so they are inactive along with it.
		legacy<SardinePanelOKButton>(sardinePanel);
		legacy<SelectSardineButton>(sardinePanel).sardinePanelGroup = group;
		legacy<PurchaseSardineButton>(sardinePanel).sardinePanelGroup = group;
		// Id 5 matches quitConfirmDlg.
		legacy<DlgConfirmButton>(listener.quitConfirmDlg.gameObject).dlgId = 5;
		legacy<DlgCancelButton>(listener.quitConfirmDlg.gameObject).dlgId = 5;

		replacer(listener.gameObject, "title_text_cn", adsRemoved);
		KittyGripping gripping = ui("KittyGripping", canvas).AddComponent<KittyGripping>();
		// The three visuals' transforms go in the order left, right, accessory.
		gripping.cat01 = kittySwitch.leftVisual.transform;
		gripping.cat02 = kittySwitch.rightVisual.transform;
		gripping.cat03 = kittySwitch.accessoryVisual.transform;
		AudioSource music = add<AudioSource>("themeMusic", null);
		// Set to loop.
		music.loop = true;
		control.themeMusic = music;
	}

	// A group that slides between its place and one beyond the screen's lower edge.
	static GameObject slider(string name, GameObject parent, bool forTitle) {
		GameObject go = ui(name, parent);
		GroupSlider slider = go.AddComponent<GroupSlider>();
		slider.forTitleUI = forTitle;
		// outPos is (0, -2, 0) either way; only the off-title group is moved, to twice the screen
		// height below its parent's origin.
		slider.outPos = new Vector3(0, -2, 0);
		if(!forTitle) {
			go.transform.localPosition = new Vector3(0, -2 * Screen.height, 0);
		}
		return go;
	}

	static T toggle<T>(GameObject panel) where T : DratetixSlideToggleButton {
		GameObject go = ui(typeof(T).Name, panel, typeof(Image));
		T t = go.AddComponent<T>();
		// The component's own onClick is bound by name; CreateDelegate throws if T has no matching
		// parameterless void onClick, and that aborts the build.
		UnityAction click = (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), t, "onClick");
		go.AddComponent<Button>().onClick.AddListener(click);
		return t;
	}

	// ---------------------------------------------------------------- session (scene 1)

	static void session() {
		// MainLogic wakes first, as the project's script order has it: the camera registers on its
		// events in its own Awake.
		MainLogic logic = add<MainLogic>("MainLogic", null);
		Camera cam = camera();
		GameObject pivot = obj("cameraPivot", null);
		// Parenting with false keeps (0, 5, -10) as the camera's offset from the pivot, which sits
		// at the origin.
		cam.transform.SetParent(pivot.transform, false);
		cam.gameObject.AddComponent<CameraControl>().pivotTr = pivot.transform;
		logic.config = config();
		logic.cakePrefab = cake();
		logic.fruitPrefab = fruit();
		logic.coursePrefab = prefab("Course", typeof(BoxCollider), typeof(Course));
		logic.boxPrefab = box(true);
		logic.promptPrefab = floatScore("Prompt");
		logic.scorePrefab = floatScore("FloatScore");
		logic.effectPrefabs = new[] { effect("Effect0"), effect("Effect1") };
		logic.mainCamera = cam.GetComponent<CameraControl>();
		logic.bgGroup = obj("bgGroup", null, typeof(SceneBGUpdate)).GetComponent<SceneBGUpdate>();
		// Identity maps: entry i points at index i for all eight slots; the cloud motion types are
		// eight zeros.
		logic.bgGroup.idxMap = new[] { 0, 1, 2, 3, 4, 5, 6, 7 };
		logic.cloudGroup = obj("cloudGroup", null, typeof(CloudDecorate));
		logic.cloudGroup.GetComponent<CloudDecorate>().idxMap = new[] { 0, 1, 2, 3, 4, 5, 6, 7 };
		logic.cloudGroup.GetComponent<CloudDecorate>().motionTypes = new int[8];
		AudioSource music = add<AudioSource>("music", null);
		// A named 60-second clip for the playback control.
		music.clip = new AudioClip { name = "music", length = 60.0f };
		logic.playbackControl = music.gameObject.AddComponent<PlaybackControl>();
		logic.playbackControl.music = music;
		obj("SnowControl", null, typeof(SnowControl));
		FireworkControl fireworks = add<FireworkControl>("FireworkControl", null);
		fireworks.grandEffect = new ParticleEmitter[3];
		for(int i = 0; i < 3; ++i) {
			// Each of the three grand effects is a child with its own emitter and audio source.
			fireworks.grandEffect[i] = obj("grandEffect" + i, fireworks.gameObject, typeof(ParticleEmitter), typeof(AudioSource)).GetComponent<ParticleEmitter>();
		}

		GameObject kitty = obj("Kitty", null, typeof(Rigidbody), typeof(SphereCollider), typeof(SphereCollider));
		kitty.tag = "Kitty";
		obj("catGeo", kitty, typeof(MeshRenderer));
		obj("anchorHat", kitty);
		kitty.AddComponent<Animator>();
		kitty.AddComponent<KittyVisual>();
		NeoKitty neo = kitty.AddComponent<NeoKitty>();
		SphereCollider[] colliders = kitty.GetComponents<SphereCollider>();
		// The first of the kitty's two spheres becomes the front collider and the second the back
		// one.
		neo.frontCollider = colliders[0];
		neo.backCollider = colliders[1];
		neo.soundControl = add<KittySound>("KittySound", kitty);
		neo.trailEffect = add<KittyEffect>("trailEffect", kitty);
		// The run force goes from 4.5 to 6.0, with a charge time of 1 s.
		neo.startRunForce = 4.5f;
		neo.endRunForce = 6.0f;
		neo.chargeTime = 1.0f;
		neo.smokePrefab = prefab("Smoke");
		neo.firePrefab = prefab("Fire");
		neo.batPrefab = prefab("Bat");

		kitty.GetComponent<Rigidbody>().mass = 10.0f;
		GameObject tutor = obj("TutorialPlayer", null, typeof(TutorialPlayer));
		tutor.GetComponent<TutorialPlayer>().cat = neo;
		// Four paw anchors, all at the origin.
		tutor.GetComponent<TutorialPlayer>().pawAnchors = new Vector3[4];
		tutor.GetComponent<TutorialPlayer>().slideTriggerSpeed = 11.0f;
		tutor.GetComponent<TutorialPlayer>().jumpTriggerSpeed = 11.0f;
		GameObject paw = obj("TouchPaw", null, typeof(TouchPaw));
		obj("pawTr", paw, typeof(SpriteRenderer));
		obj("ringTr", paw, typeof(SpriteRenderer));
		GameObject demo = obj("ControlDemo", null, typeof(ControlDemo));
		// The demo's confirm button refers back to the ControlDemo on its own parent object.
		legacy<ConfirmDemoButton>(demo).demoPanel = demo.GetComponent<ControlDemo>();

		GameObject canvas = ui("Canvas", null);
		logic.canvasTr = (RectTransform)canvas.transform;
		GameUIListener listener = ui("GameUIListener", canvas).AddComponent<GameUIListener>();
		// No uGUI texts here; the replacer gets only the notice's legacy texts.
		replacer(listener.gameObject, "session_text_cn");
		TestDriver driver = ui("TestDriver", canvas).AddComponent<TestDriver>();
		driver.threshold = 0.05f;
		// The layer as a bit mask: 1 << 5 = 32.
		driver.uiLayer = 1 << uiLayer;
		driver.deadZoneRef = ui("deadZone", canvas).AddComponent<GUITexture>();
		// The dead zone spans the full width and the top 15 % of the screen: at 800 × 600 the
		// inset starts at y 510 and is 90 high.
		driver.deadZoneRef.pixelInset = new Rect(0, Screen.height * 0.85f, Screen.width, Screen.height * 0.15f);
		GameObject pause = obj("PauseButton", null, typeof(SpriteRenderer), typeof(BoxCollider));
		pause.layer = uiLayer;
		pause.tag = "PauseButton";
		// A non-uGUI object on the UI layer, with a collider and a tag, placed at 90 % of the
		// screen on both axes.
		pause.AddComponent<PauseButton>().scrnPosRatio = new Vector2(0.9f, 0.9f);
		label("scoreText", ui("ScoreDisplay", canvas, typeof(ScoreDisplay)), "");
		label("HighscoreDisplay", canvas, "").gameObject.AddComponent<HighscoreDisplay>();
		obj("ComboDisplay", null, typeof(ComboDisplay));
		GameObject sardines = ui("SardineDisplay", canvas, typeof(SardineDisplay));
		label("count", sardines, "");

		GameObject lower = ui("lowerGroupObj", canvas, typeof(LowerGroup));
		LowerGroup lowerGroup = lower.GetComponent<LowerGroup>();
		lowerGroup.RestartButton = button("buttonRestartClicked", lower, listener.buttonRestartClicked).gameObject;
		button("buttonMenuClicked", lower, listener.buttonMenuClicked);
		button("buttonShareClicked", lower, listener.buttonShareClicked);
		button("buttonLeaderboardClicked", lower, listener.buttonLeaderboardClicked);
		button("onCaptureTest", lower, listener.onCaptureTest);
		// The record button reuses the share handler.
		logic.recordBtn = button("recordBtn", lower, listener.buttonShareClicked).gameObject;
		// The chained assignments make the listener and LowerGroup share each of these buttons.
		listener.unityAdsBtn = lowerGroup.unityAdsButton = button("onShowUnityAds", lower, listener.onShowUnityAds);
		listener.removeAdsBtn = lowerGroup.removeAdsButton = button("onPurchaseAdsRemoval", lower, listener.onPurchaseAdsRemoval);
		logic.removeAdsButton = listener.removeAdsBtn.gameObject;
		// The price label is a child of the remove-ads button.
		logic.removeAdsPrice = label("removeAdsPrice", listener.removeAdsBtn.gameObject, "");

		GameObject countdown = ui("continueDlg", canvas, typeof(CountdownGroup));
		CountdownGroup timer = countdown.GetComponent<CountdownGroup>();
		logic.continueDlg = listener.timer = timer;
		timer.indicators = new ContinueIndicator[3];
		for(int i = 0; i < 3; ++i) {
			timer.indicators[i] = ui("indicator" + (i + 1), countdown, typeof(Image)).AddComponent<ContinueIndicator>();
			// Each indicator refers back to the timer that holds it.
			timer.indicators[i].timer = timer;
		}
		// The listener is called first, then usage 0 is spent on the timer.
		timer.continueBtn = button("continueBtn", countdown, () => { listener.buttonContinueClicked(); timer.spendUsage(0); });
		timer.skipBtnObj = button("skipBtn", countdown, listener.buttonCancelClicked).gameObject;
		label("costText", countdown, "");
		// Session dialog ids run from 0 to 2; the watch-ad button below passes 0 to match this
		// dialog.
		timer.noSardineDlg = listener.noSardineDlg = dialog("noSardineDlg", canvas, 0, listener.onConfirmDialog, listener.onCancelDialog);
		button("noSardineDlgWatchAd", listener.noSardineDlg.gameObject, () => listener.onConfirmDialogMiddle(0));
		logic.awardDlg = dialog("awardDlg", canvas, 1, listener.onConfirmDialog, null);
		logic.awardCountText = label("awardCountText", logic.awardDlg.gameObject, "");
		listener.cantPurchaseDlg = dialog("cantPurchaseDlg", canvas, 2, listener.onConfirmDialog, null);
		// The test driver prompts with the same dialog the listener uses when a purchase fails.
		driver.promptDlg = listener.cantPurchaseDlg;

		// The same shop helper as the title, stored as both component and object on the listener.
		SardinePanelGroup group = listener.sardinePanel = sardineShop(canvas, listener.purchaseSardine, listener.toggleSardinePanel);
		GameObject sardinePanel = listener.sardinePanelObj = group.gameObject;

		GameObject legacyUI = obj("LegacyUI", null);
		GameObject lowerDisplay = obj("LowerDisplay", legacyUI, typeof(LowerDisplay));
		LowerDisplay display = lowerDisplay.GetComponent<LowerDisplay>();
		display.restartBtn = legacy<RestartButton>(lowerDisplay);
		// LowerDisplay receives each legacy button both as a component and as its object.
		display.restartButton = display.restartBtn.gameObject;
		display.resumeBtn = legacy<ResumeButton>(lowerDisplay);
		display.resumeButton = display.resumeBtn.gameObject;
		legacy<TitleButton>(legacyUI);
		legacy<PlayVideoButton>(legacyUI);
		legacy<ShareButton>(legacyUI);
		legacy<LeaderboardButton>(legacyUI).forTitle = false;
		// Named "GUIButton" after its type, so it is clicked by that name.
		legacy<GUIButton>(legacyUI).isAdsTrigger = true;
		// The dialog that holds and closes it: nobody opens it, so it starts closed like the others.
		ConfirmDialog parentDlg = ui("parentDlg", canvas).AddComponent<ConfirmDialog>();
		parentDlg.outPos = new Vector3(0, 2, 0);
		DlgOkButton ok = legacy<DlgOkButton>(parentDlg.gameObject);
		ok.dlgId = 1;
		ok.parentDlg = parentDlg;
		legacy<ToggleSardinePanelButton>(legacyUI).panelRef = sardinePanel;
		legacy<SardinePanelOKButton>(sardinePanel);
		legacy<SelectSardineButton>(sardinePanel).sardinePanelGroup = group;
		legacy<PurchaseSardineButton>(sardinePanel).sardinePanelGroup = group;
	}

	static GameObject cake() {
		GameObject go = prefab("Cake", typeof(BoxCollider), typeof(Cake));
		go.tag = "Cake";
		// Tagged Cake and placed on layer 8.
		go.layer = 8;
		go.GetComponent<BoxCollider>().size = new Vector3(3, 1, 3);
		// A 1-high box centred at y -0.5 spans y -1 to 0, so its top face sits at the cake's
		// origin.
		go.GetComponent<BoxCollider>().center = new Vector3(0, -0.5f, 0);
		go.GetComponent<Cake>().acceleration = new Vector3(0, 20, 0);
		obj("modelObj", go, typeof(MeshRenderer));
		return go;
	}

	static GameObject fruit() {
		GameObject go = prefab("Fruit", typeof(SphereCollider));
		go.GetComponent<SphereCollider>().isTrigger = true;
		Fruit f = go.AddComponent<Fruit>();
		// Two anchor slots, both left empty.
		f.downAnchors = new Transform[2];
		// The pickup is a separate prefab of its own.
		f.pickupObj = prefab("Pickup");
		return go;
	}

	static GameObject box(bool asset) {
		// As an asset the box is the prefab "Box"; otherwise it is a scene root named "superBox".
		// Both get the same tag and triggers.
		GameObject go = asset ? prefab("Box", typeof(Rigidbody), typeof(BoxCollider)) : obj("superBox", null, typeof(Rigidbody), typeof(BoxCollider));
		go.tag = "Box";
		SuperBox box = go.AddComponent<SuperBox>();
		box.topTrigger = trigger<BoxTopTrigger>("topTrigger", go);
		box.basketTopTrigger = trigger<BoxTopTrigger>("basketTopTrigger", go);
		box.frontTrigger = trigger<BoxFrontTrigger>("frontTrigger", go);
		box.backTrigger = trigger<BoxBackTrigger>("backTrigger", go);
		box.bottomCollider = trigger<BoxBottomTrigger>("bottomCollider", go);
		// An empty array, not null.
		box.flapGroups = new GameObject[0];
		return go;
	}

	static T trigger<T>(string name, GameObject parent) where T : Component {
		// Triggers bypass obj: they never become roots, keep the default layer, and need a
		// non-null parent.
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		go.AddComponent<BoxCollider>().isTrigger = true;
		return go.AddComponent<T>();
	}

	static GameObject floatScore(string name) {
		// The RectTransform comes from the type list, and because ui is not used, the prefab does
		// not get the UI layer.
		GameObject go = prefab(name, typeof(RectTransform), typeof(Text), typeof(Outline));
		FloatScore score = go.AddComponent<FloatScore>();
		score.label = go.GetComponent<Text>();
		score.effect = go.GetComponent<Outline>();
		return go;
	}

	static KittyEffect effect(string name) {
		GameObject go = prefab(name, typeof(ParticleSystem), typeof(TrailRenderer));
		// The component is returned, not its object.
		return go.AddComponent<KittyEffect>();
	}

	// ---------------------------------------------------------------- box tests (scenes 2, 3)

	// The editor opens these directly; SuperBox needs the session's MainLogic beside them.
	static void boxTest() {
		// The whole session is built first, then the test's controller and cat are added.
		session();
		TestControl control = add<TestControl>("TestControl", null);
		control.superBox = sceneBox();
		GameObject cat = obj("cat", null, typeof(Rigidbody), typeof(SphereCollider), typeof(TestCat));
		control.cat = cat.GetComponent<Rigidbody>();
	}

	static void superBoxTest() {
		session();
		// The same pattern, with SuperBoxTest holding the scene's box.
		add<SuperBoxTest>("SuperBoxTest", null).superBox = sceneBox();
	}

	static SuperBox sceneBox() {
		// A scene object rather than an asset, so it is a root of this build.
		return box(false).GetComponent<SuperBox>();
	}
}
