/*
 * Runs the title screen: it boots shared services, routes UI commands to private handlers and
 * reacts to events from those services. Startup has two phases. initialize runs from Awake or
 * getInstance and sets up the event and command managers, the connection check and the
 * achievements cache. lateInit runs from Update once the connection result is in and the intro
 * logo flag is set; it loads kitty and accessory data and starts the ad, purchase and game
 * services. Kitty selection, per-kitty accessories, unlocks and sound settings live in PlayerPrefs
 * keys that several handlers read and write. Sardine purchases go through confirm dialogs: a
 * command checks the balance and stores the pending item in the dialog, and the dialog's OK event
 * does the spending.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using Dratetix;

public class TitleControl : MonoBehaviour
{
    // CONSTANTS
    private const int ACCESSORY_CONFIRM_DLG_ID = 0;
    /// <summary>
    /// These ids, with ACCESSORY_CONFIRM_DLG_ID above, are compared with the int payload of
    /// ConfirmDialogOK and ConfirmDialogCancel events to tell which dialog was answered.
    /// </summary>
    private const int INSUFFICIENT_SARDINE_DLG_ID = 1;
    private const int CURRENCY_CONFIRM_DLG_ID = 2;
    private const int NO_NETWORK_WARNING_DLG_ID = 3;
    private const int NO_NETWORK_ERROR_DLG_ID = 4;
    private const int QUIT_CONFIRM_DLG_ID = 5;
    /// <summary>
    /// Compared with the stored "version" key in updateOldVersion. Raising it makes updateOldData
    /// run once on installs that saved a lower number.
    /// </summary>
    private const int VERSION_NUM = 10404;
    /// <summary>
    /// getInstance looks up the host object by this name, and creates one under the same name if
    /// none is found.
    /// </summary>
    private static readonly string GAMEOBJECT_NAME = "TitleControl";
    private static readonly string MAXKITTY_KEY = "TitleControl";
    private static readonly string AD_UNIT_ID = "YOUR_ADMOB_AD_UNIT_ID";
    private static readonly string SERVICE_ID = string.Empty;
    private static readonly string LEADERBOARD_EASY = "leaderboard_kitty_in_the_box";
    private static readonly string UNITY_AD_ID = "YOUR_UNITY_ADS_GAME_ID";

    /// <summary>
    /// Reads PlayerPrefs rather than useSfx. A missing key reads as 0, which is false; Update
    /// writes the key through cmdToggleSound once the title becomes playable.
    /// </summary>
    public bool SoundOn { get { return PlayerPrefs.GetInt("UseSfx") == 1; } }
    public bool MusicOn { get { return PlayerPrefs.GetInt("UseMusic") == 1; } }
    public bool RecordingOn { get { return recordControl.RecordingTurnedOn; } }
    public bool TutorialOn { get
        {
            // True if either tutorial flag is set. cmdToggleTutorial always sets or clears both
            // flags together.
            return (TutorialFlags.getField(TutorialFlags.TUT_SHOW_SLIDE) || TutorialFlags.getField(TutorialFlags.TUT_SHOW_JUMP));
        }
    }
    public bool HasConnection { get { return hasConnection; } }
    public ConnTest connTest;
    public bool ChineseVersion { get { return chineseVersion; } }

    // REFERENCES
    public GameConfig config;
    public Material cloudMaterial;
    public KittySwitch kittySwitch;
    public PirateNotice pirateNotice;
    public ConfirmDialog spendSardineConfirm;
    public ConfirmDialog noSardineConfirm;
    public ConfirmDialog updateNoteDlg;
    public ConfirmDialog noNetworkDlg;
    public GameObject removeAdsBtn;
    public GameObject restoreBtn;
    public GameObject adsRemovedLabel;
    public GameObject initMask;
    public GameObject secondMask;
    public GameObject reloadSceneBtn;
    public AudioSource themeMusic;
    public AudioSource unlockSfx;
    /// <summary>
    /// Parallel arrays that lateInit zips into idPropertyMapping. propertyAccessoryIds needs at
    /// least as many entries as purchaseProperties, and with a repeated id the later entry wins.
    /// </summary>
    public PropertyName[] purchaseProperties;
    public int[] propertyAccessoryIds;

    /// <summary>
    /// Set at the end of lateInit and checked by Update, so lateInit runs only once per component.
    /// </summary>
    private bool initialized = false;
    private bool localLoaded = false;
    /// <summary>
    /// Used as a latch in Update. Once it is true, the startup block that unmasks the screen and
    /// restores audio settings does not run again.
    /// </summary>
    private bool needSyncing = false;
    private bool inAccessoryConfig = false;
    private bool inTransition = false;
    private bool iapReady = false;
    private bool playSvcReady = false;
    private bool loadingTimeout = false;
    private bool canPlayNow = false;
    /// <summary>
    /// Cleared when a kitty switch starts and restored by onSwitchEnd, which blocks a new switch
    /// while the switch animation is running.
    /// </summary>
    private bool canSwitch = true;
    private bool hasSound = true;
    private bool useSfx = true;
    private bool useMusic = true;
    private bool connectionChecked = false;
    private bool hasConnection = false;
    private bool chineseVersion;  // true if locale is set to Chinese

    // reference to system managers
    private EventManager eventMngr;
    private CommandManager cmdMngr;
    private AchievementStore achievements;
    private CatUnlockPrompt catUnlockPrompt;

    private IPurchaseAdsRemoval adsRemover;

    // two ad providers
    private IAdsControl adsControl;
    private IAdsControl unityAdsControl;
    private IGameServiceControl serviceControl;
    private EveryplayControl recordControl;

    // we need a buffer to store kitty descriptions
    private List<KittyDesc> kittyTypes;
    /// <summary>
    /// Replaced by kittyTypes.Count in readKittyDescription. maxAccessoryNum is replaced by the
    /// accessory cache count in lateInit. Both are used as moduli for cycling, so they must be
    /// positive before any switch command runs.
    /// </summary>
    private int maxKittyNum = 9;
    private int maxAccessoryNum = 1;
    private int currentKitty = 0;
    /// <summary>
    /// Stays -1 until lateInit reads the saved accessory of the selected kitty. prevAccessory holds
    /// the value from the moment accessory config was entered, so that a cancel can restore it.
    /// </summary>
    private int currentAccessory = -1;
    private int prevAccessory = -1;

    // StringBuilder cache in GameObject being allocated
    private StringBuilder keyBuilder = null;

    // singleton instance
    private static TitleControl instance;
    /// <summary>
    /// Maps an accessory index to the achievement property that cmdTryPurchaseAccessory sets to
    /// true when that accessory is bought.
    /// </summary>
    private Dictionary<int, PropertyName> idPropertyMapping;

    // event manager of the singleton instance
    public static Dratetix.EventManager Events { get { return instance == null ? null : instance.eventMngr; } }

    // Execute a known command with name and optional arguments
    public void execute( Command command, object args = null )
    {
        // cmdMngr exists only after initialize, so calls made before then have nothing to forward
        // to.
        this.cmdMngr.execute( command, args );
    }

    public string getCurrencyPrice( CurrencyTier tier )
    {
        // adsRemover is assigned in lateInit, so prices are only available after the title has
        // late-initialized.
        return this.adsRemover.getCurrencyPrice( tier );
    }

    // Retrieve kitty skin texture on runtime
    public Texture getKittySkin( int idx )
    {
        // idx indexes config.kittyTextures directly, so it must fall within that array.
        return config.kittyTextures[idx];
    }

    // Retrieve accessory id used by a kitty
    public int getKittyAccessoryId( int idx )
    {
        // Builds the key "hatAccessory_" plus the index, so idx 3 reads "hatAccessory_3". A kitty
        // with no saved choice gets 0, which is PlayerPrefs' default for a missing key.
        this.keyBuilder.Length = 0;
        this.keyBuilder.Append( "hatAccessory_" );
        this.keyBuilder.Append( idx );
        return PlayerPrefs.GetInt( this.keyBuilder.ToString() );
    }

    // Retrieve kitty name on runtime
    public string getKittyName( int idx )
    {
        // kittyTypes is filled in lateInit, and its list order gives the kitty indices used
        // throughout this class.
        return this.kittyTypes[idx].name;
    }

    // read kitty description cache for query
    public KittyDesc getKittyDesc(int idx)
    {
        return this.kittyTypes[idx];
    }

    /// <summary>
    /// Lazily finds or creates the "TitleControl" GameObject and initializes it unless its Awake
    /// already has; a scene object that has run Awake is returned as is.
    /// </summary>
    public static TitleControl getInstance()
    {
        // don't allocate instance in Awake(), which is not universal
        if (instance == null)
        {
            // Find only sees active objects. If none matches, a new object is created and the
            // component added to it. In either case the component's eventMngr decides below
            // whether initialize still has to run.
            GameObject go = GameObject.Find( TitleControl.GAMEOBJECT_NAME );
            if (go == null)
            {
                go = new GameObject( TitleControl.GAMEOBJECT_NAME );
                go.AddComponent<TitleControl>();
            }
            instance = go.GetComponent<TitleControl>();
            // eventMngr is the marker for "already initialized", shared with Awake, so initialize
            // runs once per component whichever path reaches it first.
            if (instance.eventMngr == null)
                instance.initialize();
        }
        return instance;
    }

    void Awake()
    {
        // Must be set before lateInit, which chooses the Chinese or default XML files for kitties
        // and accessories from this flag.
        this.chineseVersion = LocaleDetectBridge.isChinese();

        // When loading was already shown earlier (for example after cmdReloadGame), the second
        // mask is shown in place of the first one.
        if (PersistentSingleton<TitleState>.Instance.LoadingShown)
        {
            this.initMask.SetActive(false);
            this.secondMask.SetActive( true );
        }

        // Skips initialize if getInstance already ran it on this component; otherwise this
        // component becomes the instance.
        if (this.eventMngr == null)
        {
            instance = this;
            this.initialize();
        }

	// Resets the shared cloud material's color to white each time the title object wakes.
	this.cloudMaterial.color = Color.white;
    }

	void Update()
	{
        // lateInit needs both the connection result (set by onConnectionCheckEnd) and the intro
        // logo flag, so it may run several frames after Awake.
        if (!this.initialized && this.connectionChecked && PersistentSingleton<IntroLogoFlag>.Instance.shown)
        {
            this.lateInit();
        }
		// The title becomes playable once the purchase and game services are both ready, or once
		// the connection check has ended offline. Even then it waits for LoadingShown, which
		// onLoadingTimeout sets, and keeps rechecking every frame until it is set.
		if ( !this.canPlayNow && 
             ((this.iapReady && this.playSvcReady) || ( this.connectionChecked && !this.hasConnection )) )
		{
			if (PersistentSingleton<TitleState>.Instance.LoadingShown)
			{
				this.canPlayNow = true;
                this.initMask.SetActive( false );
                this.secondMask.SetActive( false );
 
                // Restores saved sound and music choices and defaults a missing key to on. The
                // toggle handlers write the keys back, so SoundOn and MusicOn become valid from
                // here on.
                if ( PlayerPrefs.HasKey("UseSfx")) {
                    this.cmdToggleSound( PlayerPrefs.GetInt("UseSfx") == 1 ); }
                else { this.cmdToggleSound( true ); }
                if ( PlayerPrefs.HasKey("UseMusic")) {
                    this.cmdToggleMusic( PlayerPrefs.GetInt("UseMusic") == 1 ); }
                else { this.cmdToggleMusic( true ); }
                if ( this.useMusic ) { this.themeMusic.Play(); }
                // The piracy notice is decided once per title load, at the moment the title
                // becomes playable.
                this.checkPiracy();

                if ( !this.hasConnection )
                {
                    // Offline, a modal dialog is shown. If its OK event carries one of the
                    // no-network ids, onConfirmDialogOK reloads the scene.
                    this.noNetworkDlg.doModal();
                }
			}
		}
	}

    private void checkPiracy()
    {
        // When the genuine check is unavailable, the copy is treated as genuine; in both cases
        // "pirateCopy" is written as 1 or 0.
        if ( Application.genuineCheckAvailable && !Application.genuine )
        {
            this.pirateNotice.showHide( true );
            PlayerPrefs.SetInt("pirateCopy", 1);
        }
        else
        {
            this.pirateNotice.showHide( false );
            PlayerPrefs.SetInt("pirateCopy", 0);
        }
    }

    private void initialize()
    {
        // Must come first, since getKittyAccessoryId and the accessory transitions reuse this
        // builder.
        this.keyBuilder = new StringBuilder();

        this.recordControl = PersistentSingleton<EveryplayControl>.Instance;
        this.recordControl.initialize();

        // registrate events and commands
        this.eventMngr = new EventManager();
        // Handlers are registered before connTest.check below, because the check's result comes
        // back as a ConnectionCheckEnd event.
        this.registerEvents();

        this.cmdMngr = new CommandManager();
        this.registerCommands();

        // Uses the connection tester assigned in the inspector, then one already on this object,
        // and otherwise adds a new one.
        if ( this.connTest == null )
        {
            this.connTest = this.gameObject.GetComponent<ConnTest>();
            if ( this.connTest == null )
            {
                this.connTest = this.gameObject.AddComponent<ConnTest>();
            }
        }

        // Reset so that Update waits for this check's result and not a stale one.
        this.connectionChecked = false;
        this.hasConnection = false;
        this.connTest.check(); // the callback sets connectionChecked

        // Runs after eventMngr exists, because migrateOldData grants sardines through
        // cmdGrantSardine, which fires a GetSardine event.
        this.updateOldVersion();

        // initialize achievements cach as early as possible
        this.achievements = PersistentSingleton<AchievementStore>.Instance;
        // Loaded here, well before lateInit, which registers service ids on this same store.
        this.achievements.initialize( this.config.achievementDescXml );
        this.achievements.readLocal();

        this.catUnlockPrompt = PersistentSingleton<CatUnlockPrompt>.Instance;
        // The prompt receives its images and label before its own initialize and handler
        // registration run.
        this.catUnlockPrompt.images = this.config.catUnlockImages;
        this.catUnlockPrompt.labelImg = this.config.catUnlockLabel;
        this.catUnlockPrompt.initialize();
        this.catUnlockPrompt.setEventHandlers();
    }

    private void lateInit()
    {
        // initialize sardine pool
        PersistentSingleton<SardinePool>.Instance.initialize();

        // map purchased property to accessory Id
        this.idPropertyMapping = new Dictionary<int, PropertyName>();
        // Example: if purchaseProperties[0] is P and propertyAccessoryIds[0] is 5, then
        // idPropertyMapping[5] = P, so buying accessory 5 sets P.
        for ( int i = 0; i < this.purchaseProperties.Length; ++i )
        {
            this.idPropertyMapping[this.propertyAccessoryIds[i]] = this.purchaseProperties[i];
        }

        // setup advertisement
        this.initAdsController();

        // setup remove ads service
        this.allocateAdsRemover();
        // needs internet connection to validate purchase
        if ( this.hasConnection )
	    {
			// Purchase validation starts only when online. Offline, iapReady is not set along this
			// path, and Update's offline branch lets the title become playable anyway.
			this.adsRemover.initialize();
	    }
        
        // allocate game service client
        this.initGameServiceController();
        // register achievements to the client
        this.achievements.registerAchievementIds( this.serviceControl );

        // connect to google play game service
        if ( this.hasConnection ) { this.serviceControl.initialize(SERVICE_ID); this.serviceControl.connect(); }
        // googleAnalytics tracking code initialize
        if ( this.hasConnection) { PersistentSingleton<GoogleAnalyticsController>.Instance.startTracking( false ); PersistentSingleton<GoogleAnalyticsController>.Instance.sendView( "Title" ); }

        // Kitty data must load before the accessory reset loop and the selectedKitty lookup below,
        // since both index kittyTypes.
        this.readKittyDescription();
        this.readLocalKittyDesc();

        // The locale picks the accessory XML. The cache's count then becomes the modulus for
        // cycling accessories.
        if ( this.chineseVersion )
        {
            PersistentSingleton<AccessoryCache>.Instance.initialize( this.config.accessoryDescCNXml );
        }
        else
        {
            PersistentSingleton<AccessoryCache>.Instance.initialize( this.config.accessoryDescXml );
        }
        PersistentSingleton<AccessoryCache>.Instance.readLocal();
        this.maxAccessoryNum = PersistentSingleton<AccessoryCache>.Instance.AccessoryCount;

        // A one-shot flag: it is cleared and then every kitty's "hatAccessory_<i>" is set to 0,
        // for i from 0 to kittyTypes.Count - 1.
        if ( PlayerPrefs.GetInt( "resetCatAccessory" ) == 1 )
        {
            // remove accessory settings
            PlayerPrefs.SetInt( "resetCatAccessory", 0 );
            for ( int i = 0; i < this.kittyTypes.Count; ++i )
            {
                PlayerPrefs.SetInt( "hatAccessory_" + i.ToString(), 0 );
            }
        }

        // Defaults to 0 when never saved; onSwitchEnd saves it. The value must be a valid index
        // into kittyTypes.
        this.currentKitty = PlayerPrefs.GetInt("selectedKitty");
        this.kittySwitch.setInitKitty( this.kittyTypes[this.currentKitty] );
        this.currentAccessory = this.getKittyAccessoryId( this.currentKitty );

        // Marks startup done so Update stops calling lateInit. TitleLateInit then tells listeners
        // that kitty and accessory data are ready.
        this.initialized = true;
        this.catUnlockPrompt.reset();

        this.eventMngr.trigger( EventName.TitleLateInit, this, null );
    }

    // ---------------------- INITIALIZATION ---------------------
    // assign event handlers
    private void registerEvents()
    {
        this.eventMngr.register(EventName.LogoDisplayed, this.onLogoShown);
        this.eventMngr.register(EventName.SwitchKittyEnd, this.onSwitchEnd);
        this.eventMngr.register(EventName.AchievementsLoaded, this.onAchievementsLoaded);
        this.eventMngr.register(EventName.AchievementUnlocked, this.onAchievementUnlocked);
        this.eventMngr.register(EventName.RemoteAchievementUnlocked, this.onRemoteAchievementUnlocked);
        this.eventMngr.register(EventName.LoadingTimeout, this.onLoadingTimeout);
        this.eventMngr.register(EventName.IAPInitialized, this.onIAPInitialized);
        this.eventMngr.register(EventName.AdsRemovalChecked, this.onAdsRemovalChecked);
        this.eventMngr.register(EventName.PlayServiceInitialized, this.onPlayServiceInitialized);
        // custom accessory UI transition event handlers
        this.eventMngr.register( EventName.ToAccessoryConfigBegin, this.onTransitionBegin);
        // Both Begin events share onTransitionBegin, which blocks switching. toAccessoryUI,
        // toTitleUI and cancelToTitleUI fire these Begin events themselves; the End events set
        // which mode the screen is in.
        this.eventMngr.register( EventName.FromAccessoryConfigBegin, this.onTransitionBegin);
        this.eventMngr.register( EventName.ToAccessoryConfigEnd, this.onTransitToAccessory);
        this.eventMngr.register( EventName.FromAccessoryConfigEnd, this.onTransitFromAccessory);
        // confirm dialog event handlers
        this.eventMngr.register( EventName.ConfirmDialogOK, this.onConfirmDialogOK );
        this.eventMngr.register( EventName.ConfirmDialogCancel, this.onConfirmDialogCancel );
        this.eventMngr.register( EventName.ConnectionCheckEnd, this.onConnectionCheckEnd );
        // scene switching event handlers
        this.eventMngr.register( EventName.SceneSwitch, this.onSwitchingScene );
    }

    // assign commands and local behaviour
    private void registerCommands()
    {
        // assign command handlers
        this.cmdMngr.register(Command.ToggleSound, this.cmdToggleSound);
        // Both toggles take null to flip the current state, or a bool to set it outright; Update
        // uses the bool form at startup.
        this.cmdMngr.register(Command.ToggleMusic, this.cmdToggleMusic);
        // normal commands
        this.cmdMngr.register(Command.ToggleRecording, this.toggleRecording );
        this.cmdMngr.register( Command.cmdToggleSettingsPnl, this.cmdToggleSettingsPnl );
        this.cmdMngr.register( Command.cmdToggleTutPnl, this.cmdToggleTutPnl );
        this.cmdMngr.register( Command.cmdToggleSardinePnl, this.cmdToggleSardinePnl );
        this.cmdMngr.register( Command.cmdToggleTutorial, this.cmdToggleTutorial );
        this.cmdMngr.register(Command.NextKitty, this.cmdNextKitty);
        this.cmdMngr.register(Command.PrevKitty, this.cmdPrevKitty);
        this.cmdMngr.register(Command.UnlockKitty, this.unlockKitty);
        this.cmdMngr.register(Command.ClaimPurchasedKitty, this.claimPurchasedKitty);
        this.cmdMngr.register(Command.ShowLeaderboard, this.cmdShowLeaderboard);
        this.cmdMngr.register(Command.ShowAchievement, this.showAchievement);
        this.cmdMngr.register(Command.ClaimAchievementReward, this.claimAchievementReward);
        this.cmdMngr.register(Command.UpdateAchievementProgress, this.updateAchievementProgress);
        this.cmdMngr.register(Command.TurnOnOffAdsRemoval, this.cmdShowHideAdsRemoval);
        this.cmdMngr.register(Command.PurchaseAdsRemoval, this.cmdPurchaseAdsRemoval);
        this.cmdMngr.register(Command.RestorePurchase, this.cmdRestorePurchase);
        this.cmdMngr.register(Command.DisableAds, this.cmdDisableAds);
        this.cmdMngr.register(Command.ConnectPlayService, this.cmdConnectPlayService);
        this.cmdMngr.register(Command.DisconnectPlayService, this.cmdDisconnectPlayService);
        // accessory config commands, use to redirect all data transitions
        this.cmdMngr.register( Command.TransitToAccessoryConfig, this.toAccessoryUI );
        this.cmdMngr.register( Command.TransitFromAccessoryConfig, this.toTitleUI );
        this.cmdMngr.register( Command.CancelFromAccessoryConfig, this.cancelToTitleUI );
        this.cmdMngr.register( Command.GrantSardine, this.cmdGrantSardine );
        this.cmdMngr.register( Command.GrantCan, this.cmdGrantCan );
        this.cmdMngr.register( Command.ConsumeSardine, this.cmdConsumeSardine );
        this.cmdMngr.register( Command.ConsumeCan, this.cmdConsumeCan );
        this.cmdMngr.register( Command.PurchaseSardine, this.cmdTryPurchaseSardine );
        // These two only check the balance and open a confirm dialog. Sardines are spent in
        // onConfirmDialogOK.
        this.cmdMngr.register( Command.PurchaseAccessory, this.cmdConfirmPurchaseAccessory );
        this.cmdMngr.register( Command.PurchaseKitty, this.cmdConfirmPurchaseKitty );
        this.cmdMngr.register( Command.ReloadGame, this.cmdReloadGame );

    }

    // write metadata information to PlayerPrefs
    private void updateOldVersion()
    {
        // With no "version" key, the stored version is written and 25 sardines are granted. A
        // lower stored number is raised to VERSION_NUM and updateOldData runs. An equal or higher
        // number changes nothing.
        if (!PlayerPrefs.HasKey("version"))
        {
            this.writeBareConfig();
            this.migrateOldData();
        }
        else if (PlayerPrefs.GetInt("version") < VERSION_NUM)
        {
            PlayerPrefs.SetInt("version", VERSION_NUM);
            this.updateOldData();
        }
    }
    private void writeBareConfig()
    {
        PlayerPrefs.SetInt("version", VERSION_NUM);
    }

    private void migrateOldData()
    {
        this.cmdGrantSardine( 25 );
    }

    private void updateOldData()
    {
        // Copies an enabled "MrWhite_enabled" unlock to the "Milo_enabled" key, which
        // readLocalKittyDesc then reads as that kitty being unlocked.
        if (PlayerPrefs.GetInt("MrWhite_enabled") == 1)
        {
            PlayerPrefs.SetInt("Milo_enabled", 1);
        }
    }

    private void readKittyDescription()
    {
        // The locale picks the XML path. Each child of the "kitties" root becomes one KittyDesc in
        // file order, and that order is the kitty index used by selectedKitty, hatAccessory keys
        // and the textures. The asset is unloaded once parsed.
        string path = this.chineseVersion ? this.config.kittyDescCNXml : this.config.kittyDescXml;
        TextAsset asset = Resources.Load( path, typeof(TextAsset) ) as TextAsset;
        XNode root = XmlParser.parse( asset.text, "kitties" );

        this.kittyTypes = new List<KittyDesc>();

        foreach ( XNode child in root.children )
        {
            this.kittyTypes.Add( new KittyDesc( child ) );
        }

        this.maxKittyNum = this.kittyTypes.Count;
        Resources.UnloadAsset( asset );
    }

    // read local data and set lock/unlock state
    private void readLocalKittyDesc()
    {
        StringBuilder key = new StringBuilder();
        string keyName = string.Empty;
        foreach (KittyDesc desc in this.kittyTypes)
        {
            // The key is the kitty name plus "_enabled", so a kitty named "Milo" reads
            // "Milo_enabled". A value of 1 unlocks and unmasks the kitty; any other value locks
            // it. A missing key leaves the values parsed from XML.
            key.Length = 0; key.Append( desc.name ); key.Append( "_enabled" );
            keyName = key.ToString();
            if ( PlayerPrefs.HasKey( keyName ) )
            {
                desc.locked = ( PlayerPrefs.GetInt( keyName ) == 1 ) ? false : true;
                if (!desc.locked) { desc.masked = false; } // won't update on first run
            }
        }
    }

    private void writeLocalKittyDesc( KittyDesc desc )
    {
        string key = desc.name + "_enabled";
        // Inverse of readLocalKittyDesc: an unlocked kitty is stored as 1 and a locked one as 0.
        PlayerPrefs.SetInt( key, ( desc.locked ? 0 : 1 ) );
    }

    private void updateCatUnlockedProperties( KittyDesc desc )
    {
        // Updates TotalCatUnlocked, then sets and saves one per-kitty property chosen by
        // desc.index, not by list position. An index outside 0 to 10 sets no per-kitty property.
        this.achievements.update( PropertyName.TotalCatUnlocked, 1, true );
        switch ( desc.index )
        {
            case 0:
                this.achievements.update( PropertyName.ChocoUnlocked, true );
                this.achievements.writeLocal( PropertyName.ChocoUnlocked );
                break;
            case 1:
                this.achievements.update( PropertyName.VanillaUnlocked, true );
                this.achievements.writeLocal( PropertyName.VanillaUnlocked );
                break;
            case 2:
                this.achievements.update( PropertyName.MrWhiteUnlocked, true );
                this.achievements.writeLocal( PropertyName.MrWhiteUnlocked );
                break;
            case 3:
                this.achievements.update( PropertyName.HolaUnlocked, true );
                this.achievements.writeLocal( PropertyName.HolaUnlocked );
                break;
            case 4:
                this.achievements.update( PropertyName.PuddinUnlocked, true );
                this.achievements.writeLocal( PropertyName.PuddinUnlocked );
                break;
            case 5:
                this.achievements.update( PropertyName.LuckyUnlocked, true );
                this.achievements.writeLocal( PropertyName.LuckyUnlocked );
                break;
            case 6:
                this.achievements.update( PropertyName.SushiUnlocked, true );
                this.achievements.writeLocal( PropertyName.SushiUnlocked );
                break;
            case 7:
                this.achievements.update( PropertyName.PanUnlocked, true );
                this.achievements.writeLocal( PropertyName.PanUnlocked );
                break;
            case 8:
                this.achievements.update( PropertyName.BatcatUnlocked, true );
                this.achievements.writeLocal( PropertyName.BatcatUnlocked );
                break;
            case 9:
                this.achievements.update( PropertyName.GingerUnlocked, true );
                this.achievements.writeLocal( PropertyName.GingerUnlocked );
                break;
            case 10:
                this.achievements.update( PropertyName.MiltonUnlocked, true );
                this.achievements.writeLocal( PropertyName.MiltonUnlocked );
                break;
        }
    }

    private void allocateAdsRemover()
    {
        // Only assigns the purchase helper; lateInit initializes it when online.
        this.adsRemover = PersistentSingleton<AndroidAdsRemover>.Instance;
    }

    private void initAdsController()
    {
        // Both ad controllers are looked up every time. They are initialized only when online, and
        // this method runs from lateInit and again from onIAPInitialized.
        this.unityAdsControl = SingletonBase<UnityAdsControl>.Instance;
        this.adsControl = SingletonBase<AndroidAdsControl>.Instance;
        // needs internet connectivity
        if ( this.hasConnection )
        {
            unityAdsControl.initialize( UNITY_AD_ID );
            adsControl.initialize( AD_UNIT_ID );
        }
    }

    private void initGameServiceController()
    {
        this.serviceControl = SingletonBase<AndroidPlayControl>.Instance;
    }

    // ---------------- COMMAND HANDLERS ----------------
    private void cmdToggleSound( object args )
    {
        // A non-null argument must be a bool. The new state is saved as 1 or 0 and broadcast with
        // SoundToggled.
        if (args == null) { this.useSfx = !this.useSfx; }
        else { this.useSfx = (bool)args; }
        PlayerPrefs.SetInt("UseSfx", useSfx ? 1 : 0);
        this.eventMngr.trigger( EventName.SoundToggled, this, this.useSfx );
    }

    private void cmdToggleMusic( object args )
    {
        bool original = this.useMusic;
        if (args == null) { this.useMusic = !this.useMusic; }
        else { this.useMusic = (bool)args; }
        // Pausing rather than stopping means turning music back on resumes where it left off.
        if ( this.useMusic ) { this.themeMusic.Play(); }
        else { this.themeMusic.Pause(); }
        PlayerPrefs.SetInt("UseMusic", useMusic ? 1 : 0);
        this.eventMngr.trigger( EventName.MusicToggled, this, this.useMusic );
    }

    private void toggleRecording( object args )
    {
        // Logs an analytics event for the direction of the switch, then flips the recorder based
        // on its current state.
        if ( this.recordControl.RecordingTurnedOn )
        {
            PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent( "UI", "Title", "turnOffRecording" );
            this.recordControl.turnOff();
        }
        else
        {
            PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent( "UI", "Title", "turnOnRecording" );
            this.recordControl.turnOn();
        }
    }

    private void cmdToggleSettingsPnl(object args)
    {
        // The panel commands only fire events; the panels themselves listen for them and react.
        this.eventMngr.trigger( EventName.onSettingsPnlToggled, this, null );
        this.eventMngr.trigger( EventName.onSettingsPnlUpdated, this, null );
    }
    private void cmdToggleTutPnl(object args)
    {
        this.eventMngr.trigger( EventName.onTutPnlToggled, this, null );
        this.eventMngr.trigger( EventName.onTutPnlUpdated, this, null );
    }
    private void cmdToggleSardinePnl(object args)
    {
        this.eventMngr.trigger( EventName.onSardinePnlToggled, this, null );
    }
    private void cmdToggleTutorial( object args )
    {
        // args must be a bool. Both tutorial flags move together, which keeps TutorialOn
        // consistent.
        if ( (bool)args )
        {
            PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent( "UI", "Title", "turnOnTutorial" );
            TutorialFlags.setFieldT( TutorialFlags.TUT_SHOW_SLIDE );
            TutorialFlags.setFieldT( TutorialFlags.TUT_SHOW_JUMP );
        }
        else
        {
            PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent( "UI", "Title", "turnOffTutorial" );
            TutorialFlags.setFieldF( TutorialFlags.TUT_SHOW_SLIDE );
            TutorialFlags.setFieldF( TutorialFlags.TUT_SHOW_JUMP );
        }
    }

	private void cmdNextKitty( object args )
	{
        // Ignored while a kitty switch animation or an accessory transition is running. In
        // accessory config it cycles the accessory instead: with 4 accessories, 3 wraps to 0.
        if ( this.canSwitch && !this.inTransition )
        {
            if ( this.inAccessoryConfig )
            {
                this.currentAccessory = (this.currentAccessory+1) % this.maxAccessoryNum;
                this.eventMngr.trigger( EventName.SwitchAccessory, this, this.currentAccessory );
            }
            else {
                // Switching stays blocked until SwitchKittyEnd reaches onSwitchEnd. With 9
                // kitties, index 8 wraps to 0, and that kitty's saved accessory is loaded.
                this.canSwitch = false;
                this.currentKitty = (this.currentKitty+1) % this.maxKittyNum;
                this.currentAccessory = this.getKittyAccessoryId( this.currentKitty );

                this.kittySwitch.nextKitty( this.currentKitty );
                this.eventMngr.trigger( EventName.SwitchKittyBegin, this, this.currentKitty );
            }
        }
	}
	
	private void cmdPrevKitty( object args )
	{
        if ( this.canSwitch && !this.inTransition )
        {
            if ( this.inAccessoryConfig )
            {
                // Adding the count before subtracting keeps the result non-negative: with 4
                // accessories, (0 + 4 - 1) % 4 = 3.
                this.currentAccessory = (this.currentAccessory+this.maxAccessoryNum-1) % this.maxAccessoryNum;
                this.eventMngr.trigger( EventName.SwitchAccessory, this, this.currentAccessory );
            }
            else
            {
                this.canSwitch = false;
                // The same wrap for kitties: with 9 kitties, (0 + 9 - 1) % 9 = 8.
                this.currentKitty = (this.currentKitty+this.maxKittyNum-1) % this.maxKittyNum;
                this.currentAccessory = this.getKittyAccessoryId( this.currentKitty );

                this.kittySwitch.prevKitty( this.currentKitty );
                this.eventMngr.trigger( EventName.SwitchKittyBegin, this, this.currentKitty );
            }
        }
	}

    // cmd: unlock kitty
    private void unlockKitty( object args )
    {
        // Acts only on a locked kitty, so repeated unlocks do nothing. It unmasks the kitty, plays
        // the sound if enabled, saves the state, updates achievement properties and fires
        // KittyUnlocked.
        KittyDesc desc = args as KittyDesc;
        if (desc.locked == true)
        {
            desc.locked = false;
            desc.masked = false;
            if (this.useSfx) {
                this.unlockSfx.Play();
            }
            this.writeLocalKittyDesc( desc );
            this.updateCatUnlockedProperties( desc );
            Events.trigger( EventName.KittyUnlocked, this, desc );
        }
    }

    // cmd: claim in-app-billing purchased kitty(purchased with sardine)
    private void claimPurchasedKitty( object args )
    {
        // args is a kitty index. This does not change the kitty's locked state itself; it unlocks
        // the achievement named by rewardFor, and claimAchievementReward unlocks any kitty whose
        // rewardFor matches an achievement.
        KittyDesc kitty = this.kittyTypes[(int)args];
        PersistentSingleton<AchievementStore>.Instance.unlock( kitty.rewardFor );
        PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent( "Purchase", "Kitty", kitty.name );
    }

    // cmd: show normal achievement UI
    private void showAchievement( object args )
    {
        this.serviceControl.showAchievement();
    }

    // cmd: show default leaderboard(rankings for one kitty)
    private void cmdShowLeaderboard( object args )
    {
        this.serviceControl.showLeaderboard( LEADERBOARD_EASY );
    }

    // cmd: update charging achievement progress
    private void updateAchievementProgress( object args )
    {
        Achievement achvmt = args as Achievement;
        // The fractional delta is scaled and truncated to an int step: a delta of 0.25 sends 2500.
        this.serviceControl.increment( achvmt.service_id, (int)(achvmt.delta * 10000) );
    }

    // cmd: claim achievement reward(unlock kitty or accessories)
    private void claimAchievementReward( object args )
    {
        // The first kitty whose rewardFor matches the achievement is unlocked and the method
        // returns. If none matches, the accessory cache checks the achievement name.
        Achievement achvmt = args as Achievement;
        foreach ( KittyDesc desc in this.kittyTypes )
        {
            if ( desc.rewardFor == achvmt.name )
            {
                this.unlockKitty( desc );
                return;
            }
        }
        PersistentSingleton<AccessoryCache>.Instance.checkUnlock( achvmt.name );
    }

    private void cmdShowHideAdsRemoval( object args )
    {
        // true shows the restore button and hides the "ads removed" label; false does the reverse.
        this.restoreBtn.SetActive( (bool)args );
        this.adsRemovedLabel.SetActive( !(bool)args );
    }

    private void cmdDisableAds( object args )
    {
        // With "hasAds" at 0, onIAPInitialized skips its restore path on later starts.
        PlayerPrefs.SetInt( "hasAds", 0 );
    }

    private void cmdConnectPlayService( object args )
    {
        const string autoConnect = "autoConnectPlayService";
        // Saves the choice to auto-connect before asking the service to connect.
        PlayerPrefs.SetInt( autoConnect, 1 );
        this.serviceControl.connect();
    }

    private void cmdDisconnectPlayService( object args )
    {
        this.serviceControl.disconnect();
    }

	private void cmdPurchaseAdsRemoval( object args )
	{
	    this.adsRemover.purchase();
	}
	
	private void cmdRestorePurchase( object args )
	{
	    this.adsRemover.restorePurchase();
	}

    private void toAccessoryUI( object args )
    {
        // Saves the accessory so that cancelToTitleUI can restore it.
        this.prevAccessory = this.currentAccessory;
        this.eventMngr.trigger( EventName.ToAccessoryConfigBegin, null, this.currentAccessory );
    }
    
    private void toTitleUI( object args )
    {
        // Confirms the choice by saving the current accessory under the current kitty's key; the
        // Begin event carries the chosen id.
        this.keyBuilder.Length = 0;
        this.keyBuilder.Append( "hatAccessory_" );
        this.keyBuilder.Append( this.currentKitty );
        PlayerPrefs.SetInt( this.keyBuilder.ToString(), this.currentAccessory );

        this.eventMngr.trigger( EventName.FromAccessoryConfigBegin, null, this.currentAccessory );
    }
    private void cancelToTitleUI( object args )
    {
        this.keyBuilder.Length = 0;
        this.keyBuilder.Append( "hatAccessory_" );
        this.keyBuilder.Append( this.currentKitty );
        // Restores the saved accessory both in memory and in PlayerPrefs, so
        // onTransitFromAccessory applies the old one.
        this.currentAccessory = this.prevAccessory;
        PlayerPrefs.SetInt( this.keyBuilder.ToString(), this.prevAccessory );
        this.eventMngr.trigger( EventName.FromAccessoryConfigBegin, null, this.prevAccessory );
    }

    // sardine commands assigned
    private void cmdGrantSardine( object args )
    {
        // args is an int amount. The pool is credited first, then GetSardine reports the same
        // amount.
        PersistentSingleton<SardinePool>.Instance.grant((int)args);
        this.eventMngr.trigger( EventName.GetSardine, this, (int)args );
    }
    private void cmdGrantCan( object args )
    {
    }
    private void cmdConsumeSardine( object args )
    {
        PersistentSingleton<SardinePool>.Instance.consume((int)args);
        this.eventMngr.trigger( EventName.ConsumeSardine, this, (int)args );
    }
    private void cmdConsumeCan( object args )
    {
    }

    /* SECTION OF DISCRETE WORKFLOW FOR PURCHASING ACCESSORY AND KITTY */
    private void cmdTryPurchaseSardine( object args )
    {
        // args is an int cast to CurrencyTier, and one unit is purchased.
        this.adsRemover.purchaseCurrency( (CurrencyTier)((int)args), 1 );
    }
    private void cmdConfirmPurchaseAccessory( object args )
    {
        // If the balance is below the price, the insufficient dialog opens. Otherwise the price is
        // published, userFlag false marks an accessory and userInteger holds its index until the
        // dialog is answered.
        int accIdx = (int)args;
        int price = PersistentSingleton<AccessoryCache>.Instance.getPrice( accIdx );
        if ( PersistentSingleton<SardinePool>.Instance.Count < price ) {
            this.noSardineConfirm.doModal(); }
        else {
            this.eventMngr.trigger( EventName.UpdateItemPrice, this, price );
            this.spendSardineConfirm.userFlag = false;
            this.spendSardineConfirm.userInteger = accIdx;
            this.spendSardineConfirm.doModal();
        }
    }
    private void cmdConfirmPurchaseKitty( object args )
    {
        // The same check for the current kitty; userFlag true marks a kitty purchase.
        if (PersistentSingleton<SardinePool>.Instance.Count < this.kittyTypes[this.currentKitty].price) {
            this.noSardineConfirm.doModal(); }
        else {
            this.eventMngr.trigger( EventName.UpdateItemPrice, this, this.kittyTypes[this.currentKitty].price );
            this.spendSardineConfirm.userFlag = true;
            this.spendSardineConfirm.userInteger = this.currentKitty;
            this.spendSardineConfirm.doModal();
        }

    }
    private void cmdTryPurchaseAccessory( object args )
    {
        // accIdx must be a key in idPropertyMapping. Its property is set to true, then the
        // accessory's price is consumed.
        int accIdx = (int)args;
        PersistentSingleton<AchievementStore>.Instance.update(
            this.idPropertyMapping[accIdx], true );
        this.cmdConsumeSardine( PersistentSingleton<AccessoryCache>.Instance.getPrice( accIdx ) );
    }

    private void cmdReloadGame( object args )
    {
        // Shows the mask and clears LoadingShown, so the reloaded title waits for LoadingTimeout
        // again before it becomes playable.
        this.initMask.SetActive( true );
        PersistentSingleton<TitleState>.Instance.LoadingShown = false;
        Application.LoadLevel( Application.loadedLevel );
    }

    // ---------------- EVENT HANDLERS --------------------
	private void onLogoShown( object sender, object args )
	{
	}
	
	private void onSwitchEnd( object sender, object args )
	{
		// Switching is re-enabled and the selection saved only after the switch animation ends.
		this.canSwitch = true;
        PlayerPrefs.SetInt( "selectedKitty", this.currentKitty );
	}

    private void onTransitionBegin( object sender, object args )
    {
        // Set by both Begin events so that next and previous commands are ignored mid-transition.
        this.inTransition = true;
    }

    private void onTransitToAccessory( object sender, object args )
    {
        this.inTransition = false;
        this.inAccessoryConfig = true;
    }

    private void onTransitFromAccessory( object sender, object args )
    {
        this.inTransition = false;
        this.inAccessoryConfig = false;
        // Applies currentAccessory to the displayed kitty; it holds either the confirmed choice or
        // the one restored by cancel.
        this.kittySwitch.switchAccessory( null, this.currentAccessory );
    }

    private void onSwitchingScene( object sender, object args )
    {
        // Builds "<kitty name>_<accessory name>" with spaces in the accessory name turned into
        // underscores: "Milo" with "Top Hat" gives "Milo_Top_Hat". It is sent to two analytics
        // controllers, the second taking its arguments in reverse order.
        StringBuilder sb = new StringBuilder();
        sb.Append( this.kittyTypes[this.currentKitty].name );
        sb.Append( '_' );
        sb.Append( PersistentSingleton<AccessoryCache>.Instance.getAccessoryName( this.currentAccessory ).Replace( ' ', '_' ) );
        string actionLabel = sb.ToString();

        PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent( "Preference", "KittyAccessory", actionLabel );
        PersistentSingleton<LibringController>.Instance.sendEvent( actionLabel, "KittyAccessory", "Preference" );
    }

    private void onAchievementsLoaded( object sender, object args )
    {
        // One of two events that set playSvcReady; onPlayServiceInitialized is the other.
        this.achievements.loadAchievements( this.serviceControl );
        this.playSvcReady = true;
    }

    private void onAchievementUnlocked( object sender, object args )
    {
        Achievement unlocked = args as Achievement;
        // A locally earned achievement is saved locally and pushed to the service. Then the
        // Achievements count is updated and saved, and the reward is claimed.
        achievements.writeLocal( unlocked.Id );
        serviceControl.unlock( unlocked.service_id );
        achievements.update( PropertyName.Achievements, 1, true );
        achievements.writeLocal( PropertyName.Achievements );
        this.claimAchievementReward( args );
    }
    
    private void onRemoteAchievementUnlocked( object sender, object args )
    {
        Achievement unlocked = args as Achievement;
        // A remote unlock skips the local save and the service push, but still counts the
        // achievement and claims its reward.
        achievements.update( PropertyName.Achievements, 1, true );
        achievements.writeLocal( PropertyName.Achievements );
        this.claimAchievementReward( args );
    }

    private void onConfirmDialogOK( object sender, object args )
    {
        // args is the dialog id. The insufficient-sardine OK closes the dialog and opens the
        // sardine panel.
        switch ( (int)args )
        {
            case INSUFFICIENT_SARDINE_DLG_ID:
                noSardineConfirm.hide();
                this.eventMngr.trigger( EventName.onSardinePnlToggled, null, null );
                break;
            case ACCESSORY_CONFIRM_DLG_ID:
                spendSardineConfirm.hide();
                if ( this.spendSardineConfirm.userFlag )
                {
                    // Kitty purchase: the selected kitty's price is consumed, then the purchase is
                    // claimed.
                    this.cmdConsumeSardine( this.kittyTypes[this.spendSardineConfirm.userInteger].price );
                    this.claimPurchasedKitty( this.spendSardineConfirm.userInteger );
                    PersistentSingleton<LibringController>.Instance.sendPurchaseEvent( "Purchase", "Kitty",
                        this.kittyTypes[this.spendSardineConfirm.userInteger].name, "0" );
                }
                else // accessory
                {
                    this.cmdTryPurchaseAccessory( this.spendSardineConfirm.userInteger );
                    string porcName = PersistentSingleton<AccessoryCache>.Instance.getAccessoryName( this.spendSardineConfirm.userInteger );
                    PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent( "Purchase", "Accessory", porcName );
                    PersistentSingleton<LibringController>.Instance.sendPurchaseEvent( "Purchase", "Accessory", porcName, "0" );
                }
                break;
            case NO_NETWORK_WARNING_DLG_ID:
            case NO_NETWORK_ERROR_DLG_ID:
                // Both no-network dialogs reload the scene on OK.
                this.cmdReloadGame( null );
                break;
            case QUIT_CONFIRM_DLG_ID:
                Application.Quit();
                break;
        }
    }
    private void onConfirmDialogCancel( object sender, object args ) {
        // Cancel only hides the two purchase dialogs; other ids fall through without action.
        switch ( (int)args )
        {
            case INSUFFICIENT_SARDINE_DLG_ID:
                noSardineConfirm.hide();
                break;
            case ACCESSORY_CONFIRM_DLG_ID:
                spendSardineConfirm.hide();
                break;
        }
    }

    private void onIAPInitialized( object sender, object args ) {
        // args reports whether the purchase service initialized. "hasAds" defaults to 1. While ads
        // are on, or currency info needs updating, purchases are restored and iapReady is left for
        // onAdsRemovalChecked to set.
        if ( (bool)args )
        {
            if ( !PlayerPrefs.HasKey("hasAds") ) {
                PlayerPrefs.SetInt("hasAds", 1); }
            if ( PlayerPrefs.GetInt("hasAds") == 1 ||
                 PlayerPrefs.GetInt("needCurrencyInfoUpdate") == 1 )
            {
                this.initMask.GetComponent<InitMaskPrompt>().onRetrieveProduct();
                this.adsRemover.restorePurchase();
            }
            else
            {
                // Ads are already removed here. Purchases are restored again if any sardine tier
                // product count is positive, and then the title is marked ready.
                if ( PlayerPrefs.GetInt("product_sardine_tier_1") > 0 ||
                     PlayerPrefs.GetInt("product_sardine_tier_2") > 0 ||
                     PlayerPrefs.GetInt("product_sardine_tier_3") > 0 )
                {
                    this.adsRemover.restorePurchase();
                }
                this.execute( Command.TurnOnOffAdsRemoval, false );
                this.iapReady = true;
            }
        }
        else
        {
            // When initialization fails, the restore button is shown and the title is still marked
            // ready, so Update does not wait on this service.
            this.execute( Command.TurnOnOffAdsRemoval, true );
            this.iapReady = true;
        }

        // Runs after either branch, so the ad controllers are set up again once the purchase state
        // is known.
        this.initAdsController();
    }

    private void onAdsRemovalChecked( object sender, object args ) {
        // true means removal is confirmed and the "ads removed" label is shown; false shows the
        // restore button. Either result marks the purchase side ready.
        if ( (bool)args ) {
            this.execute( Command.TurnOnOffAdsRemoval, false ); }
        else {
            this.execute( Command.TurnOnOffAdsRemoval, true ); }
        this.iapReady = true;
    }

    private void onPlayServiceInitialized( object sender, object args ) {
        this.playSvcReady = true;
    }

    private void onLoadingTimeout( object sender, object args )
    {
        // Sets LoadingShown, which Update needs before the title can become playable.
        PersistentSingleton<TitleState>.Instance.LoadingShown = true;
    }

    private void onConnectionCheckEnd( object sender, object args )
    {
        // args is the connection result. It unblocks lateInit in Update, is saved as
        // "hasConnection", and shows the reload button only when offline.
        this.connectionChecked = true;
        this.hasConnection = (bool)args;
        PlayerPrefs.SetInt( "hasConnection", ( this.hasConnection ? 1 : 0 ) );
        this.reloadSceneBtn.SetActive( !this.hasConnection );
    }
}
