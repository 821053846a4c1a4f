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
static class Scenes {
	const int uiLayer = 5;
	static List<GameObject> roots;

	public static void build(int level) {
		roots = new List<GameObject>();
		switch(level) {
			case 0: title(); break;
			case 1: session(); break;
			case 2: boxTest(); break;
			default: superBoxTest(); break;
		}
		Wiring.wire(roots);
	}

	// ---------------------------------------------------------------- helpers

	static GameObject obj(string name, GameObject parent, params Type[] types) {
		GameObject go = new GameObject(name);
		if(parent != null) {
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
		GameObject go = ui(name, parent, typeof(Image));
		Button b = go.AddComponent<Button>();
		b.onClick.AddListener(onClick);
		return b;
	}

	static T legacy<T>(GameObject parent) where T : Component {
		GameObject go = obj(typeof(T).Name, parent, typeof(GUITexture));
		go.GetComponent<GUITexture>().pixelInset = new Rect(0, 0, 100, 50);
		return go.AddComponent<T>();
	}

	static GameObject prefab(string name, params Type[] types) {
		GameObject go = new GameObject(name);
		foreach(Type t in types) {
			go.AddComponent(t);
		}
		roots.Add(go);
		return Engine.asset(go);
	}

	static ConfirmDialog dialog(string name, GameObject parent, int id, Action<int> ok, Action<int> cancel) {
		ConfirmDialog dlg = ui(name, parent).AddComponent<ConfirmDialog>();
		dlg.dlgId = id;
		dlg.outPos = new Vector3(0, 2, 0);
		button(name + "OK", dlg.gameObject, () => ok(id));
		if(cancel != null) {
			button(name + "Cancel", dlg.gameObject, () => cancel(id));
		}
		return dlg;
	}

	static GameConfig config() {
		GameConfig c = new GameConfig();
		c.baseLengthProb = new float[] { 0.2f, 0.2f, 0.2f, 0.2f, 0.2f };
		c.boxLandSfx = new AudioSource[0];
		return c;
	}

	static Camera camera() {
		GameObject cam = obj("Main Camera", null, typeof(Camera));
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 5, -10);
		return cam.GetComponent<Camera>();
	}

	static KittyVisual visual(string name, GameObject parent) {
		GameObject go = obj(name, parent);
		obj("catGeo", go, typeof(MeshRenderer));
		obj("anchorHat", go);
		go.AddComponent<Animator>();
		return go.AddComponent<KittyVisual>();
	}

	static GameObject hat(string name) {
		GameObject go = prefab(name, typeof(Accessory));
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
		control.purchaseProperties = new[] { PropertyName.PartyHatPurchased, PropertyName.TopHatPurchased };
		control.propertyAccessoryIds = new[] { 2, 3 };
		ConnTest conn = control.gameObject.AddComponent<ConnTest>();
		conn.testIP = "127.0.0.1";
		conn.forTitle = true;
		control.connTest = conn;
		obj("TitleUI", null, typeof(TitleUI));
		obj("IntroLogo", null, typeof(IntroLogo));

		KittySwitch kittySwitch = add<KittySwitch>("kittySwitch", null);
		kittySwitch.leftVisual = visual("leftVisual", kittySwitch.gameObject);
		kittySwitch.rightVisual = visual("rightVisual", kittySwitch.gameObject);
		kittySwitch.leftKittyTr = kittySwitch.leftVisual.transform;
		kittySwitch.rightKittyTr = kittySwitch.rightVisual.transform;
		kittySwitch.leftModel = kittySwitch.leftVisual.gameObject;
		kittySwitch.rightModel = kittySwitch.rightVisual.gameObject;
		GameObject accessoryKitty = obj("accessoryKitty", null, typeof(Rigidbody), typeof(AccessoryKitty));
		kittySwitch.accessoryVisual = visual("accessoryVisual", accessoryKitty);
		obj("transitionControl", null, typeof(TransitionControl));
		obj("cameraTransition", null, typeof(CameraTransition));

		GameObject canvas = ui("Canvas", null);
		TitleUIListener listener = ui("TitleUIListener", canvas).AddComponent<TitleUIListener>();
		GameObject initMask = ui("initMask", canvas, typeof(Image));
		label("prompt", initMask, "");
		initMask.AddComponent<InitMaskPrompt>().promptTexts = new[] { "Loading", "Loading.", "Loading.." };
		ui("secondMask", canvas, typeof(Image)).SetActive(false);
		button("reloadSceneBtn", canvas, listener.onReloadScene);
		listener.startBtn = button("startBtn", canvas, listener.onStart);
		button("onNextKitty", canvas, listener.onNextKitty);
		button("onPrevKitty", canvas, listener.onPrevKitty);
		button("onConfigAccessory", canvas, listener.onConfigAccessory);
		button("onEveryplay", canvas, listener.onEveryplay);
		button("onShowLeaderboard", canvas, listener.onShowLeaderboard);
		button("onShowAchievement", canvas, listener.onShowAchievement);
		button("onQuitGame", canvas, listener.onQuitGame);
		button("onOpenURL", canvas, () => listener.onOpenURL("https://www.kickstarter.com"));
		button("toggleSardinePanel", canvas, listener.toggleSardinePanel);
		button("toggleSettingPanel", canvas, listener.toggleSettingPanel);
		button("toggleTipsPanel", canvas, listener.toggleTipsPanel);
		button("toggleCreditPanel", canvas, listener.toggleCreditPanel);
		control.removeAdsBtn = button("onPurchaseAdsRemoval", canvas, listener.onPurchaseAdsRemoval).gameObject;
		control.restoreBtn = button("restoreBtn", canvas, listener.onRestorePurchase).gameObject;
		label("adsRemovedLabel", canvas, "Ads removed");

		GameObject names = ui("NameGroup", canvas, typeof(NameGroup));
		label("nameText", names, "");
		GameObject condition = ui("KittyCondition", canvas, typeof(KittyCondition));
		GameObject locked = ui("lockedGroup", condition);
		label("conditionText", locked, "");
		GameObject purchase = ui("purchasePrompt", locked);
		label("priceText", purchase, "");
		condition.GetComponent<KittyCondition>().purchaseBtn = button("onPurchaseKitty", purchase, listener.onPurchaseKitty);
		ui("unlockedGroup", condition);
		GameObject sardines = ui("SardineDisplay", canvas, typeof(SardineDisplay));
		sardines.GetComponent<SardineDisplay>().forTitle = true;
		label("count", sardines, "");

		GameObject hats = ui("AccessoryUI", canvas);
		ui("AccessoryNameGroup", hats, typeof(AccessoryNameGroup));
		GameObject confirm = ui("AccessoryConfirmGroup", hats, typeof(AccessoryConfirmGroup));
		GameObject confirmGroup = ui("confirmGroup", confirm);
		button("onConfirmAccessory", confirmGroup, listener.onConfirmAccessory);
		GameObject purchaseGroup = ui("purchaseGroup", confirm);
		label("priceTag", purchaseGroup, "");
		button("onPurchaseAccessory", purchaseGroup, listener.onPurchaseAccessory);
		button("onCancelAccessory", hats, listener.onCancelAccessory);

		GameObject settings = ui("settingPanelObj", canvas);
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
		GameObject sardinePanel = ui("sardinePanelObj", canvas, typeof(SardinePanelGroup));
		SardinePanelGroup group = sardinePanel.GetComponent<SardinePanelGroup>();
		group.tiers = new[] { CurrencyTier.SardineTier1, CurrencyTier.SardineTier2, CurrencyTier.SardineTier3 };
		group.priceList = new string[3];
		group.selectFrames = new GameObject[3];
		group.priceTags = new Text[3];
		for(int i = 0; i < 3; ++i) {
			int tier = i;
			button("selectSardine" + (i + 1), sardinePanel, () => group.selectSardineButton(tier));
			group.selectFrames[i] = ui("selectFrame" + (i + 1), sardinePanel);
			group.priceTags[i] = label("priceTag" + (i + 1), sardinePanel, "");
		}
		button("purchaseSardine", sardinePanel, listener.purchaseSardine);
		button("closeSardinePanel", sardinePanel, listener.toggleSardinePanel);
		sardinePanel.SetActive(false);

		control.spendSardineConfirm = dialog("spendSardineConfirm", canvas, 0, listener.onConfirmDialog, listener.onCancelDialog);
		control.spendSardineConfirm.gameObject.AddComponent<SpendSardineConfirm>();
		control.noSardineConfirm = listener.noSardineDlg = dialog("noSardineDlg", canvas, 1, listener.onConfirmDialog, listener.onCancelDialog);
		dialog("updateNoteDlg", canvas, 2, listener.onConfirmDialog, null);
		control.noNetworkDlg = dialog("noNetworkDlg", canvas, 3, listener.onConfirmDialog, listener.onCancelDialog);
		listener.cantPurchaseDlg = dialog("cantPurchaseDlg", canvas, 4, listener.onConfirmDialog, listener.onCancelDialog);
		listener.quitConfirmDlg = dialog("quitConfirmDlg", canvas, 5, listener.onConfirmDialog, listener.onCancelDialog);

		GameObject legacyUI = obj("LegacyUI", null);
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
		legacy<SardinePanelOKButton>(legacyUI);
		legacy<SelectSardineButton>(legacyUI).sardinePanelGroup = group;
		legacy<PurchaseSardineButton>(legacyUI).sardinePanelGroup = group;
		legacy<DlgConfirmButton>(legacyUI).dlgId = 5;
		legacy<DlgCancelButton>(legacyUI).dlgId = 5;

		obj("pirateNotice", null, typeof(PirateNotice));
		obj("KittyGripping", canvas, typeof(KittyGripping));
		AudioSource music = add<AudioSource>("themeMusic", null);
		music.loop = true;
		control.themeMusic = music;
	}

	static T toggle<T>(GameObject panel) where T : DratetixSlideToggleButton {
		GameObject go = ui(typeof(T).Name, panel, typeof(Image));
		T t = go.AddComponent<T>();
		UnityAction click = (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), t, "onClick");
		go.AddComponent<Button>().onClick.AddListener(click);
		return t;
	}

	// ---------------------------------------------------------------- session (scene 1)

	static void session() {
	}

	// ---------------------------------------------------------------- box tests (scenes 2, 3)

	static void boxTest() {
	}

	static void superBoxTest() {
	}
}
