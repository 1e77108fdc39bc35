/*
 * Builds the scrolling play field. On start it spawns the first level and a randomly picked
 * background with its start colors, and adds a cloud when resuming above score 10. Each time a
 * spawned Level reports the player entering, EnterPlayer adds a cloud and the next level one
 * createLevelIntervalY higher. makeCount and startScore together fix every spawn height, while
 * createLevelCount and prevCreateIndex decide which level prefab comes next. Update scrolls the
 * bottom backdrop at one fifth of the camera's motion, and outside callers drive color shifts and
 * item spawns through CheckBgColor and CheckItem.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class Map : MonoBehaviour
{
    public bool isDevelop;
    public bool isDevelopItem;

    // Script
    public Player player;

    // Background
    public SpriteRenderer mainBg;
    public SpriteRenderer bgBottomSprite;
    public List<Color> startBgColorList;
    public List<Color> startBgBottomColorList;

    // Transform
    private Transform thisTr;
    private Transform bgBottomBackTr;

    // Camera
    private Camera cameraMain;
    private Transform cameraTr;
    private float cameraY;

    // Level
    private int makeCount;
    public float createLevelIntervalY = 10f;
    private int createLevelCount;
    public int maxLevel = 5;
    public int repeatLevelCount = 5;
    /// <summary>
    /// Number of prefab variants per level, indexed by level minus one; GetCreateLevel can return
    /// up to maxLevel, so it needs at least maxLevel entries.
    /// </summary>
    public List<int> levelCount = new List<int>();
    /// <summary>
    /// -1 means nothing has been chosen yet, so the first pick may be any variant.
    /// </summary>
    private int prevCreateIndex = -1;
    private int bgIndex;

    // Color
    public int bgColorChangeScoreInterval = 40;
    private int changeBgColorScore;
    public float bgColorChangeAnimantionTime = 3f;
    private Color startBgColor;
    private Color startBgBottomColor;
    private Color endBgColor;
    private Color endBgBottomColor;

    // Item
    public int itemScoreInterval = 100;
    private int createItemScore;
    public int itemRate = 30;

    // Score
    private int startScore;

    void Awake()
    {
        thisTr = transform;
        cameraMain = Camera.main;
        cameraTr = Camera.main.transform;
        cameraY = cameraTr.position.y;

        changeBgColorScore = bgColorChangeScoreInterval;

        startScore = DataControl.Score;

        createItemScore = DataControl.Score;
        // Resumes level progression from the saved score: a score of 35 with interval 10 counts as
        // 3 levels already made, which GetCreateLevel uses to pick the difficulty.
        createLevelCount = startScore / (int)createLevelIntervalY;
    }

    void Start()
    {
        if (isDevelop == false)
        {
            MakeLevel(DataControl.LevelName);
        }
        SetMainBg();
        SetMainBgColor();

        // The cloud is made after MakeLevel has advanced makeCount, so on a resumed run it sits
        // one interval above the first level.
        if (startScore > 10)
        {
            MakeCloud();
        }
    }

    private void SetMainBg()
    {
        // The int overload excludes the upper bound, so bgIndex is 1 or 2; SetMainBgColor and
        // MakeCloud both read it, so this must run first.
        bgIndex = Random.Range(1, 3);
        
        StringBuilder bgName = new StringBuilder();
        bgName.AppendFormat("MapBG{0}", bgIndex);

        GameObject makeBG = PrefabControl.MakeMapBG(thisTr, bgName.ToString());
        
        SpriteRenderer[] sprs = makeBG.GetComponentsInChildren<SpriteRenderer>();
        
        // Caches the child named BottomBack for the parallax in Update; if none is found the field
        // stays null and Update does nothing.
        for (int i = 0; i < sprs.Length; i++)
        {
            if (sprs[i].name.Equals("BottomBack"))
            {
                bgBottomBackTr = sprs[i].gameObject.transform;
                break;
            }
        }
    }

    private void SetMainBgColor()
    {
        // bgIndex is 1-based, so both color lists need at least two entries.
        startBgColor = startBgColorList[bgIndex-1];
        startBgBottomColor = startBgBottomColorList[bgIndex-1];
        cameraMain.backgroundColor = startBgColor;
        bgBottomSprite.color = startBgBottomColor;
    }

    /// <summary>
    /// Callback given to every spawned Level; the cloud is made before MakeLevel advances
    /// makeCount, so it sits at the height of the level about to be spawned.
    /// </summary>
    void EnterPlayer()
    {
        MakeCloud();
        MakeLevel();
    }

    void MakeLevel(string levelName = "")
    {
        StringBuilder name = new StringBuilder();

        // An empty name means pick the next variant by difficulty; otherwise the given prefab name
        // is used as is.
        if (levelName.Length < 1)
        {
            int level = GetCreateLevel();
            int index = GetCreateIndex(level);

            name.AppendFormat("Level{0}_{1}", level, index);
        }
        else
        {
            name.AppendFormat(levelName);
        }

        Debug.Log(name.ToString());

        GameObject makeLevel = PrefabControl.MakeLevel(thisTr, name.ToString());

        Transform levelTr = makeLevel.transform;
        Level level_scr = makeLevel.GetComponent<Level>();
        level_scr.resultDelegateEnterPlayer = new Level.ResultDelegate(EnterPlayer);

        // Height is startScore plus one interval per level already made: with startScore 35 and
        // interval 10, the third level (makeCount 2) is raised by 55.
        levelTr.position = new Vector3(levelTr.position.x, levelTr.position.y + (createLevelIntervalY * makeCount) + startScore, levelTr.position.z);
        
        makeCount++;
        createLevelCount++;
    }

    private int GetCreateLevel()
    {
        // Difficulty rises by one every repeatLevelCount levels, capped at maxLevel: with repeat
        // 5, createLevelCount 12 gives level 3.
        int level = (createLevelCount / repeatLevelCount) + 1;
        if (level > maxLevel)
        {
            return maxLevel;
        }
        return level;
    }

    private int GetCreateIndex(int level)
    {
        // With one variant or fewer the name always uses index 1.
        if (levelCount[level - 1] <= 1)
        {
            return 1;
        }

        // Leaves out the previous pick so a variant never repeats back to back: with 3 variants
        // and prevCreateIndex 1 the choice is 0 or 2, returned 1-based as 1 or 3.
        List<int> list = new List<int>();
        for (int i = 0; i < levelCount[level - 1]; i++)
        {
            if (prevCreateIndex != i)
            {
                list.Add(i);
            }
        }
        prevCreateIndex = list[Random.Range(0, list.Count)];
        return prevCreateIndex + 1;
    }

    void MakeCloud()
    {
        StringBuilder name = new StringBuilder();
        name.AppendFormat("MapBGCloud{0}", bgIndex);

        GameObject makeCloud = PrefabControl.MakeMapBGCloud(thisTr, name.ToString());

        Transform cloudTr = makeCloud.transform;

        cloudTr.position = new Vector3(cloudTr.position.x, cloudTr.position.y + (createLevelIntervalY * makeCount) + startScore, cloudTr.position.z);
    }

    void Update()
    {
        if (bgBottomBackTr == null)
        {
            return;
        }

        // Camera movement since the last frame; the backdrop moves by a fifth of it so it lags the
        // foreground, and its x and z are reset to 0 each frame.
        float deltaY = cameraTr.position.y - cameraY;
        cameraY = cameraTr.position.y;

        bgBottomBackTr.position = new Vector3(0f, bgBottomBackTr.position.y + (deltaY / 5), 0f);
    }

    public void CheckBgColor(int score)
    {
        // The threshold doubles after each change, so with the default interval colors shift once
        // the score passes 40, then 80, then 160.
        if (changeBgColorScore < score)
        {
            changeBgColorScore += changeBgColorScore;

            StartCoroutine(CoroutineBgColor());
            StartCoroutine(CoroutineBgBottomColor());
        }
    }

    IEnumerator CoroutineBgColor()
    {
        float t = 0f;
        float duration = bgColorChangeAnimantionTime;
        // Each channel is drawn from 25 to 230 out of 255, so the sky avoids pure black and white.
        endBgColor = new Color(Random.Range(25, 231)/255f, Random.Range(25, 231) / 255f, Random.Range(25, 231) / 255f);

        // t goes from 0 to 1 over about duration seconds; the start color is replaced only when
        // the fade ends, so the next change fades from this target.
        while (t < 1.0f)
        {
            cameraMain.backgroundColor = Color.Lerp(startBgColor, endBgColor, t);
            t += Time.deltaTime / duration;
            yield return new WaitForSeconds(0.01f);
        }

        startBgColor = endBgColor;
    }

    IEnumerator CoroutineBgBottomColor()
    {
        float t = 0f;
        float duration = bgColorChangeAnimantionTime;
        // The bottom strip uses the narrower channel range 50 to 200.
        endBgBottomColor = new Color(Random.Range(50, 201) / 255f, Random.Range(50, 201) / 255f, Random.Range(50, 201) / 255f);

        while (t < 1.0f)
        {
            bgBottomSprite.color = Color.Lerp(startBgBottomColor, endBgBottomColor, t);
            t += Time.deltaTime / duration;
            yield return new WaitForSeconds(0.01f);
        }

        startBgBottomColor = endBgBottomColor;
    }

    public void CheckItem(int score)
    {
        // createItemScore is the next score at which an item roll happens; it starts at the saved
        // score.
        if (createItemScore > score)
        {
            return;
        }

        if (isDevelopItem)
        {
            MakeItem(createItemScore + 20);
        }
        else {
            // rand is 0 to 99, so itemRate is a percentage chance (30 by default).
            int rand = Random.Range(0, 100);

            if (rand < itemRate)
            {
                // The int Range excludes its upper bound, so the item goes 20 to 79 units above
                // the threshold as its world y.
                MakeItem(Random.Range(createItemScore + 20, createItemScore + 80));
            }
        }

        // Advances one interval per call whether or not an item was made, so a score jump of
        // several intervals is caught up over later calls.
        createItemScore += itemScoreInterval;
    }

    public void MakeItem(float y)
    {
        GameObject item = PrefabControl.MakeItem(thisTr);
        Transform itemTr = item.transform;
        // Items always spawn on the x = 0 center line.
        itemTr.position = new Vector3(0f, y, 0f);
        Debug.Log("MakeItem:"+y);
    }
}
