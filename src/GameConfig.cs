using UnityEngine;

/// <summary>
/// Serializable so these settings can be edited as one block in the Unity inspector on whatever
/// holds this config.
/// </summary>
[System.Serializable]
public class GameConfig {
    [Header("Course Generation")]
    public float[] baseLengthProb; // length probability for the base course
    public string kittyDescXml = "kitty_desc";
    public string kittyDescCNXml = "kitty_desc_cn";
    public string achievementDescXml = "achievement_desc";
    public string boxDescXml = "box_desc";
    public string accessoryDescXml = "accessory_desc";
    public string accessoryDescCNXml = "accessory_desc_cn";
    public string playbackDescXml = "kittymusic_gameplay_playback";

    [Header("Score Computation")]
    public float k = 1000;
    public float minD = 10000;
    public float maxD = 59794;
    public float maxScore = 10000;
    public float diffComboRatio = 2;
    public float baseNormalizeCoeff = 1;

    [Header("Cache Pool")]
    public int cakeCacheBase = 50;
    public int cakeCacheStep = 20;
    public int boxCacheBase = 5;
    public int boxCacheStep = 5;
    public int fruitCacheBase = 5;
    public int fruitCacheStep = 5;
    public int courseCacheBase = 5;
    public int courseCacheStep = 5;
    public int promptCacheBase = 2;
    public int promptCacheStep = 2;
    public int scoreCacheBase = 5;
    public int scoreCacheStep = 5;

    [Header("Physics")]
    public float gravity = -10.0f; // gravity (N / kg)
    public float baseEnvUpdateStep = 40; // update the environment when kitty has passed a base course
    public float latePhaseScore = 1000; // at least this score to enter the late phase
    public int minCourseCount = 5; // minimum number of courses
    public int minCourseLength = 5; // minimum number of cakes in a course (in late phase)
    public int maxCourseLength = 11; // maximum number of cakes in a course (in late phase)
    public int cakeTypesNum = 11;   // number of cake types
    public int fruitTypesNum = 9;   // number of types of fruit
    public float cakeStartAltitude = -5; // altitude at which a cake "starts" to fall
    public float cakeDeathLine = -10;    // altitude at which a cake "dies"
    public float cakeLifeTime = 30; // the life period of a cake
    public float boxStartAltitude = 10; // altitude at which a box "starts" to fall
    public float fruitStartAltitude = 10;   // altitude at which a fruit "starts" to fall
    /// <summary>
    /// Kitty reads this once, in its initialize, and places the kitty at this height when it is
    /// dropped into a course.
    /// </summary>
    public float kittyStartAltitude = 10; // altitude at which kitty "starts" to fall
    /// <summary>
    /// Kitty reads this once, in its initialize. Once the kitty's y is at or below this value it is
    /// marked Dead with cause Fallen. Keep it below every resting altitude, or a standing kitty
    /// dies at once.
    /// </summary>
    public float gameOverAltitude = -10; // altitude below which game is over
    public float wingedBoxProbBase = 0.3f;    // initial probability to have a winged box
    public float wingedBoxProbEnd = 0.6f;    // final probability to have a winged box
    public float jumpIntervalBaseInit = 0.5f;  // initial normal jump interval base
    public float jumpIntervalBaseEnd = 0.3f;  // final normal jump interval base
    public float jumpIntervalRangeInit = 0.5f; // initial normal jump interval range
    public float jumpIntervalRangeEnd = 0.7f; // final normal jump interval range
    public Vector3 startingPoint;   // where the starting point of the game is
    /// <summary>
    /// Kitty divides by this to scale its transition time, so it must be positive. For example, 1.5
    /// units left to the end point with width 3 gives half of transitTime.
    /// </summary>
    public float cakeWidth = 3; // width of the cake (x, z axis)
    public float boxWidth = 3;  // width of the kitty box (x, z axis)
    public float kittyWidth = 3; // width of kitty (x, z axis)
    public Vector3 cakeInitVelocity; // for debugging purpose
    public bool useDifferentCake = true; // whether all the cakes in a course are different in type
    public bool cakeAging = true;   // whether the cakes will age over time
    public float cakeTargetAltitude = 0; // target altitude (y) of a cake while it's falling
    public Texture[] kittyTextures; // textures of the kitties
    public Texture[] cakeTextures;  // textures of the mini cakes
    public Texture[] fruitTextures; // textures of the fruits
    public Texture[] boxTextures;   // textures of the kitty boxes
    public Sprite[] floatTextSprites;   // sprites of the float texts
    public Texture[] catUnlockImages;   // images of the newly unlocked cats
    public Texture catUnlockLabel;  // texture of the "new cat unlocked" label
    public AudioSource[] boxLandSfx;    // sound effects of box landings

    [Header("Game")]
    public int comboPerLevel = 5;   // number of combo per step
    public int maxComboLevel = 5;   // max combo level
    public int stepPerScore = 10;   // number of steps per score
    public int failsPerAds = 5; // number of game fails to trigger an ads

    [Header("Camera Pan")]
    public float cameraPanTime = 1.0f;
    public float cameraRotateTime = 1.0f;
    public float cameraZoomTime = 1.0f;
}
