/*
 * Runs one play session of a platform-hopping game in a Unity scene. It owns the queue of courses
 * ahead of the kitty, the pooled caches for cakes, fruit, courses and floating texts, the score
 * and combo bookkeeping, and the pause, game-over, continue and restart flow. Input and UI reach
 * it through execute, which routes each Command to the handler registered in registerCommands. The
 * kitty, courses and other objects report back by triggering EventName events whose handlers are
 * registered in registerEvents. Awake builds everything once via initialize, then Start and Update
 * wait briefly and call cmdStartGame; a restart goes through ResetEnd, reset and the same delay.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Dratetix;
using ActualAdvertisements = UnityEngine.Advertisements;

public class MainLogic : MonoBehaviour
{
    /// <summary>
    /// Fruit type codes compared against Fruit.FruitType in updateFruitProperties; a type outside 0
    /// to 6 counts only toward the fruit total.
    /// </summary>
    private const int FRUIT_TYPE_APPLE = 0;
    private const int FRUIT_TYPE_BANANA = 1;
    private const int FRUIT_TYPE_KIWI = 2;
    private const int FRUIT_TYPE_ORANGE = 3;
    private const int FRUIT_TYPE_PAPAYA = 4;
    private const int FRUIT_TYPE_PINEAPPLE = 5;
    private const int FRUIT_TYPE_WATERMELON = 6;

    private const int THEME_ID_DEFAULT = 0;
    private const int THEME_ID_EASTER = 1;

    /// <summary>
    /// Scene-wide instance, assigned in Awake or getInstance; the static Events and Achievements
    /// accessors read through it.
    /// </summary>
    private static MainLogic instance = null;

    /// <summary>
    /// Per-round id counters. The Next...Id properties pre-increment them and reset sets them back
    /// to 0, so the first id handed out in each round is 1.
    /// </summary>
    private static int boxId = 0;
    private static int fruitId = 0;
    private static int courseId = 0;

    /// <summary>
    /// Values returned by computeScore and getExtraScore. Hitting fruit yields 15 whether or not a
    /// box was also hit; a box alone yields 10.
    /// </summary>
    protected static readonly float FRUIT_SCORE = 15.0f;
    protected static readonly float BOX_SCORE = 10.0f;
    protected static readonly float EXTRA_SCORE = 15.0f;
    protected static readonly float ROTATE_SCORE = 1.0f;

    private static readonly string GAMEOBJECT_NAME = "MainLogic";
    private static readonly string KITTY_OBJ_NAME = "Kitty";

    private static readonly string AD_UNIT_ID = "YOUR_AD_UNIT_ID";
    private static readonly string SERVICE_ID = string.Empty;
    private static readonly string LEADERBOARD_EASY = "leaderboard_kitty_in_the_box";

    /// <summary>
    /// Direction vectors indexed by a course's DirectionIdx: 0 is left, 1 forward, 2 right.
    /// getTargetDesc and getPawAnchorIndex switch on the same three indices.
    /// </summary>
    private static readonly Vector3[] directions = new Vector3[] {
        Vector3.left, Vector3.forward, Vector3.right
    };

    public GameObject cakePrefab;
    public GameObject boxPrefab;
    public GameObject fruitPrefab;
    public GameObject coursePrefab;
    public GameObject promptPrefab;
    public GameObject scorePrefab;
    public KittyEffect[] effectPrefabs;
    /// <summary>
    /// Continues allowed per game. cmdStartGame copies this into continueRemained, and
    /// getContinueCost and getContinueIndex work from the difference between the two.
    /// </summary>
    public int continuePerSession = 3;
    public string highscoreFormat = "I get {0} points in Kitty in the Box!";

    public RectTransform canvasTr;
    public SnowControl snowControl;
    public PirateNotice pirateNotice;
    public CountdownGroup continueDlg;
    public ConfirmDialog awardDlg;
    public Text awardCountText;
    public Text removeAdsPrice;
    public Image fadeInMask;

    public AudioSource[] comboSfx;
    public AudioSource gameOverSfx;

    public Transform cakeCacheTr;
    public Transform fruitCacheTr;
    public Transform courseCacheTr;
    public GameObject cloudGroup;
    public GameObject recordBtn;
    public GameObject removeAdsButton;
    public SceneBGUpdate bgGroup;

    public PlaybackControl playbackControl;
    public TutorialPlayer tutorControl;

    public bool inDemo = false;

    private bool initialized = false;
    private bool droppedKitty = false;
    private bool adsEnabled = true;
    private bool shouldShowAds = false;
    private bool shouldShowUnityAds = false;
    private bool firstJumpBox = false;
    private bool hasSound = true;
    private bool firstStart = true;
    private bool useSfx = true;
    private bool useMusic = true;
    /// <summary>
    /// Update advances two timed phases: startWaiting, which starts the game, and fadingOut, which
    /// returns to the title. startWaiting is checked first when both are set.
    /// </summary>
    private bool startWaiting = false;
    private bool showingContinueAds = false;
    private bool useBasketBox = false;
    private bool hasConnection = false;
    private bool chineseVersion = false;
    /// <summary>
    /// Phase flags. Intro lasts until levelUp passes the last box type. Mid phase lasts until
    /// gainScore sees config.latePhaseScore, when late phase begins. pickLength and decideBoxType
    /// branch on these flags.
    /// </summary>
    public bool inIntro = true;
    private bool inMidPhase = false;
    private bool inLatePhase = false;
    /// <summary>
    /// While set, appendCourse rebuilds courses from the saved retryLength and retryBoxIdx and
    /// counts retryCourseCount down to clear it.
    /// </summary>
    private bool inRetry = false;
    /// <summary>
    /// While either tutorial flag is set, pickLength and decideBoxType use fixed values,
    /// canContinue returns false and onCourseAssembled leaves the kitty not ready. The tutor-shown
    /// events or a continue clear them.
    /// </summary>
    private bool showSlideTutorial = true;
    private bool showJumpTutorial = true;

    /// <summary>
    /// Set by decideBoxType when the intro course countdown runs out; onPreTransitEnd consumes it
    /// and calls levelUp.
    /// </summary>
    public bool toLevelUp = false;

    private int kittyId = 0;
    private int failCount = 0;
    /// <summary>
    /// Courses left at the current intro box index. It is rerolled to 2 or 3 whenever the index
    /// changes or a round starts.
    /// </summary>
    private int introCourseCount = 2;
    public int boxIntroIndex = 0;
    private int retryCourseCount = 0;

    private int sardineCoeff = 1;
    /// <summary>
    /// Combo divided by config.comboPerLevel, capped at config.maxComboLevel. onKittyDoneCourse
    /// turns it into scoreFactor = 1 + comboLevel.
    /// </summary>
    private int comboLevel = 1;
    /// <summary>
    /// Seconds of play, measured from unityAdsTimeBase, before a rewarded ad is offered. It grows
    /// by unityAdsStep after each offer, up to 360, and is persisted.
    /// </summary>
    private int unityAdsInterval = 90;
    private int unityAdsStep = 60;
    /// <summary>
    /// Number of whole envUpdateStep score steps that have already fired EnvironmentUpdate;
    /// gainScore fires again only when the score reaches a higher multiple.
    /// </summary>
    private int envUpdateMultiplier = 0;

    private float scoreFactor = 1.0f;
    /// <summary>
    /// Time scale saved by both pause commands and put back by cmdResume.
    /// </summary>
    private float oldTimeScale = 0;
    private float envUpdateStep = 0;
    /// <summary>
    /// Delay in seconds before Update starts the game after Start or a restart.
    /// </summary>
    private float startWaitTime = 0.2f;
    private float startWaitTicks = 0.0f;
    private bool fadingOut = false;
    /// <summary>
    /// Length in seconds of the fade to black before the title scene is loaded.
    /// </summary>
    private float fadeOutTime = 0.5f;
    private float fadeOutTicks = 0.0f;
    /// <summary>
    /// Continues still available in this game; cmdResurrect decrements it.
    /// </summary>
    private int continueRemained = 0;

    /// <summary>
    /// Spawn position for pooled cakes, fruit, courses and boxes from the allocators, before a
    /// course places them.
    /// </summary>
    public Vector3 inactiveSink;

    public GameConfig config;
    public GameState state;
    public GameStat gameStat;
    public SessionStat sessionStat;
    public RoundStat roundStat;

    private EventManager eventMngr = null;
    private CommandManager cmdMngr = null;
    private AchievementStore achievements = null;
    /// <summary>
    /// Service interfaces. allocateAdsRemover, initAdsController, initGameServiceController and
    /// initSocialController bind them to Android implementations during initialize.
    /// </summary>
    private IPurchaseAdsRemoval adsRemover = null;
    private IAdsControl adsControl = null;
    private IAdsControl unityAdsControl = null;
    private IGameServiceControl serviceControl = null;
    private ISocialControl socialControl = null;
    private EveryplayControl recordControl = null;

    public CameraControl mainCamera;
    public FireworkControl fireworks;
    private List<KittyDesc> kittyTypes = null;
    private List<BoxDesc> boxTypes = null;

    /// <summary>
    /// Pools built in initialize from config base and step sizes. Objects come back through
    /// pushBack from the fallen, expired and transition handlers, and reset clears every pool
    /// between rounds.
    /// </summary>
    private SimpleCache cakeCache = null;
    private SimpleCache fruitCache = null;
    private SimpleCache courseCache = null;
    private SimpleCache promptCache = null;
    private SimpleCache scoreCache = null;

    /// <summary>
    /// Queue of courses, with the kitty's course at the head and the newest at the tail.
    /// latestCourse always matches the tail; appendCourse uses it to chain the next course's
    /// origin, direction and cake type.
    /// </summary>
    private Queue<Course> courseQueue = null;
    private Course latestCourse = null;
    private NeoKitty kitty = null;

    private CatUnlockPrompt catUnlockPrompt = null;

    private StringBuilder stringBuilder = null;

    /// <summary>
    /// Shuffled order of config.boxLandSfx indices, built in initialize; getBoxLandSfx reads it at
    /// boxLandSfxIdx.
    /// </summary>
    private int[] boxLandIdxShuffle = null;
    private int boxLandSfxIdx = 0;

    /// <summary>
    /// Time.timeSinceLevelLoad, in whole seconds, when showAds last showed a rewarded ad. The
    /// interval check in cmdGameOver measures from this value.
    /// </summary>
    private int unityAdsTimeBase = 0;

    public float Gravity
    {
        get { return config.gravity; }
    }

    public bool GamePaused
    {
        get { return state == GameState.Paused; }
    }

    public bool GamePausedForTutorial
    {
        get { return state == GameState.PausedForTutorial; }
    }

    public bool GameRunning
    {
        // GameOver also counts as running, so callers treat the scene as live while the game-over
        // screen is up.
        get { return state == GameState.Running || state == GameState.GameOver; }
    }

    public bool NotStarted
    {
        get { return state == GameState.Inactive; }
    }

    public bool GameOver
    {
        get { return state == GameState.GameOver; }
    }

    /// <summary>
    /// Reads the kitty's readiness, which onCourseReady and onCourseAssembled set.
    /// </summary>
    public bool CanControlKitty
    {
        get { return kitty.IsReady; }
    }

    public bool HasConnection
    {
        get { return hasConnection; }
    }

    public bool UseSfx
    {
        get { return useSfx; }
    }

    /// <summary>
    /// Head course of the queue, or null when the queue is empty instead of throwing like Peek.
    /// </summary>
    public Course NextCourse
    {
        get { return courseQueue.Count > 0 ? courseQueue.Peek() : null; }
    }

    public Course LatestCourse
    {
        get { return latestCourse; }
    }

    public NeoKitty Kitty
    {
        get { return kitty; }
    }

    public bool InIntro
    {
        get { return inIntro; }
    }

    public bool InMidPhase
    {
        get { return inMidPhase; }
    }

    public bool InLatePhase
    {
        get { return inLatePhase; }
    }

    public bool InRetry
    {
        get { return inRetry; }
    }

    public bool ShowingTutorial
    {
        get { return showSlideTutorial || showJumpTutorial; }
    }

    /// <summary>
    /// Interstitial flag set by cmdGameOver or cmdRestart every config.failsPerAds fails. It is
    /// gated on the connection flag read from PlayerPrefs in initialize.
    /// </summary>
    public bool ShouldShowAds
    {
        get { return hasConnection && this.shouldShowAds; }
    }

    public bool CanShowAds
    {
        get { return hasConnection && this.adsControl.AdsLoaded; }
    }

    /// <summary>
    /// A rewarded ad needs the connection flag, the interval flag from cmdGameOver and a loaded ad.
    /// </summary>
    public bool CanShowUnityAds
    {
        get { return hasConnection && this.shouldShowUnityAds && this.unityAdsControl.AdsLoaded; }
    }

    public bool ChineseVersion
    {
        get { return chineseVersion; }
    }

    /// <summary>
    /// Pre-increment, so after reset the first call returns 1, then 2, and so on.
    /// </summary>
    public static int NextBoxId
    {
        get { return ++boxId; }
    }

    public static int NextFruitId
    {
        get { return ++fruitId; }
    }

    public static int NextCourseId
    {
        get { return ++courseId; }
    }

    /// <summary>
    /// Returns null when no MainLogic exists yet, rather than creating one as getInstance does.
    /// </summary>
    public static EventManager Events
    {
        get { return instance == null ? null : instance.eventMngr; }
    }

    /// <summary>
    /// Dereferences instance directly, so a MainLogic must already exist.
    /// </summary>
    public static AchievementStore Achievements
    {
        get { return instance.achievements; }
    }

    /// <summary>
    /// The handler that runs is the one registered for this Command in registerCommands; arguments
    /// are passed through as the handler's single object.
    /// </summary>
    public void execute(Command command, object arguments = null)
    {
        cmdMngr.execute(command, arguments);
    }

    public float getWingedProb()
    {
        return config.wingedBoxProbBase;
    }

    /// <summary>
    /// Uniform value between base and base plus range. With base 1.0 and range 0.5, a random value
    /// of 0.4 gives 1.2.
    /// </summary>
    public float getJumpInterval()
    {
        return config.jumpIntervalBaseInit + UnityEngine.Random.value * config.jumpIntervalRangeInit;
    }

    /// <summary>
    /// Cost grows with continues already used: the first continue costs 1, the second 2, and any
    /// later one 3.
    /// </summary>
    public int getContinueCost()
    {
        switch (continuePerSession - continueRemained)
        {
            case 0: return 1;
            case 1: return 2;
            default: return 3;
        }
    }

    /// <summary>
    /// Number of continues already used this game, 0 before the first.
    /// </summary>
    public int getContinueIndex()
    {
        return continuePerSession - continueRemained;
    }

    /// <summary>
    /// Continues are refused during either tutorial, and once continueRemained reaches 0.
    /// </summary>
    public bool canContinue()
    {
        return !this.showSlideTutorial && !this.showJumpTutorial && continueRemained > 0;
    }

    /// <summary>
    /// Reflects the coin flip that appendCourse made for the most recently appended course.
    /// </summary>
    public bool useEasterTheme()
    {
        return useBasketBox;
    }

    public string getCurrencyPrice(CurrencyTier tier)
    {
        return this.adsRemover.getCurrencyPrice(tier);
    }

    public KittyDesc getKittyDesc(int idx)
    {
        return kittyTypes[idx];
    }

    public Texture getKittySkin(int idx)
    {
        return config.kittyTextures[idx];
    }

    public KittyEffect allocateEffect(int idx)
    {
        return Instantiate(this.effectPrefabs[idx]) as KittyEffect;
    }

    /// <summary>
    /// Reads a saved accessory id under a per-kitty key. Index 3 reads "hatAccessory_3"; an absent
    /// key yields 0. It reuses the shared stringBuilder, so its contents are overwritten.
    /// </summary>
    public int getKittyAccessoryId(int idx)
    {
        this.stringBuilder.Length = 0;
        this.stringBuilder.Append("hatAccessory_");
        this.stringBuilder.Append(idx);
        return PlayerPrefs.GetInt(this.stringBuilder.ToString());
    }

    public Texture getCakeSkin(int idx)
    {
        return config.cakeTextures[idx];
    }

    public Texture getSpecialCakeSkin(int idx)
    {
        return config.cakeTextures[idx];
    }

    public Texture getFruitSkin(int idx)
    {
        return config.fruitTextures[idx];
    }

    public Texture getBoxSkin(int idx)
    {
        return config.boxTextures[idx];
    }

    public AudioSource getBoxLandSfx()
    {
        // The index comes from the shuffle table built in initialize, so the sound played depends
        // on the permutation drawn at startup.
        return config.boxLandSfx[boxLandIdxShuffle[boxLandSfxIdx]];
    }

    /// <summary>
    /// Picks anchor 0 or 1 from the head course's direction and the camera angle. For directions 0
    /// and 2, an angle above 250 gives 0; for direction 1 it gives 1. For example, direction 1 at
    /// 225 degrees gives 0. The queue must not be empty, since Peek throws otherwise.
    /// </summary>
    public int getPawAnchorIndex()
    {
        float cameraAngle = mainCamera.Angle;
        switch(this.courseQueue.Peek().DirectionIdx) {
        case 0:
        case 2:
            return cameraAngle > 250.0f ? 0 : 1;
        case 1:
            return cameraAngle > 250.0f ? 1 : 0;
        }
        return 0;
    }

    public Sprite getFloatText(int type)
    {
        return config.floatTextSprites[type];
    }

    /// <summary>
    /// During intro or tutorials courses are config.minCourseLength + 2 long. Otherwise the length
    /// is a floored random float.
    /// </summary>
    public int pickLength()
    {
        if (inIntro || showSlideTutorial || showJumpTutorial)
            return config.minCourseLength + 2;
        // Below 50 points the length is fixed at 6.
        if (sessionStat.score < 50.0f)
            return 6;
        // With min 3 and max 8, mid phase draws from 4 to 6.5, giving lengths 4 to 6. Late phase
        // draws from 3 to 8.5, giving 3 to 8.
        float lengthInit = inMidPhase
            ? UnityEngine.Random.Range(config.minCourseLength + 1, config.maxCourseLength - 1.5f)
            : UnityEngine.Random.Range(config.minCourseLength + 0.0f, config.maxCourseLength + 0.5f);
        return Mathf.FloorToInt(lengthInit);
    }

    /// <summary>
    /// Chooses the box for a new course. During intro it uses boxIntroIndex and counts the intro
    /// courses down. The slide tutorial uses type 0 and the jump tutorial type 2. Otherwise
    /// BoxPicker chooses from the session score.
    /// </summary>
    public BoxDesc decideBoxType()
    {
        int boxIdx = 0;
        if (inIntro)
        {
            boxIdx = boxIntroIndex;
            // The slide tutorial caps intro boxes at index 0. This early return also skips the
            // countdown and the retryBoxIdx save below.
            if (showSlideTutorial && boxIdx >= 2) {
                return boxTypes[0];
            }
            introCourseCount--;
            // When the count reaches zero only the flag is raised; the index changes later, in
            // levelUp via onPreTransitEnd, after the kitty clears the course.
            if (introCourseCount <= 0)
                toLevelUp = true;
        }
        else if (showSlideTutorial)
        {
            boxIdx = 0;
        }
        else if (showJumpTutorial)
        {
            boxIdx = 2;
        }
        else
        {
            boxIdx = BoxPicker.pick(sessionStat.score);
        }
        // Saved so that a later retry course can rebuild the same box type through appendCourse.
        PlayerPrefs.SetInt("retryBoxIdx", boxIdx);
        return boxTypes[boxIdx];
    }

    /// <summary>
    /// Fires FirstJumpBox at most once per round; reset clears firstJumpBox.
    /// </summary>
    public void checkFirstJumpBox()
    {
        if (!firstJumpBox)
        {
            firstJumpBox = true;
            eventMngr.trigger(EventName.FirstJumpBox, kitty, this);
        }
    }

    public static Vector3 getDirection(int idx)
    {
        return directions[idx];
    }

    /// <summary>
    /// Fruit takes priority: hitFruit true gives 15 even when hitBox is also true, hitBox alone
    /// gives 10, and neither gives 0.
    /// </summary>
    public static float computeScore(bool hitBox, bool hitFruit)
    {
        if (hitFruit)
            return FRUIT_SCORE;
        else
            return hitBox ? BOX_SCORE : 0.0f;
    }

    public static float getExtraScore()
    {
        return EXTRA_SCORE;
    }

    public static MainLogic getInstance()
    {
        // Lazily finds or creates the MainLogic object. AddComponent runs Awake, which assigns
        // instance and initializes it; a found object is initialized here unless its Awake has run.
        if (instance == null)
        {
            GameObject gameObj = GameObject.Find(GAMEOBJECT_NAME);
            if (gameObj == null)
            {
                gameObj = new GameObject(GAMEOBJECT_NAME);
                // this will handle instance assignment
                gameObj.AddComponent<MainLogic>();
            }
            // this goes for the case when the instance is found
            instance = gameObj.GetComponent<MainLogic>();
            if (!instance.initialized)
                instance.initialize();
        }
        return instance;
    }

    /// <summary>
    /// The locale is detected before initialize because readKittyDescription picks the Chinese
    /// kitty file from chineseVersion.
    /// </summary>
    private void Awake()
    {
        chineseVersion = LocaleDetectBridge.isChinese();
        // getInstance may already have initialized a found component before its Awake ran; the
        // flag keeps initialize from running twice.
        if (!initialized)
        {
            instance = this;
            initialize();
        }
    }

    private void Start()
    {
        // Shows the pirate notice from a saved flag and covers the screen with the black mask. It
        // arms startWaiting so that Update starts the game after startWaitTime.
        PersistentSingleton<GoogleAnalyticsController>.Instance.sendView("GameSession");
        pirateNotice.showHide(PlayerPrefs.GetInt("pirateCopy") == 1);
        startWaiting = true;
        startWaitTicks = 0.0f;
        resetMask();
        // Absent sound keys read as 0, so sfx and music stay off until a setting of 1 has been
        // saved.
        useSfx = PlayerPrefs.GetInt("UseSfx") == 1;
        useMusic = PlayerPrefs.GetInt("UseMusic") == 1;
        if (useMusic)
        {
            playbackControl.play();
        }
    }

    private void Update()
    {
        if (startWaiting)
        {
            // Ticks use Time.deltaTime, so the wait does not advance while the time scale is 0.
            startWaitTicks += Time.deltaTime;
            if (startWaitTicks >= startWaitTime)
            {
                startWaiting = false;
                // The mask is left black but hidden, ready to be shown again by resetMask or the
                // fade-out.
                fadeInMask.color = Color.black;
                fadeInMask.gameObject.SetActive(false);
                
                cmdStartGame(null);
            }
        }
        else if (fadingOut)
        {
            fadeOutTicks += Time.deltaTime;
            if (fadeOutTicks >= fadeOutTime)
            {
                fadingOut = false;
                cmdBackToTitle(null);
            }
            else
            {
                // Fades the mask from clear to black. At 0.25 s of a 0.5 s fade, the color is
                // halfway between the two.
                fadeInMask.color = Color.Lerp(Color.clear, Color.black, fadeOutTicks / fadeOutTime);
            }
        }
    }

    /// <summary>
    /// Order matters here. Event and command managers come first, so handlers exist before later
    /// steps trigger or execute anything. readAdsEnabledState and initAdsController must precede
    /// the ads block, which reads adsEnabled and calls adsControl. Kitty descriptions load before
    /// anything indexes kittyTypes. The pools are built before the course queue and round stats.
    /// </summary>
    private void initialize()
    {
        eventMngr = new EventManager();
        registerEvents();

        cmdMngr = new CommandManager();
        registerCommands();
        // Stored as 1 or 0; an absent key reads as 0, meaning no connection, which disables every
        // ads property.
        hasConnection = PlayerPrefs.GetInt("hasConnection") == 1;

        achievements = PersistentSingleton<AchievementStore>.Instance;
        achievements.initialize(config.achievementDescXml);
        achievements.registerEvents();

        PersistentSingleton<SardinePool>.Instance.initialize();
        PersistentSingleton<ContinueTracking>.Instance.initialize();

        allocateAdsRemover();
        initGameServiceController();
        initSocialController();
        readAdsEnabledState();
        initAdsController();

        if (adsEnabled)
        {
            this.adsControl.loadAds();
            string priceString = this.adsRemover.getRemoveAdsPrice();
            // An empty price string falls back to a fixed display price.
            if (priceString.Length == 0)
                priceString = "$0.99";
            removeAdsPrice.text = priceString;
        }

        // An absent key reads as 0, so the first game over already meets the rewarded-ad interval.
        unityAdsInterval = PlayerPrefs.GetInt("unityAdsInterval");

        recordControl = PersistentSingleton<EveryplayControl>.Instance;
        recordControl.initialize();
        // The record button is shown only when the recorder reports that it can record.
        recordBtn.SetActive(recordControl.CanRecord);

        readKittyDescription();
        readLocalKittyDesc();
        readBoxDescription();

        PersistentSingleton<AccessoryCache>.Instance.initialize(config.accessoryDescXml);
        PersistentSingleton<AccessoryCache>.Instance.readLocal();

        // Requires a scene object named Kitty with a NeoKitty component; otherwise this line
        // throws.
        kitty = GameObject.Find(KITTY_OBJ_NAME).GetComponent<NeoKitty>();

        // Each pool allocates with its allocator method below, grows by its step, and starts with
        // its base count.
        cakeCache = new SimpleCache(cakeAllocator, config.cakeCacheStep);
        fruitCache = new SimpleCache(fruitAllocator, config.fruitCacheStep);
        courseCache = new SimpleCache(courseAllocator, config.courseCacheStep);
        promptCache = new SimpleCache(promptAllocator, config.promptCacheStep);
        scoreCache = new SimpleCache(scoreAllocator, config.scoreCacheStep);

        cakeCache.initialize(config.cakeCacheBase);
        fruitCache.initialize(config.fruitCacheBase);
        courseCache.initialize(config.courseCacheBase);
        promptCache.initialize(config.promptCacheBase);
        scoreCache.initialize(config.scoreCacheBase);

        courseQueue = new Queue<Course>();

        gameStat = new GameStat();
        gameStat.readLocal();

        sessionStat = new SessionStat();
        sessionStat.reset();

        roundStat = new RoundStat();
        roundStat.reset();

        catUnlockPrompt = PersistentSingleton<CatUnlockPrompt>.Instance;
        catUnlockPrompt.images = config.catUnlockImages;
        catUnlockPrompt.labelImg = config.catUnlockLabel;
        catUnlockPrompt.initialize();
        catUnlockPrompt.setEventHandlers();

        envUpdateStep = config.baseEnvUpdateStep;

        playbackControl.initialize(config.playbackDescXml);

        TutorialFlags.Start();

        stringBuilder = new StringBuilder();

        failCount = PlayerPrefs.GetInt("failCount");

        // Starts from the identity order 0..n-1 and then performs n random swaps, so the table
        // stays a permutation of the sound indices.
        boxLandIdxShuffle = new int[config.boxLandSfx.Length];
        for (int i = 0; i < boxLandIdxShuffle.Length; i++)
        {
            boxLandIdxShuffle[i] = i;
        }
        for (int i = 0; i < boxLandIdxShuffle.Length; i++)
        {
            // Each swap scales Random.value to 0..99 and takes the remainder by the length. With 4
            // sounds, 0.37 gives 37 % 4 = 1.
            int j = (int)(UnityEngine.Random.value * 100.0f) % boxLandIdxShuffle.Length;
            int k = (int)(UnityEngine.Random.value * 100.0f) % boxLandIdxShuffle.Length;
            int tmp = boxLandIdxShuffle[j];
            boxLandIdxShuffle[j] = boxLandIdxShuffle[k];
            boxLandIdxShuffle[k] = tmp;
        }

        // The game stays Inactive until cmdStartGame sets Running.
        state = GameState.Inactive;
        initialized = true;
    }

    /// <summary>
    /// Returns the scene and stats to the pre-start state between rounds. handleResetEnd calls it
    /// and then arms the start delay, so cmdStartGame runs again.
    /// </summary>
    private void reset()
    {
        droppedKitty = false;
        shouldShowAds = false;
        firstJumpBox = false;
        toLevelUp = false;
        inIntro = true;
        boxIntroIndex = 0;
        // Coin flip for 2 or 3 intro courses. A value of 0.415 gives 41, which is odd, so the
        // count is 3.
        introCourseCount = (int)(UnityEngine.Random.value * 100.0f) % 2 == 0 ? 2 : 3;
        kitty.reset();
        tutorControl.reset();
        sessionStat.reset();
        roundStat.reset();
        achievements.reset();
        achievements.readLocal();
        latestCourse = null;
        courseQueue.Clear();
        courseCache.reset();
        fruitCache.reset();
        cakeCache.reset();
        promptCache.reset();
        scoreCache.reset();
        mainCamera.reset();
        bgGroup.reset();
        // BroadcastMessage calls a method named reset on every component in the cloud group's
        // hierarchy.
        cloudGroup.BroadcastMessage("reset");
        // The counters restart so the new round's ids begin again at 1.
        boxId = 0;
        fruitId = 0;
        courseId = 0;
        comboLevel = 1;
        envUpdateMultiplier = 0;
        scoreFactor = 1.0f;
        envUpdateStep = config.baseEnvUpdateStep;
        SardineDice.reset();
        catUnlockPrompt.reset();
        gameOverSfx.Stop();
        if (useMusic)
        {
            playbackControl.reset();
            playbackControl.play();
        }
        resetMask();
        // Forces a garbage collection while the game is Inactive, between rounds.
        GC.Collect();
        state = GameState.Inactive;
    }

    private void resetMask()
    {
        fadeInMask.gameObject.SetActive(true);
        fadeInMask.color = Color.black;
    }

    /// <summary>
    /// Parses the kitty XML (the Chinese file when chineseVersion is set) into kittyTypes in
    /// document order, so list indices follow the order of child nodes under the kitties root. The
    /// asset is unloaded after parsing.
    /// </summary>
    private void readKittyDescription()
    {
        string xmlPath = this.chineseVersion ? this.config.kittyDescCNXml : this.config.kittyDescXml;
        TextAsset asset = Resources.Load(xmlPath, typeof(TextAsset)) as TextAsset;
        XNode rootNode = XmlParser.parse(asset.text, "kitties");
        this.kittyTypes = new List<KittyDesc>();
        foreach (XNode catNode in rootNode.children)
        {
            this.kittyTypes.Add(new KittyDesc(catNode));
        }
        Resources.UnloadAsset(asset);
    }

    /// <summary>
    /// Applies saved unlock state over the XML defaults. A stored 1 under name + "_enabled" unlocks
    /// and unmasks the kitty, any other stored value locks it, and an absent key leaves the XML
    /// values as they are.
    /// </summary>
    private void readLocalKittyDesc()
    {
        StringBuilder sb = new StringBuilder();
        string preKey = string.Empty;
        foreach (KittyDesc desc in this.kittyTypes)
        {
            sb.Length = 0;
            sb.Append(desc.name);
            sb.Append("_enabled");
            preKey = sb.ToString();
            if (PlayerPrefs.HasKey(preKey))
            {
                desc.locked = PlayerPrefs.GetInt(preKey) != 1;
                if (!desc.locked)
                    desc.masked = false;
            }
        }
    }

    private void writeLocalKittyDesc(KittyDesc desc)
    {
        // Uses the same key format as readLocalKittyDesc, writing 1 for unlocked and 0 for locked.
        string preKey = desc.name + "_enabled";
        Debug.Log("unlocking " + preKey);
        PlayerPrefs.SetInt(preKey, desc.locked ? 0 : 1);
    }

    /// <summary>
    /// Parses box types in document order; decideBoxType, levelUp and retry courses index this
    /// list.
    /// </summary>
    private void readBoxDescription()
    {
        TextAsset asset = Resources.Load(config.boxDescXml, typeof(TextAsset)) as TextAsset;
        XNode rootNode = XmlParser.parse(asset.text, "boxes");
        boxTypes = new List<BoxDesc>();
        foreach (XNode boxNode in rootNode.children)
        {
            boxTypes.Add(new BoxDesc(boxNode));
        }
        Resources.UnloadAsset(asset);
    }

    private void readAdsEnabledState()
    {
        // read local preference, if does not exist, set it to true
        if (PlayerPrefs.HasKey("hasAds"))
        {
            this.adsEnabled = PlayerPrefs.GetInt("hasAds") == 1;
        }
        else
        {
            this.adsEnabled = true;
            PlayerPrefs.SetInt("hasAds", 1);
        }
    }

    /// <summary>
    /// Builds the dispatch table used by execute. BackToTitle and Escape share the fade-out
    /// handler.
    /// </summary>
    private void registerCommands()
    {
        cmdMngr.register(Command.StartGame, cmdStartGame);
        cmdMngr.register(Command.GameOver, cmdGameOver);
        cmdMngr.register(Command.ResurrectGame, cmdResurrect);
        cmdMngr.register(Command.RestartGame, cmdRestart);
        cmdMngr.register(Command.PauseGame, cmdPause);
        cmdMngr.register(Command.PauseForTutorial, cmdPauseForTutorial);
        cmdMngr.register(Command.ResumeGame, cmdResume);
        cmdMngr.register(Command.BackToTitle, cmdFadeOutToTitle);
        cmdMngr.register(Command.Escape, cmdFadeOutToTitle);
        cmdMngr.register(Command.ToggleSound, cmdToggleSound);
        cmdMngr.register(Command.AppendCourse, appendCourse);
        cmdMngr.register(Command.MoveCameraForCourse, moveCamera);
        cmdMngr.register(Command.DropKitty, dropKitty);
        cmdMngr.register(Command.BeginKittyCharge, beginKittyCharge);
        cmdMngr.register(Command.BeginKittyRun, beginKittyRun);
        cmdMngr.register(Command.BeginKittySlide, beginKittySlide);
        cmdMngr.register(Command.KittyJump, kittyJump);
        cmdMngr.register(Command.UnlockKitty, unlockKitty);
        cmdMngr.register(Command.ShowAds, showAds);
        cmdMngr.register(Command.ShowUnityAdsForContinue, showAdsForContinue);
        cmdMngr.register(Command.ShowLeaderboard, showLeaderboard);
        cmdMngr.register(Command.ShowAchievement, showAchievement);
        cmdMngr.register(Command.UpdateAchievementProgress, updateAchievementProgress);
        cmdMngr.register(Command.ClaimAchievementReward, claimAchievementReward);
        cmdMngr.register(Command.ShareHighscore, shareHighscore);
        cmdMngr.register(Command.ShareVideo, shareVideo);
        cmdMngr.register(Command.PlayVideo, playVideo);
        cmdMngr.register(Command.ToggleRecording, toggleRecording);
        cmdMngr.register(Command.GrantSardine, cmdGrantSardine);
        cmdMngr.register(Command.GrantCan, cmdGrantCan);
        cmdMngr.register(Command.ConsumeSardine, cmdConsumeSardine);
        cmdMngr.register(Command.ConsumeCan, cmdConsumeCan);
        cmdMngr.register(Command.PurchaseSardine, cmdTryPurchaseSardine);
        cmdMngr.register(Command.PurchaseAdsRemoval, cmdPurchaseAdsRemoval);
        cmdMngr.register(Command.DisableAds, cmdDisableAds);
    }

    /// <summary>
    /// Events raised by the kitty, courses, pooled objects, ads and dialogs are routed here to
    /// MainLogic's handlers.
    /// </summary>
    private void registerEvents()
    {
        // Handlers of these events should belong to MainLogic
        eventMngr.register(EventName.ResetEnd, handleResetEnd);
        eventMngr.register(EventName.GainScore, gainScore);
        eventMngr.register(EventName.GainCombo, gainCombo);
        eventMngr.register(EventName.LoseCombo, loseCombo);
        eventMngr.register(EventName.ResurrectCountDownEnd, onSkipResurrect);

        eventMngr.register(EventName.CourseReady, onCourseReady);
        eventMngr.register(EventName.CourseAssembled, onCourseAssembled);

        // cake fallen
        eventMngr.register(EventName.CakeFallen, onCakeFallen);

        // course fallen
        eventMngr.register(EventName.CourseFallen, onCourseFallen);

        // kitty to fruit
        eventMngr.register(EventName.KittyEatFruit, onKittyEatFruit);
        eventMngr.register(EventName.FruitReadyToRemove, onFruitReadyToRemove);

        // kitty landing on box
        eventMngr.register(EventName.KittySlideIntoBox, onKittyEnterBox);
        eventMngr.register(EventName.KittySlideThroughBox, onKittyLeaveBox);

        // kitty falling
        eventMngr.register(EventName.KittyHitBoxBegin, onKittyHitBoxBegin);
        eventMngr.register(EventName.KittyHitBoxEnd, onKittyHitBoxEnd);
        eventMngr.register(EventName.KittyFallen, onKittyFallen);
        eventMngr.register(EventName.KittyMissBox, onKittyMissBox);

        // kitty transition
        eventMngr.register(EventName.KittyPreTransitionBegin, onPreTransitBegin);
        eventMngr.register(EventName.KittyPreTransitionEnd, onPreTransitEnd);
        eventMngr.register(EventName.KittyTransitionBegin, onKittyTransition);
        eventMngr.register(EventName.KittyTransitionEnd, onKittyDoneCourse);
        // A fall into the box counts as entering it, exactly like a slide into it.
        eventMngr.register(EventName.KittyFallIntoBox, onKittyEnterBox);
        eventMngr.register(EventName.BoxCrashKittyBegin, onCrashBegin);
        eventMngr.register(EventName.BoxCrashKittyEnd, onCrashKitty);

        eventMngr.register(EventName.PreShowAds, onPreShowAds);

        eventMngr.register(EventName.RecorderReady, onRecorderReady);

        eventMngr.register(EventName.AchievementUnlocked, onAchievementUnlocked);
        eventMngr.register(EventName.RemoteAchievementUnlocked, onRemoteAchievementUnlocked);
        eventMngr.register(EventName.AchievementsLoaded, onAchievementsLoaded);

        // in-game text
        eventMngr.register(EventName.FloatTextExpired, removeExpiredText);
        eventMngr.register(EventName.FloatScoreExpired, removeExpiredScore);

        // accumulate landing score
        eventMngr.register(EventName.KittyRotateFwdAngles, accumulateFwdRotation);
        eventMngr.register(EventName.KittyRotateBakAngles, accumulateBakRotation);

        // tutorial show events
        eventMngr.register(EventName.SlideTutorShown, onSlideTutorShown);
        eventMngr.register(EventName.JumpTutorShown, onJumpTutorShown);

        // unity ads result, do useful stuff according to it
        eventMngr.register(EventName.UnityRewardAdsResult, onRewardAdsResult);

        // confirm dialog confirm event
        eventMngr.register(EventName.ConfirmDialogOK, onDialogConfirm);
    }

    /// <summary>
    /// Computes the camera target for a course: a pan point partway along it, an angle from its
    /// direction and a zoom from its length.
    /// </summary>
    private CameraDesc getTargetDesc(Course course, bool isInit)
    {
        CameraDesc desc = new CameraDesc();
        // decides pan based on course location
        desc.pan = course.Origin
            + course.Length * config.cakeWidth * 0.67f * course.Direction;
        // The pan is kept on the ground plane whatever the course's height.
        desc.pan.y = 0.0f;
        // decides rotate based on course direction
        switch (course.DirectionIdx)
        {
            case 0:
                desc.angle = 225.0f;
                break;
            case 1:
                // A forward course keeps the current angle during play and uses 225 only for the
                // initial camera.
                desc.angle = isInit ? 225.0f : mainCamera.Angle;
                break;
            case 2:
                desc.angle = 315.0f;
                break;
        }
        // Longer courses zoom further out; length 5 gives -6.
        desc.zoom = -course.Length * 1.2f;
        return desc;
    }

    private void readLocalHighscore()
    {
        // An absent key reads as 0.
        sessionStat.highscore = PlayerPrefs.GetFloat("Highscore");
    }

    private void updateLocalHighscore()
    {
        // Only a strictly higher score replaces the stored highscore. isNewHighscore then decides
        // which value cmdGameOver uploads.
        if (sessionStat.score > sessionStat.highscore)
        {
            sessionStat.highscore = sessionStat.score;
            sessionStat.isNewHighscore = true;
            PlayerPrefs.SetFloat("Highscore", sessionStat.highscore);
        }
    }

    /// <summary>
    /// Advances the intro to the next box type. After the last type, the intro ends, the mid phase
    /// begins, the intro tutorial flag is cleared and IntroCompleted fires. Otherwise IntroLevelUp
    /// fires with the new index. Either way the index is saved and a new 2-or-3 course count is
    /// drawn.
    /// </summary>
    private void levelUp()
    {
        ++boxIntroIndex;
        if (boxIntroIndex >= this.boxTypes.Count)
        {
            inIntro = false;
            inMidPhase = true;
            TutorialFlags.setFieldF(TutorialFlags.TUT_SHOW_INTRO);
            this.eventMngr.trigger(EventName.IntroCompleted, this, null);
        }
        else
        {
            this.eventMngr.trigger(EventName.IntroLevelUp, this, boxIntroIndex);
        }
        PlayerPrefs.SetInt("boxIntroIndex", boxIntroIndex);
        introCourseCount = (int)(UnityEngine.Random.value * 100.0f) % 2 == 0 ? 2 : 3;
    }

    private bool shouldPutSardine()
    {
        // The dice roll depends on the current combo. A result of 11 or more places a sardine and
        // resets the dice.
        int followed = SardineDice.roll(this.sessionStat.combo);
        if (followed >= 11)
        {
            SardineDice.reset();
            return true;
        }
        return false;
    }

    private float getSardineProb()
    {
        return 0.0f;
    }

    /// <summary>
    /// Picks the starting environment from the local clock hour and the kitty's themeId, as themeId
    /// * 4 plus an offset. For example, themeId 1 at 09:00 falls in 8-16 and gives 4; at 22:00 it
    /// gives 6.
    /// </summary>
    private void setStartupBackground()
    {
        int hour = System.DateTime.Now.Hour;
        int themeId = this.kittyTypes[this.kittyId].themeId;
        if (hour >= 4 && hour < 8)
            eventMngr.trigger(EventName.EnvironmentInitialize, this, themeId * 4 + 3);
        else if (hour >= 8 && hour < 16)
            eventMngr.trigger(EventName.EnvironmentInitialize, this, themeId * 4 + 0);
        else if (hour >= 16 && hour < 20)
            eventMngr.trigger(EventName.EnvironmentInitialize, this, themeId * 4 + 1);
        else
            eventMngr.trigger(EventName.EnvironmentInitialize, this, themeId * 4 + 2);
    }

    /// <summary>
    /// Encodes one course's outcome as a short label. The parts are the outcome code, the length,
    /// the box type letter, the attachment letter, the box position, L or M for the fruit anchor
    /// and the fruit position. A success with fruit, length 5, Slide, no attachment, box 3, low
    /// anchor and fruit 2 gives "C15T-3L2".
    /// </summary>
    private void sendPlatformAnalytics(bool success, Course.PlatformStat stat)
    {
        // outcome
        stringBuilder.Length = 0;
        if (success)
        {
            stringBuilder.Append(roundStat.ateFruit ? "C1" : "C2");
        }
        else
        {
            // A failure uses F1 if the kitty ate the fruit or entered the box this round, and F2
            // otherwise.
            if (roundStat.ateFruit || roundStat.enterBox)
            {
                stringBuilder.Append("F1");
            }
            else
            {
                stringBuilder.Append("F2");
            }
        }
        stringBuilder.Append(stat.length);
        switch (stat.type)
        {
            case BoxDesc.BoxType.Slide:
                stringBuilder.Append('T');
                break;
            case BoxDesc.BoxType.Jump:
                stringBuilder.Append('O');
                break;
        }
        switch (stat.attachment)
        {
            case BoxDesc.Attachment.None:
                stringBuilder.Append('-');
                break;
            case BoxDesc.Attachment.Wings:
                stringBuilder.Append('H');
                break;
        }
        stringBuilder.Append(stat.boxPos);
        if (stat.fruitAnchor == Fruit.ANCHOR_IDX_LOW)
            stringBuilder.Append('L');
        else
            stringBuilder.Append('M');
        stringBuilder.Append(stat.fruitPos);
        PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("Platform", "Platform", stringBuilder.ToString());
    }

    private void sendGameAnalytics()
    {
        PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("Game", "ScoreRank", getScoreRank());
        PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("Game", "ComboRank", getComboRank());
        // The current course is counted, so dying on the first course reports 1.
        PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("Game", "PlatformCount", "platformCount", (long)(sessionStat.course + 1));
        PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("Game", "FruitCount", "fruitCount", (long)sessionStat.fruit);
    }

    /// <summary>
    /// Buckets the session score. Both 100 and 300 map to "100 - 300", and 300.5 maps to "301 -
    /// 500" because the test is at most 500.
    /// </summary>
    private string getScoreRank()
    {
        float score = sessionStat.score;
        if (score < 100) return "< 100";
        if (score <= 300) return "100 - 300";
        if (score <= 500) return "301 - 500";
        if (score <= 1000) return "501 - 1000";
        if (score <= 1500) return "1001 - 1500";
        if (score <= 2000) return "1501 - 2000";
        return "> 2000";
    }

    private string getComboRank()
    {
        // Buckets the best combo. Both 5 and 10 map to "5 - 10", and 26 maps to "> 25".
        int maxCombo = sessionStat.maxCombo;
        if (maxCombo < 5) return "< 5";
        if (maxCombo <= 10) return "5 - 10";
        if (maxCombo <= 15) return "11 - 15";
        if (maxCombo <= 20) return "16 - 20";
        if (maxCombo <= 25) return "21 - 25";
        return "> 25";
    }

    private void allocateAdsRemover()
    {
        adsRemover = PersistentSingleton<AndroidAdsRemover>.Instance;
    }

    private void initAdsController()
    {
        this.unityAdsControl = Dratetix.SingletonBase<UnityAdsControl>.Instance;
        this.adsControl = Dratetix.SingletonBase<AndroidAdsControl>.Instance;
    }

    private void initGameServiceController()
    {
        serviceControl = SingletonBase<AndroidPlayControl>.Instance;
    }

    private void initSocialController()
    {
        this.socialControl = PersistentSingleton<AndroidSocialControl>.Instance;
        this.socialControl.initialize();
    }

    //////////////////////////////////////////////
    // allocators for the caches
    //////////////////////////////////////////////
    private ICachable cakeAllocator()
    {
        // Pool allocator: instantiates at inactiveSink under cakeCacheTr and hands the Cake
        // component to SimpleCache. The fruit and course allocators below follow the same pattern.
        GameObject obj = (GameObject)GameObject.Instantiate(cakePrefab, inactiveSink, Quaternion.identity);
        obj.transform.parent = cakeCacheTr;
        return obj.GetComponent<Cake>();
    }

    private ICachable boxAllocator()
    {
        // Not parented to a cache transform, unlike the cake, fruit and course allocators.
        GameObject obj = (GameObject)GameObject.Instantiate(boxPrefab, inactiveSink, Quaternion.identity);
        return obj.GetComponent<SuperBox>();
    }

    private SuperBox newSuperBox(Vector3 dropPos)
    {
        GameObject obj = (GameObject)GameObject.Instantiate(boxPrefab, dropPos, Quaternion.identity);
        return obj.GetComponent<SuperBox>();
    }

    private ICachable fruitAllocator()
    {
        GameObject obj = (GameObject)GameObject.Instantiate(fruitPrefab, inactiveSink, Quaternion.identity);
        obj.transform.parent = fruitCacheTr;
        return obj.GetComponent<Fruit>();
    }

    private ICachable courseAllocator()
    {
        GameObject obj = (GameObject)GameObject.Instantiate(coursePrefab, inactiveSink, Quaternion.identity);
        obj.transform.parent = courseCacheTr;
        return obj.GetComponent<Course>();
    }

    private ICachable promptAllocator()
    {
        // Floating texts start 3 units forward and are reparented under the UI canvas so they draw
        // with it.
        GameObject obj = (GameObject)GameObject.Instantiate(promptPrefab, Vector3.forward * 3.0f, Quaternion.identity);
        obj.GetComponent<RectTransform>().parent = canvasTr;
        return obj.GetComponent<FloatScore>();
    }

    private ICachable scoreAllocator()
    {
        GameObject obj = (GameObject)GameObject.Instantiate(scorePrefab, Vector3.forward * 3.0f, Quaternion.identity);
        obj.GetComponent<RectTransform>().parent = canvasTr;
        return obj.GetComponent<FloatScore>();
    }

    //////////////////////////////////////////////
    // commands
    //////////////////////////////////////////////
    private void cmdStartGame(object args)
    {
        // Starts a fresh game. It resets the continue allowance and loads the highscore, applies
        // the selected kitty, its accessory and background, and sets the phase flags. It then
        // builds the first course, points the camera at it, activates it and starts recording.
        state = GameState.Running;
        continueRemained = continuePerSession;
        readLocalHighscore();

        // selectedKitty reads 0 when absent. kittyId must be set before setStartupBackground,
        // which reads this kitty's themeId.
        kittyId = PlayerPrefs.GetInt("selectedKitty");
        kitty.setDesc(kittyTypes[kittyId]);
        achievements.update(Dratetix.PropertyName.KittyId, kittyId, false);
        kitty.attachAccessory(this.getKittyAccessoryId(kittyId));
        setStartupBackground();
        // Snow plays only for the kitty whose description index is 2.
        if (kittyTypes[kittyId].index == 2)
            snowControl.play();
        else
            snowControl.stop();

        // Flags are read from TutorialFlags. inIntro and inRetry are then set to false, so
        // inMidPhase below becomes true and appendCourse takes the normal path.
        this.inIntro = TutorialFlags.getField(TutorialFlags.TUT_SHOW_INTRO);
        this.inRetry = TutorialFlags.getField(TutorialFlags.TUT_RETRY_LAST);
        this.showSlideTutorial = TutorialFlags.getField(TutorialFlags.TUT_SHOW_SLIDE);
        this.showJumpTutorial = TutorialFlags.getField(TutorialFlags.TUT_SHOW_JUMP);

        this.inIntro = false;
        this.inRetry = false;
        if (this.showSlideTutorial || this.showJumpTutorial) {
            this.inRetry = false;
        }

        this.inMidPhase = !this.inIntro;
        this.inLatePhase = false;

        // The first ever start saves index 0, so later reads find the key.
        if (PlayerPrefs.HasKey("boxIntroIndex"))
            boxIntroIndex = PlayerPrefs.GetInt("boxIntroIndex");
        else
        {
            boxIntroIndex = 0;
            PlayerPrefs.SetInt("boxIntroIndex", 0);
        }
        introCourseCount = (int)(UnityEngine.Random.value * 100.0f) % 2 == 0 ? 2 : 3;
        retryCourseCount = PlayerPrefs.GetInt("retryCourseCount");

        // After reset latestCourse is null, so this course gets the starting point and start cake.
        // The camera gets the initial angle before the course is activated.
        appendCourse(null);
        initCamera(latestCourse);
        latestCourse.activate();
        recordControl.beginRecording();
        eventMngr.trigger(EventName.GameStarted, this, this);
    }

    /// <summary>
    /// Shared failure path. It first refreshes the score display, then offers the continue dialog
    /// at the current cost if a continue is allowed, and otherwise ends the game.
    /// </summary>
    private void cmdPreGameOver(object args)
    {
        eventMngr.trigger(EventName.UpdateScore, true, 0.0f);
        if (this.canContinue())
            eventMngr.trigger(EventName.ContinueDlgMoveInBegin, this, this.getContinueCost());
        else
            cmdGameOver(null);
    }

    /// <summary>
    /// Ends the game. It stops music, records the highscore and achievements, reports analytics,
    /// uploads to the leaderboard and updates the ad counters before firing GameOver.
    /// </summary>
    private void cmdGameOver(object args)
    {
        state = GameState.GameOver;
        playbackControl.stop();
        if (useSfx)
            gameOverSfx.Play();
        updateLocalHighscore();
        achievements.writeLocal();
        // The head course is the one the kitty failed on; its stats are reported as a failure.
        sendPlatformAnalytics(false, courseQueue.Peek().stat);
        sendGameAnalytics();
        // A new highscore uploads the highscore. Otherwise a score of at least 100 is uploaded,
        // and lower scores are not sent.
        if (sessionStat.isNewHighscore)
            serviceControl.uploadScore(LEADERBOARD_EASY, (int)this.sessionStat.highscore);
        else if (this.sessionStat.score >= 100.0f)
            serviceControl.uploadScore(LEADERBOARD_EASY, (int)this.sessionStat.score);
        if (adsEnabled)
            this.adsControl.showBanner();
        failCount++;
        PlayerPrefs.SetInt("failCount", failCount);
        // With failsPerAds 3, the 3rd, 6th and 9th fails set the interstitial flag.
        if (adsEnabled && failCount % config.failsPerAds == 0)
            this.shouldShowAds = true;
        // test unity ads
        if (!this.shouldShowUnityAds && (int)Time.timeSinceLevelLoad - this.unityAdsTimeBase >= this.unityAdsInterval)
        {
            this.unityAdsInterval += this.unityAdsStep;
            if (this.unityAdsInterval >= 360)
                this.unityAdsInterval = 360;
            PlayerPrefs.SetInt("unityAdsInterval", this.unityAdsInterval);
            this.shouldShowUnityAds = true;
        }
        // end unity ads
        if (!inIntro)
        {
            TutorialFlags.setFieldT(TutorialFlags.TUT_RETRY_LAST);
            retryCourseCount = 2;
            PlayerPrefs.SetInt("retryCourseCount", retryCourseCount);
        }
        eventMngr.trigger(EventName.GameOver, this, this);
        this.recordControl.setMeta("score", this.sessionStat.score);
    }

    /// <summary>
    /// Continues after a failure. It spends a continue, discards the failed head course with its
    /// box and fruit, and clears the tutorials and retry. It then appends a fresh course, activates
    /// the next one, moves the camera there and resets the kitty and combo.
    /// </summary>
    private void cmdResurrect(object args)
    {
        achievements.update(PropertyName.ContinueUsed, 1, true);
        PersistentSingleton<ContinueTracking>.Instance.spend();
        continueRemained--;
        eventMngr.trigger(EventName.ResurrectBegin, this, this);
        // The failed course is removed first, so after appending, the course that was second in
        // the queue becomes the head.
        Course head = courseQueue.Dequeue();
        head.removeBox();
        head.removeFruit();
        courseCache.pushBack(head);
        roundStat.reset();
        this.inRetry = false;
        this.showSlideTutorial = false;
        this.showJumpTutorial = false;
        appendCourse(null);
        Course peek = courseQueue.Peek();
        peek.activate();
        moveCamera(peek);
        kitty.reset();
        // Cleared so that the next CourseAssembled drops the kitty onto the new head course.
        droppedKitty = false;
        loseCombo(null, null);
        shouldShowAds = false;
        state = GameState.Running;
        eventMngr.trigger(EventName.GameResurrected, this, this);
    }

    /// <summary>
    /// Restarts from game over or from the continue countdown. ResetEnd reaches handleResetEnd,
    /// which calls reset and arms the start delay.
    /// </summary>
    private void cmdRestart(object args)
    {
        this.recordControl.stopRecording();
        // When restarting from the countdown, cmdGameOver has not run, so its highscore,
        // analytics, leaderboard and fail-count steps are done here.
        if (state == GameState.ResurrectCountDown)
        {
            playbackControl.stop();
            if (useSfx)
                gameOverSfx.Play();
            updateLocalHighscore();
            achievements.writeLocal();
            sendPlatformAnalytics(false, courseQueue.Peek().stat);
            sendGameAnalytics();
            if (sessionStat.isNewHighscore)
                serviceControl.uploadScore(LEADERBOARD_EASY, (int)this.sessionStat.highscore);
            else if (this.sessionStat.score >= 100.0f)
                serviceControl.uploadScore(LEADERBOARD_EASY, (int)this.sessionStat.score);
            failCount++;
            PlayerPrefs.SetInt("failCount", failCount);
            if (adsEnabled && failCount % config.failsPerAds == 0)
                this.shouldShowAds = true;
        }
        state = GameState.Restarting;
        this.adsControl.hideBanner();
        eventMngr.trigger(EventName.ResetEnd, this, this);
    }

    private void cmdPause(object args)
    {
        // The current time scale is saved so cmdResume can restore it; setting it to 0 freezes all
        // deltaTime-driven motion.
        oldTimeScale = Time.timeScale;
        Time.timeScale = 0;
        state = GameState.Paused;
        this.recordControl.pauseRecording();
        eventMngr.trigger(EventName.GamePaused, this, this);
    }

    private void cmdPauseForTutorial(object args)
    {
        oldTimeScale = Time.timeScale;
        Time.timeScale = 0;
        state = GameState.PausedForTutorial;
        eventMngr.trigger(EventName.GamePausedForTutorial, this, this);
    }

    private void cmdResume(object args)
    {
        // Restores the time scale saved by cmdPause or cmdPauseForTutorial and returns the state
        // to Running.
        Time.timeScale = oldTimeScale;
        state = GameState.Running;
        eventMngr.trigger(EventName.GameResumed, this, this);
        this.recordControl.resumeRecording();
    }

    private void cmdFadeOutToTitle(object args)
    {
        // Paused play, for the menu or a tutorial, has time scale 0, which would freeze the
        // Time.deltaTime-driven fade, so the game is resumed first.
        if (state == GameState.Paused || state == GameState.PausedForTutorial)
        {
            cmdResume(null);
            PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("UI", "PauseMenu", "backToTitle");
        }
        else
        {
            PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("UI", "GameOverMenu", "backToTitle");
        }
        // Starts the mask clear; Update then darkens it over fadeOutTime before calling
        // cmdBackToTitle.
        this.fadeInMask.color = Color.clear;
        this.fadeInMask.gameObject.SetActive(true);
        this.fadingOut = true;
        this.fadeOutTicks = 0.0f;
    }

    /// <summary>
    /// Hides the banner, stops recording and reloads achievements before loading scene 0.
    /// </summary>
    private void cmdBackToTitle(object args)
    {
        this.adsControl.hideBanner();
        this.recordControl.stopRecording();
        this.achievements.reset();
        this.achievements.readLocal();
        this.fadeInMask.color = Color.black;
        this.eventMngr.trigger(EventName.SceneSwitch, this, null);
        Application.LoadLevel(0);
    }

    private void cmdToggleSound(object args)
    {
        // A null argument toggles the sound; a bool argument sets it directly. The result is saved
        // as 1 or 0.
        if (args == null)
            hasSound = !hasSound;
        else
            hasSound = (bool)args;
        PlayerPrefs.SetInt("hasSound", hasSound ? 1 : 0);
        eventMngr.trigger(EventName.SoundToggled, this, hasSound);
    }

    /// <summary>
    /// Takes a pooled course, fills in its description and placement, adds its box, fruit and
    /// cakes, and enqueues it as the new tail.
    /// </summary>
    private void appendCourse(object args)
    {
        Course course = (Course)courseCache.fetch();
        // Range with int bounds excludes 100, so this is an even-or-odd coin flip drawn again for
        // every course.
        useBasketBox = UnityEngine.Random.Range(0, 100) % 2 == 0;
        course.id = NextCourseId;
        course.setActive(true);
        if (this.inRetry)
        {
            // Retry courses reuse the saved length and box index; decideBoxType saves retryBoxIdx.
            course.setRetryDesc(PlayerPrefs.GetInt("retryLength"), boxTypes[PlayerPrefs.GetInt("retryBoxIdx")]);
        }
        else
        {
            course.determineDesc(0.0f);
        }

        // determine
        if (latestCourse == null)
        {
            // First course of a round: passes -1 in place of a previous cake type and direction,
            // starts at config.startingPoint and gets a start cake.
            course.pickType(-1, config.useDifferentCake);
            course.pickDirection(-1);
            course.Origin = config.startingPoint;
            course.addStartCake((Cake)cakeCache.fetch());
        }
        else
        {
            // Later courses chain from the tail: the previous course's cake type and direction
            // feed the picks, and the new origin is its end point.
            course.pickType(latestCourse.CakeType, config.useDifferentCake);
            course.pickDirection(latestCourse.DirectionIdx);
            course.Origin = latestCourse.EndPoint;
        }

        // Camera bounds and the collider are updated once the origin and length are known, before
        // any entities are added.
        mainCamera.extendBound(course, config.cakeWidth);
        course.adjustCollider();

        // add entities
        if (inRetry)
            course.addRetryBox(this.boxPrefab);
        else
            course.addBox(this.boxPrefab);
        // Every course gets a pooled fruit; shouldPutSardine decides whether it is a sardine.
        course.addFruit((Fruit)fruitCache.fetch(), shouldPutSardine());
        // One pooled cake per unit of course length.
        for (int idx = 0; idx < course.Length; idx++)
        {
            Cake cake = (Cake)cakeCache.fetch();
            course.addCake(cake);
        }
        courseQueue.Enqueue(course);
        latestCourse = course;

        // Each retry course counts down. At zero the retry ends and its saved flag is cleared, so
        // later courses are built normally.
        if (this.inRetry)
        {
            retryCourseCount--;
            if (retryCourseCount <= 0) {
                inRetry = false;
                TutorialFlags.setFieldF(TutorialFlags.TUT_RETRY_LAST);
            }
            PlayerPrefs.SetInt("retryCourseCount", retryCourseCount);
        }
    }

    private void initCamera(object args)
    {
        // initCamera and moveCamera differ only in the isInit flag, which affects the angle for
        // forward courses.
        CameraDesc desc = getTargetDesc((Course)args, true);
        mainCamera.panTo(desc.pan, config.cameraPanTime);
        mainCamera.rotateTo(desc.angle, config.cameraRotateTime);
        mainCamera.zoomTo(desc.zoom, config.cameraZoomTime);
        mainCamera.beginMoving();
    }

    private void moveCamera(object args)
    {
        CameraDesc desc = getTargetDesc((Course)args, false);
        mainCamera.panTo(desc.pan, config.cameraPanTime);
        mainCamera.rotateTo(desc.angle, config.cameraRotateTime);
        mainCamera.zoomTo(desc.zoom, config.cameraZoomTime);
        mainCamera.beginMoving();
    }

    private void showPromptNice(object args)
    {
    }

    private void showPromptSweet(object args)
    {
        FloatScore item = promptCache.fetch() as FloatScore;
        item.display(kitty.transform.position + Vector3.up * 1.5f, "Sweet!");
    }

    private void showFloatScore(object args)
    {
        // Shows "+" and the value at the kitty; 30 becomes "+30".
        FloatScore item = scoreCache.fetch() as FloatScore;
        stringBuilder.Length = 0;
        stringBuilder.Append('+');
        stringBuilder.Append((float)args);
        item.display(kitty.transform.position, stringBuilder.ToString());
    }

    private void dropKitty(object args)
    {
        // Drops the kitty onto the head course and marks it dropped, so onCourseAssembled does not
        // drop it again.
        kitty.dropAt(courseQueue.Peek());
        droppedKitty = true;
    }

    private void beginKittyCharge(object args)
    {
        kitty.beginCharge();
    }

    private void beginKittyRun(object args)
    {
        // The run starts only from idle. A tutorial pause is lifted first, so the time scale is
        // restored before the kitty moves.
        if(kitty.IsIdle)
        {
            if (state == GameState.PausedForTutorial)
                this.cmdResume(null);
            kitty.beginRun();
        }
    }

    private void beginKittySlide(object args)
    {
        // Slide and jump input also ends a tutorial pause before acting.
        if (state == GameState.PausedForTutorial)
            this.cmdResume(null);
        kitty.beginSlide();
    }

    private void kittyJump(object args)
    {
        if (state == GameState.PausedForTutorial)
            this.cmdResume(null);
        kitty.jump();
    }

    private void moveKittyOverTime(object args)
    {
    }

    private void changeKittyFacing(object args)
    {
    }

    private void unlockKitty(object args)
    {
        // Unlocks only a locked kitty, so a repeated request has no effect. The new state is
        // saved, the unlock achievements are updated and KittyUnlocked fires.
        KittyDesc desc = args as KittyDesc;
        if (desc.locked)
        {
            desc.locked = false;
            desc.masked = false;
            writeLocalKittyDesc(desc);
            updateCatUnlockedProperties(desc);
            Events.trigger(EventName.KittyUnlocked, this, desc);
        }
    }

    /// <summary>
    /// Counts a box entry for the head course's box. A winged jump box increments the jump,
    /// winged-jump and winged counters.
    /// </summary>
    private void updateBoxRelated()
    {
        achievements.update(PropertyName.BoxEntered, 1, true);
        achievements.update(PropertyName.TotalBoxEntered, 1, true);
        BoxDesc box = courseQueue.Peek().Box.Description;
        switch(box.type)
        {
            case BoxDesc.BoxType.Slide:
                achievements.update(PropertyName.SlideBoxEntered, 1, true);
                achievements.update(PropertyName.TotalSlideBoxEntered, 1, true);
                break;
            case BoxDesc.BoxType.Jump:
                achievements.update(PropertyName.JumpBoxEntered, 1, true);
                if (box.attachment == BoxDesc.Attachment.Wings)
                    achievements.update(PropertyName.WingedJumpBoxEntered, 1, true);
                break;
        }
        if (box.attachment == BoxDesc.Attachment.Wings)
        {
            achievements.update(PropertyName.WingedBoxEntered, 1, true);
            achievements.update(PropertyName.TotalWingedBoxEntered, 1, true);
        }
    }

    /// <summary>
    /// Counts a fruit both in gameStat and in the achievement store, under the total and under its
    /// type.
    /// </summary>
    private void updateFruitProperties(Fruit fruit)
    {
        gameStat.totalFruitEaten++;
        achievements.update(PropertyName.TotalFruitEaten, 1, true);
        switch(fruit.FruitType)
        {
            case FRUIT_TYPE_APPLE:
                gameStat.totalAppleEaten++;
                achievements.update(PropertyName.TotalAppleEaten, 1, true);
                break;
            case FRUIT_TYPE_BANANA:
                gameStat.totalBananaEaten++;
                achievements.update(PropertyName.TotalBananaEaten, 1, true);
                break;
            case FRUIT_TYPE_KIWI:
                gameStat.totalKiwiEaten++;
                achievements.update(PropertyName.TotalKiwiEaten, 1, true);
                break;
            case FRUIT_TYPE_ORANGE:
                gameStat.totalOrangeEaten++;
                achievements.update(PropertyName.TotalOrangeEaten, 1, true);
                break;
            case FRUIT_TYPE_PAPAYA:
                gameStat.totalPapayaEaten++;
                achievements.update(PropertyName.TotalPapayaEaten, 1, true);
                break;
            case FRUIT_TYPE_PINEAPPLE:
                gameStat.totalPineappleEaten++;
                achievements.update(PropertyName.TotalPineappleEaten, 1, true);
                break;
            case FRUIT_TYPE_WATERMELON:
                gameStat.totalWatermelonEaten++;
                achievements.update(PropertyName.TotalWatermelonEaten, 1, true);
                break;
        }
    }

    private void updateCatUnlockedProperties(KittyDesc desc)
    {
        // Each unlock bumps the total. Description indices 0 to 10 also set and save a per-kitty
        // flag; other indices set no flag.
        gameStat.totalCatUnlocked++;
        achievements.update(PropertyName.TotalCatUnlocked, 1, true);
        switch(desc.index)
        {
            case 0:
                achievements.update(PropertyName.ChocoUnlocked, true);
                achievements.writeLocal(PropertyName.ChocoUnlocked);
                break;
            case 1:
                achievements.update(PropertyName.VanillaUnlocked, true);
                achievements.writeLocal(PropertyName.VanillaUnlocked);
                break;
            case 2:
                achievements.update(PropertyName.MrWhiteUnlocked, true);
                achievements.writeLocal(PropertyName.MrWhiteUnlocked);
                break;
            case 3:
                achievements.update(PropertyName.HolaUnlocked, true);
                achievements.writeLocal(PropertyName.HolaUnlocked);
                break;
            case 4:
                achievements.update(PropertyName.PuddinUnlocked, true);
                achievements.writeLocal(PropertyName.PuddinUnlocked);
                break;
            case 5:
                achievements.update(PropertyName.LuckyUnlocked, true);
                achievements.writeLocal(PropertyName.LuckyUnlocked);
                break;
            case 6:
                achievements.update(PropertyName.SushiUnlocked, true);
                achievements.writeLocal(PropertyName.SushiUnlocked);
                break;
            case 7:
                achievements.update(PropertyName.PanUnlocked, true);
                achievements.writeLocal(PropertyName.PanUnlocked);
                break;
            case 8:
                achievements.update(PropertyName.BatcatUnlocked, true);
                achievements.writeLocal(PropertyName.BatcatUnlocked);
                break;
            case 9:
                achievements.update(PropertyName.GingerUnlocked, true);
                achievements.writeLocal(PropertyName.GingerUnlocked);
                break;
            case 10:
                achievements.update(PropertyName.MiltonUnlocked, true);
                achievements.writeLocal(PropertyName.MiltonUnlocked);
                break;
        }
    }

    private void showAds(object args)
    {
        // A true argument shows a rewarded ad, clears its offer flag and restarts the interval
        // clock; any other argument shows an interstitial.
        this.shouldShowAds = false;
        // new ads control show ads
        if (args != null && (bool)args)
        {
            this.unityAdsControl.showRewardAds();
            this.shouldShowUnityAds = false;
            this.unityAdsTimeBase = (int)Time.timeSinceLevelLoad;
        }
        else
        {
            this.adsControl.showAds();
        }
        // end new ads control
    }

    private void showAdsForContinue(object args)
    {
        // Without a loaded rewarded ad, the continue dialog goes straight to its countdown.
        // Otherwise showingContinueAds marks the result for onRewardAdsResult.
        if (this.unityAdsControl.AdsLoaded)
        {
            this.showingContinueAds = true;
            this.unityAdsControl.showRewardAds();
        }
        else
        {
            this.continueDlg.countDown(null, null);
        }
    }

    private void showAchievement(object args)
    {
        serviceControl.showAchievement();
    }

    private void showLeaderboard(object args)
    {
        serviceControl.showLeaderboard(LEADERBOARD_EASY);
    }

    private void updateAchievementProgress(object args)
    {
        Achievement achiev = args as Achievement;
        // Progress is sent scaled by 10000; a delta of 0.05 sends 500.
        serviceControl.increment(achiev.service_id, (int)(achiev.delta * 10000.0f));
    }

    private void claimAchievementReward(object args)
    {
        // The first kitty whose rewardFor equals the achievement name is unlocked, and the
        // accessory check is then skipped. Otherwise the accessory cache checks the name.
        Achievement achiev = args as Achievement;
        foreach (KittyDesc desc in kittyTypes)
        {
            // if they have the same name
            if (desc.rewardFor == achiev.name)
            {
                unlockKitty(desc);
                return;
            }
        }
        PersistentSingleton<AccessoryCache>.Instance.checkUnlock(achiev.name);
    }

    private void shareHighscore(object args)
    {
        StartCoroutine(postHighscore());
    }

    private void shareVideo(object args)
    {
        recordControl.showSharingDlg();
    }

    private void playVideo(object args)
    {
        // The analytics label depends on whether the replay was opened from the pause menu or the
        // game-over menu.
        if (state == GameState.Paused)
        {
            PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("UI", "PauseMenu", "viewReplay");
        }
        else
        {
            PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("UI", "GameOverMenu", "viewReplay");
        }
        this.recordControl.stopRecording();
        this.recordControl.play();
    }

    private void toggleRecording(object args)
    {
        if (this.recordControl.RecordingTurnedOn)
            this.recordControl.turnOff();
        else
            this.recordControl.turnOn();
    }

    private IEnumerator postHighscore()
    {
        yield return new WaitForEndOfFrame();
    }

    private void cmdGrantSardine(object args)
    {
        // Purchased sardines are granted, tracked in analytics and announced through GetSardine.
        PersistentSingleton<GoogleAnalyticsController>.Instance.sendEvent("UI", "Countdown", "ActualPurchase");
        PersistentSingleton<SardinePool>.Instance.grant((int)args);
        eventMngr.trigger(EventName.GetSardine, this, (int)args);
    }

    private void cmdAwardSardine(object args)
    {
        // Same grant and event as cmdGrantSardine, without the purchase analytics; used for
        // in-game and ad rewards.
        PersistentSingleton<SardinePool>.Instance.grant((int)args);
        eventMngr.trigger(EventName.GetSardine, this, (int)args);
    }

    private void cmdGrantCan(object args)
    {
    }

    private void cmdConsumeSardine(object args)
    {
        PersistentSingleton<SardinePool>.Instance.consume((int)args);
        eventMngr.trigger(EventName.ConsumeSardine, this, (int)args);
    }

    private void cmdConsumeCan(object args)
    {
    }

    private void cmdTryPurchaseSardine(object args)
    {
        // The int argument is cast to a CurrencyTier, and one unit is bought.
        this.adsRemover.purchaseCurrency((CurrencyTier)(int)args, 1);
    }

    private void cmdPurchaseAdsRemoval(object args)
    {
        this.adsRemover.purchase();
    }

    private void cmdDisableAds(object args)
    {
        // Persisted, so readAdsEnabledState keeps ads off on later launches.
        PlayerPrefs.SetInt("hasAds", 0);
        this.adsEnabled = false;
        this.shouldShowAds = false;
        this.removeAdsButton.SetActive(false);
    }

    /// <summary>
    /// Adds a scored amount, multiplied by scoreFactor, to the session and round totals. It fires
    /// environment updates, switches from mid to late phase and refreshes the score display and the
    /// Score achievement.
    /// </summary>
    private void gainScore(object sender, object args)
    {
        sessionStat.score += (float)args * this.scoreFactor;
        roundStat.score += (float)args * this.scoreFactor;
        // With a step of 100 and the multiplier at 0, going from 95 to 110 gives 1, so
        // EnvironmentUpdate fires once and the multiplier becomes 1.
        int newMultiplier = (int)(sessionStat.score / envUpdateStep);
        if (newMultiplier > envUpdateMultiplier)
        {
            eventMngr.trigger(EventName.EnvironmentUpdate, this, sessionStat.score);
            envUpdateMultiplier = newMultiplier;
        }
        if (this.inMidPhase && sessionStat.score >= config.latePhaseScore)
        {
            inMidPhase = false;
            inLatePhase = true;
        }
        // A null sender, as from the rotation handlers, adds score without a floating text.
        if (sender != null)
            showFloatScore(((float)args * this.scoreFactor));
        eventMngr.trigger(EventName.UpdateScore, false, roundStat.score);
        achievements.update(PropertyName.Score, (int)sessionStat.score, false);
    }

    private void gainCombo(object sender, object args)
    {
        sessionStat.combo++;
        // The combo count picks the sound by remainder, cycling through comboSfx.
        if (useSfx)
            comboSfx[sessionStat.combo % comboSfx.Length].Play();
        achievements.update(PropertyName.Combo, sessionStat.combo, false);
        if (sessionStat.combo > 1)
            fireworks.showComboEffect();
        // Every config.comboPerLevel combos, the trail turns on and the grand effect plays.
        if (sessionStat.combo % config.comboPerLevel == 0)
        {
            kitty.toggleTrail(true);
            fireworks.showGrandEffect();
        }
        // With comboPerLevel 5, a combo of 12 gives level 2, so scoreFactor becomes 3 from the
        // next course.
        comboLevel = sessionStat.combo / config.comboPerLevel;
        if (comboLevel > config.maxComboLevel)
            comboLevel = config.maxComboLevel;
    }

    private void loseCombo(object sender, object args)
    {
        // The best combo is recorded before the count is cleared; the score factor drops back to 1
        // at once.
        if (sessionStat.combo > sessionStat.maxCombo)
            sessionStat.maxCombo = sessionStat.combo;
        sessionStat.combo = 0;
        comboLevel = 0;
        scoreFactor = 1.0f;
    }

    private void onSkipResurrect(object sender, object args)
    {
        // The countdown expired without a continue.
        cmdGameOver(null);
    }

    private void handleResetEnd(object sender, object args)
    {
        // Runs the round reset and arms the same start delay that Start uses, so Update calls
        // cmdStartGame again.
        reset();
        startWaiting = true;
        startWaitTicks = 0.0f;
    }

    private void onCourseReady(object sender, object args)
    {
        // Keeps at least config.minCourseCount courses queued. The kitty becomes ready, and a jump
        // box at the head fires FirstJumpBox the first time.
        if (courseQueue.Count < config.minCourseCount)
            appendCourse(null);
        kitty.IsReady = true;
        Course firstCourse = courseQueue.Peek();
        if (firstCourse.Box.Description.type == BoxDesc.BoxType.Jump)
            checkFirstJumpBox();
    }

    private void onCourseAssembled(object sender, object args)
    {
        // The first assembled course drops the kitty. Later ones only make it ready, and not while
        // a tutorial is pending.
        if (!droppedKitty)
            dropKitty(null);
        else if(!this.showSlideTutorial && !this.showJumpTutorial)
            kitty.IsReady = true;
    }

    private void onCakeFallen(object sender, object args)
    {
        cakeCache.pushBack((Cake)sender);
    }

    private void onCourseFallen(object sender, object args)
    {
        // The fallen course is assumed to be the head. It returns to the pool, and the queue is
        // topped up.
        Course head = courseQueue.Dequeue();
        courseCache.pushBack(head);
        if (courseQueue.Count < config.minCourseCount)
            appendCourse(null);
    }

    private void onKittyEatFruit(object sender, object args)
    {
        // Marks the fruit eaten. The Sweet prompt shows if the box was entered first, and a
        // sardine fruit awards sardineCoeff sardines. Fruit achievements are then counted.
        Fruit fruit = args as Fruit;
        roundStat.ateFruit = true;
        if (roundStat.enterBox)
            showPromptSweet(((NeoKitty)sender).transform.position);
        if (fruit.isSardine)
            cmdAwardSardine(1 * sardineCoeff);
        fruit.eat();
        achievements.update(PropertyName.FruitEaten, 1, true);
        updateFruitProperties(fruit);
    }

    private void onFruitReadyToRemove(object sender, object args)
    {
        fruitCache.pushBack((Fruit)sender);
    }

    private void onKittyEnterBox(object sender, object args)
    {
        // The Sweet prompt shows when the box is entered after the fruit was eaten, so together
        // with onKittyEatFruit it appears on whichever happens second.
        this.roundStat.enterBox = true;
        if (this.roundStat.ateFruit)
            this.showPromptSweet(((NeoKitty)sender).transform.position);
    }

    private void onKittyLeaveBox(object sender, object args)
    {
        roundStat.throughBox = true;
    }

    private void onKittyHitBoxBegin(object sender, object args)
    {
        roundStat.hitBox = true;
    }

    private void onKittyHitBoxEnd(object sender, object args)
    {
        cmdPreGameOver(null);
    }

    private void onKittyFallen(object sender, object args)
    {
        cmdPreGameOver(null);
    }

    private void onKittyMissBox(object sender, object args)
    {
        cmdPreGameOver(null);
    }

    private void onPreTransitBegin(object sender, object args)
    {
        // Box achievements count only when the kitty actually entered the box this round.
        if (roundStat.enterBox)
            updateBoxRelated();
    }

    private void onPreTransitEnd(object sender, object args)
    {
        // Removes the head course's box. Any level-up raised by decideBoxType is applied here,
        // after the course is cleared.
        Course peek = courseQueue.Peek();
        peek.removeBox();
        if (toLevelUp)
        {
            toLevelUp = false;
            levelUp();
        }
        eventMngr.trigger(EventName.UpdateScore, true, 0.0f);
    }

    private void onKittyTransition(object sender, object args)
    {
        // A missed fruit goes back to its pool, the combo is lost and the trail turns off; an
        // eaten fruit adds to the session count.
        Course peek = courseQueue.Peek();
        if (!roundStat.ateFruit)
        {
            fruitCache.pushBack(peek.Fruit);
            eventMngr.trigger(EventName.LoseCombo, this, kitty);
            kitty.toggleTrail(false);
        }
        else
        {
            sessionStat.fruit++;
        }
    }

    /// <summary>
    /// Finishes the head course. It counts and reports it as a success, pools it and tops up the
    /// queue. It then resets the round and moves the kitty, activation and camera to the new head.
    /// </summary>
    private void onKittyDoneCourse(object sender, object args)
    {
        Course head = courseQueue.Dequeue();
        sessionStat.course++;
        SardineDice.addPlatform();
        gameStat.totalCakePassed += head.Length;
        achievements.update(PropertyName.TotalCakePassed, gameStat.totalCakePassed, false);
        sendPlatformAnalytics(true, head.stat);
        // push back to cache
        courseCache.pushBack(head);
        // maintain course queue
        if (courseQueue.Count < config.minCourseCount)
            appendCourse(null);
        // step forward
        roundStat.reset();
        // The refill above runs first, so a next course exists for Peek here.
        kitty.prepare(courseQueue.Peek());
        courseQueue.Peek().activate();
        // The score factor is recomputed from comboLevel; level 2 makes the next course's scores
        // count triple.
        scoreFactor = 1.0f + comboLevel;
        moveCamera(courseQueue.Peek());
    }

    private void onCrashBegin(object sender, object args)
    {

    }

    private void onCrashKitty(object sender, object args)
    {
        cmdPreGameOver(null);
    }

    private void onPreShowAds(object sender, object args)
    {
        // Prevents the interstitial from being shown twice once it is about to appear.
        shouldShowAds = false;
    }

    private void onRecorderReady(object sender, object args)
    {
        recordControl.beginRecording();
    }

    private void onAchievementUnlocked(object sender, object args)
    {
        // A local unlock is saved, unlocked on the game service and counted. Then any kitty or
        // accessory reward is claimed.
        Achievement achiev = args as Achievement;
        achievements.writeLocal(achiev.Id);
        serviceControl.unlock(achiev.service_id);
        gameStat.achievements++;
        achievements.update(PropertyName.Achievements, 1, true);
        achievements.writeLocal(PropertyName.Achievements);
        claimAchievementReward(args);
    }

    private void onRemoteAchievementUnlocked(object sender, object args)
    {
        // A remote unlock is only counted and rewarded, without being pushed back to the service.
        Achievement achiev = args as Achievement;
        gameStat.achievements++;
        achievements.update(PropertyName.Achievements, 1, true);
        achievements.writeLocal(PropertyName.Achievements);
        claimAchievementReward(args);
    }

    private void onAchievementsLoaded(object sender, object args)
    {
        achievements.loadAchievements(serviceControl);
    }

    private void removeExpiredText(object sender, object args)
    {
        // Floating texts return to the pool they were fetched from: prompts here, scores below.
        promptCache.pushBack((ICachable)sender);
    }

    private void removeExpiredScore(object sender, object args)
    {
        scoreCache.pushBack((ICachable)sender);
    }

    private void accumulateFwdRotation(object sender, object args)
    {
        // Rotation steps are tallied for the round and converted to score through
        // config.stepPerScore, with no floating text.
        this.roundStat.rotateFwdStepCount += (int)args;
        this.gainScore(null, (float)((int)args / config.stepPerScore));
    }

    private void accumulateBakRotation(object sender, object args)
    {
        this.roundStat.rotateBakStepCount += (int)args;
        this.gainScore(null, (float)((int)args / config.stepPerScore));
    }

    private void onSlideTutorShown(object sender, object args)
    {
        // Clears the saved tutorial flag so the tutorial is not shown in later games.
        TutorialFlags.setFieldF(TutorialFlags.TUT_SHOW_SLIDE);
        this.showSlideTutorial = false;
    }

    private void onJumpTutorShown(object sender, object args)
    {
        TutorialFlags.setFieldF(TutorialFlags.TUT_SHOW_JUMP);
        this.showJumpTutorial = false;
    }

    private void onRewardAdsResult(object sender, object args)
    {
        // The event carries the ad result as an int, cast back to ShowResult.
        ActualAdvertisements.ShowResult result = (ActualAdvertisements.ShowResult)(int)args;
        switch (result)
        {
            case ActualAdvertisements.ShowResult.Finished:
                // A finished continue ad spends the continue through the dialog. A finished
                // non-continue ad opens the award dialog with a random count.
                if (this.showingContinueAds)
                {
                    this.showingContinueAds = false;
                    this.continueDlg.forceSpend();
                }
                else
                {
                    // Range with int bounds excludes 15, so the award is 10 to 14 sardines.
                    int awardCount = UnityEngine.Random.Range(10, 15);
                    this.awardCountText.text = "x " + awardCount;
                    this.awardDlg.userInteger = awardCount;
                    this.fireworks.showGrandEffect();
                    this.awardDlg.doModal();
                }
                break;
            default:
                // A skipped or failed continue ad falls back to the dialog's countdown; other
                // unfinished ads give nothing.
                if (this.showingContinueAds)
                {
                    this.showingContinueAds = false;
                    this.continueDlg.countDown(null, null);
                }
                break;
        }
    }

    private void onDialogConfirm(object sender, object args)
    {
        // Dialog index 1 claims the ad award stored in userInteger; index 2 fades out to the
        // title.
        int index = (int)args;
        if (index == 1)
            this.cmdAwardSardine(this.awardDlg.userInteger);
        else if (index == 2)
            this.cmdFadeOutToTitle(null);
    }
}
