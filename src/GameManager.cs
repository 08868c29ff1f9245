/*
 * Runs the level loop: it builds a level of block shapes, counts the blocks still standing, shows
 * that count as a score and progress bar, and moves to the next level when none remain. Start
 * fixes the map bounds and shuffles the special shapes, then calls generateLevel. generateLevel
 * clears the old shapes and resets the Player singleton. It then spawns either one special shape
 * or random shapes placed apart until a block target is met. Each destroyed block comes back
 * through aBlockDestroyed, and at zero the completion panel appears; its click raises the saved
 * level, regenerates, then offers an ad or the rate-us popup.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public enum GameStates
{
    INGAME,
    MAINMENU
}

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Stored in PlayerPrefs under "LEVEL" with a default of 1, so every read and write goes
    /// through saved prefs and the level survives restarts.
    /// </summary>
    public int LEVEL
    {
        get { return PlayerPrefs.GetInt("LEVEL", 1); }
        set { PlayerPrefs.SetInt("LEVEL", value); }
    }
    /// <summary>
    /// Index of the last special shape used; -1 means none yet, so the first increment in
    /// generateLevel lands on 0.
    /// </summary>
    private int activeShapeUseIndex = -1;

    public Image pFg;
    public Text scoreText;
    public Text levelText;
    public Text dragToStartText;
    public GameObject levelCompetedPanel;
    public Image bombImage;

    public List<Shape> shapeList;
    public List<ActiveShape> activeShapeList;
    /// <summary>
    /// Every shape spawned for the current level, kept so the next generateLevel can destroy them
    /// and so placement can test new shapes against them.
    /// </summary>
    private List<Shape> generatedShapeList;
    private int totalGeneratedBlockCount;
    /// <summary>
    /// Counts down from totalGeneratedBlockCount in aBlockDestroyed; total minus this is the number
    /// of blocks destroyed.
    /// </summary>
    private int aliveBlockCount;

    /// <summary>
    /// Map bounds are assigned in Start and read by shape placement and by Player to clamp its
    /// position.
    /// </summary>
    [HideInInspector] public float mapDimensionMinX;
    [HideInInspector] public float mapDimensionMaxX;
    [HideInInspector] public float mapDimensionMinZ;
    [HideInInspector] public float mapDimensionMaxZ;

    public List<Color> colorList;
    public Material blockMaterial;

    public ParticleSystem hitParticleGo;
    public Material particleMaterial;

    public ParticleSystem confettiPs;

    [HideInInspector] public GameStates gameState;

    /// <summary>
    /// Assigned in Awake so other scripts, such as Player, can reach this manager before Start
    /// runs.
    /// </summary>
    public static GameManager instance;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        GameAnalyticsSDK.GameAnalytics.Initialize();

        Application.targetFrameRate = 60;
        generatedShapeList = new List<Shape>();

        gameState = GameStates.INGAME;

        mapDimensionMinX = -3.5f;
        mapDimensionMaxX = 3.5f;
        mapDimensionMinZ = -10.0f;
        mapDimensionMaxZ = -1.5f;

        // Ordering by fresh GUIDs shuffles the list, so the special shapes come in a different
        // order each session.
        activeShapeList = activeShapeList.OrderBy(a => System.Guid.NewGuid()).ToList();

        generateLevel();
    }

    public void generateLevel()
    {
        // The old shapes are removed and the list emptied first, because placement below measures
        // distances against generatedShapeList.
        foreach (Shape s in generatedShapeList)
        {
            Destroy(s.gameObject);
        }
        generatedShapeList.Clear();
       
        levelText.text = "level " + LEVEL;
        Player.instance.reset();

        // && binds tighter than ||, so this is level 3, or a level of at least 10 that divides by
        // 5: levels 3, 10, 15, 20 qualify, but 5 does not.
        if (LEVEL == 3 || LEVEL >= 10 && LEVEL % 5 == 0)
        {
            // After the last shape has been used the index resets and the list reshuffles, so each
            // special shape appears once per pass; with 4 shapes, index 3 is followed by -1, then
            // 0.
            if( activeShapeUseIndex >= activeShapeList.Count - 1)
            {
                activeShapeUseIndex = -1;
                activeShapeList = activeShapeList.OrderBy(a => System.Guid.NewGuid()).ToList();
            }

            activeShapeUseIndex++;

            ActiveShape newShape = Instantiate(activeShapeList[activeShapeUseIndex % activeShapeList.Count]);
            newShape.init();
            // Colour cycles with the level through colorList; with 5 colours, level 7 uses index
            // 1. It sets the shared material, so every block using it changes colour.
            blockMaterial.color = colorList[(LEVEL-1) % colorList.Count];
            newShape.gameObject.SetActive(true);
            generatedShapeList.Add(newShape);

            // The special shape keeps its prefab position, and its block count becomes the whole
            // level's total.
            totalGeneratedBlockCount = newShape.blockCount;
            aliveBlockCount = totalGeneratedBlockCount;
            updateScore();

            return;
        }

        // The int Random.Range excludes its upper bound, so this is 15 to 19 plus 3 per level;
        // level 4 gives 27 to 31, and from level 35 the cap always yields 120.
        totalGeneratedBlockCount = Random.Range(15, 20) + LEVEL * 3;
        totalGeneratedBlockCount = Mathf.Min(totalGeneratedBlockCount, 120);//max block count

        shapeList = shapeList.OrderBy(a => System.Guid.NewGuid()).ToList();
        int genratedBlockCount = 0;
        // Spawns one shape per pass until the running block count reaches the target, so the last
        // shape can overshoot it.
        while (true)
        {
            // Reshuffling each pass makes shapeList[0] a random pick, so the same shape can
            // repeat.
            shapeList = shapeList.OrderBy(a => System.Guid.NewGuid()).ToList();
            Shape newShape = Instantiate(shapeList[0]);
            newShape.init();

            // Placement runs before the shape is added to generatedShapeList, so it is never
            // tested against itself.
            setRandomPositionForShape(newShape);

            blockMaterial.color = colorList[(LEVEL - 1) % colorList.Count];
            newShape.gameObject.SetActive(true);
            generatedShapeList.Add(newShape);

            genratedBlockCount += newShape.blockCount;
            if (genratedBlockCount >= totalGeneratedBlockCount)
            {
                break;
            }           
        }

        // The actual count replaces the target so the score matches what was spawned: a target of
        // 30 crossed by a 4-block shape at 28 becomes 32.
        totalGeneratedBlockCount = genratedBlockCount;
        aliveBlockCount = totalGeneratedBlockCount;
        updateScore();
    }

    /// <summary>
    /// Calls destroyBlock on each Block under each generated shape, yielding after each one so the
    /// blocks go one per frame.
    /// </summary>
    private IEnumerator explodeAll()
    {
        foreach (Shape s in generatedShapeList)
        {
            foreach (Block b in s.transform.GetComponentsInChildren<Block>())
            {
                if (b != null)
                {
                    b.destroyBlock();
                    yield return null;
                }
            }
        }
    }
   
    /// <summary>
    /// Shows destroyed over total, e.g. 12 of 40 as "12/40", and fills the bar to 12 / 40 = 0.3.
    /// </summary>
    public void updateScore()
    {
        scoreText.text = (totalGeneratedBlockCount - aliveBlockCount).ToString() + "/" + totalGeneratedBlockCount.ToString();
        pFg.fillAmount = (totalGeneratedBlockCount - aliveBlockCount) * 1.0f / totalGeneratedBlockCount;
    }

    public void aBlockDestroyed(Block b)
    {
        // The position is read before the block is destroyed so the particle burst can be placed
        // where it stood.
        Vector3 pos = b.transform.position;
        Destroy(b.gameObject);
        aliveBlockCount--;
        updateScore();

        ParticleSystem ps = Instantiate(hitParticleGo);
        ps.gameObject.transform.position = pos + new Vector3(0, 0.1f, 0);
        // The particle material takes the block material's current colour so the burst matches the
        // level's blocks.
        particleMaterial.color = blockMaterial.color;
        ps.gameObject.SetActive(true);
        ps.transform.localEulerAngles = new Vector3(-90, Random.Range(0, 360), 0);
        ps.Play();


        // Completion fires when the count reaches exactly zero; the 1.25 second Invoke lets the
        // confetti play before the panel covers it.
        if (aliveBlockCount == 0)
        {
            confettiPs.Play();
            Invoke("levelCompletedThread", 1.25f);
        }
    }

    private void levelCompletedThread()
    {
        levelCompetedPanel.SetActive(true);
    }

    public void levelCompletedPanelClicked()
    {
        levelCompetedPanel.SetActive(false);
        // The level is raised before generateLevel so the new layout, colour and label use the
        // next number.
        LEVEL++;
        generateLevel();
        if (AdManager.instance.canShowAd())
        {
            AdManager.instance.showAd();
        }
        else
        {
            showRateUs();
        }
      
    }

    /// <summary>
    /// Tries up to 1000 random positions inset 0.1 from the map edges. It accepts the first one
    /// where every child is inside the bounds margin and at least 0.5 from each child of earlier
    /// shapes. If none fits, the shape stays at the last position tried and only a log line is
    /// written.
    /// </summary>
    private void setRandomPositionForShape(Shape newShape)
    {
        for (int TRY_COUNT = 1000; TRY_COUNT > 0; TRY_COUNT--)
        {
            Vector3 randomPosForShape = new Vector3(Random.Range(mapDimensionMinX + 0.1f, mapDimensionMaxX - 0.1f),
                                                    0,
                                                    Random.Range(mapDimensionMinZ + 0.1f, mapDimensionMaxZ - 0.1f));

            bool isLocationInvalid = false;
            newShape.transform.position = randomPosForShape;

            // foreach over a Transform visits direct children only, so deeper descendants are not
            // checked.
            foreach (Transform t in newShape.transform)
            {
                if (isObjectOutOfBounds(t))
                {
                    isLocationInvalid = true;
                    break;
                }

                // Distances are measured on the XZ plane, ignoring height.
                Vector2 t1Pos = new Vector2(t.position.x, t.position.z);
                foreach (Shape s in generatedShapeList)
                {
                    foreach (Transform childTransform in s.transform)
                    {
                        Vector2 t2Pos = new Vector2(childTransform.position.x, childTransform.position.z);
                        if (Vector2.Distance(t1Pos, t2Pos) < 0.5f)
                        {
                            isLocationInvalid = true;
                            break;
                        }
                    }
                    if (isLocationInvalid)
                    {
                        break;
                    }
                }
                if (isLocationInvalid)
                {
                    break;
                }
            }

            if (!isLocationInvalid)
            {
                return;
            }
        }

        Debug.Log("Could not find a location For (" + newShape.gameObject.name + ")");
    }

    private bool isObjectOutOfBounds(Transform t)
    {
        // The comparisons include equality, so a child exactly 0.1 from an edge already counts as
        // out of bounds.
        if (t.position.x >= mapDimensionMaxX - 0.1f)
        {
            return true;
        }
        if (t.position.x <= mapDimensionMinX + 0.1f)
        {
            return true;
        }

        if (t.position.z >= mapDimensionMaxZ - 0.1f)
        {
            return true;
        }
        if (t.position.z <= mapDimensionMinZ + 0.1f)
        {
            return true;
        }

        return false;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.S))
        {
            // The S key saves a screenshot named after the current game time.
            ScreenCapture.CaptureScreenshot(Time.time + ".png");
        }
    }

    /// <summary>
    /// Never reset by generateLevel, so the start prompt is hidden only once per session.
    /// </summary>
    private bool isFirstTouchHappened = false;
    public void hideStartText()
    {
        if (!isFirstTouchHappened)
        {
            dragToStartText.gameObject.SetActive(false);
            isFirstTouchHappened = true;
        }
    }

    public void ppClicked()
    {
        Application.OpenURL("https://privacy.example/privacy_policy.docx");
    }

    // ------------------------------------------------ RATE US
    private bool HAS_RATED
    {
        // Stored as 1 or 0 in PlayerPrefs because PlayerPrefs has no bool type.
        get { return PlayerPrefs.GetInt("HAS_RATED", 0) == 1 ? true : false; }
        set { PlayerPrefs.SetInt("HAS_RATED", value ? 1 : 0); }
    }

    public GameObject rateUsPopup;
    /// <summary>
    /// Not saved, so the popup can appear at most once per app run.
    /// </summary>
    private bool isRateUsShownInThisSession;

    private void showRateUs()
    {
        // All three must hold: not shown this run, never rated, and level 8 or higher.
        if (!isRateUsShownInThisSession && !HAS_RATED && LEVEL >= 8)
        {
            isRateUsShownInThisSession = true;
            rateUsPopup.SetActive(true);
        }
    }

    public void rateusClicked()
    {
        // The flag is saved before the store page opens, so the popup stays away even if the user
        // leaves without rating.
        HAS_RATED = true;
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);
        rateUsPopup.SetActive(false);
    }
}
