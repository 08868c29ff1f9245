/*
 * Moves the player by dragging on a surface picked out by layerMask. A press records the hit
 * point, each held frame adds the change in hit point to the position, and release ends the drag.
 * The position is then clamped to GameManager's map bounds, with one extra unit beyond each Z
 * edge. Debug keys take screenshots, clear saved prefs, regenerate or skip the level, and all
 * other input stops while the rate-us popup is open.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    private float speed = 15f;
    protected Vector3 direction = Vector3.zero;

    public LayerMask layerMask;

    /// <summary>
    /// True only after a press hit the layerMask surface, so a drag that starts elsewhere does not
    /// move the player.
    /// </summary>
    private bool isFirstTimeClicked;
    private Vector3 startPos;
    private Vector3 currentPos;

    public static Player instance;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Called by generateLevel; z -11 is the map's min Z of -10 minus 1, the lowest Z the clamp
    /// allows, and the drag is cancelled.
    /// </summary>
    public void reset()
    {
        transform.position = new Vector3(0, transform.position.y, -11);
        isFirstTimeClicked = false;
    }

    // Update is called once per frame
    private void Update()
    { 
        if (Input.GetKeyDown(KeyCode.S))
        {
            ScreenCapture.CaptureScreenshot(Time.time + ".png");
        }
        
        if (Input.GetKeyDown(KeyCode.Q))
        {
            // The Q key clears every saved pref, including the level and the rated flag.
            PlayerPrefs.DeleteAll();
        }
        if(Input.GetKeyDown(KeyCode.R))
        {
            GameManager.instance.generateLevel();
        }
        if (Input.GetKeyDown(KeyCode.N))
        {
            // The N key acts like a click on the completion panel, skipping to the next level.
            GameManager.instance.levelCompletedPanelClicked();
        }
        // This check comes after the debug keys, so they still work while the popup is open.
        if (GameManager.instance.rateUsPopup.activeInHierarchy)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if(Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
            {
                GameManager.instance.hideStartText();
                // The hit point takes the player's own height, so drag deltas move it only in X
                // and Z.
                startPos = new Vector3(hit.point.x, transform.position.y, hit.point.z);
                isFirstTimeClicked = true;
            }
        }

        if (GameManager.instance.gameState == GameStates.INGAME)
        {
            if (Input.GetMouseButton(0) && isFirstTimeClicked)
            {
                RaycastHit hit;
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
                {
                    Vector3 currentPos = new Vector3(hit.point.x, transform.position.y, hit.point.z);
                    // Moves by the change since last frame, keeping the finger's offset from the
                    // player: a hit moving from (1, -5) to (1.5, -4) in X, Z shifts the player by
                    // (0.5, 1).
                    transform.position += currentPos - startPos;
                    startPos = currentPos;
                }
            }

            // Release is only checked in INGAME, so outside it the drag flag stays set.
            if (Input.GetMouseButtonUp(0))
            {
                isFirstTimeClicked = false;
            }
        }

        // With the bounds from Start, X is held to -3.5..3.5 and Z to -11..-0.5.
        if (transform.position.x >= GameManager.instance.mapDimensionMaxX)
        {
            transform.position = new Vector3(GameManager.instance.mapDimensionMaxX, transform.position.y, transform.position.z);
        }
        if (transform.position.z >= GameManager.instance.mapDimensionMaxZ + 1)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, GameManager.instance.mapDimensionMaxZ + 1);
        }

        if (transform.position.x <= GameManager.instance.mapDimensionMinX)
        {
            transform.position = new Vector3(GameManager.instance.mapDimensionMinX, transform.position.y, transform.position.z);
        }
        if (transform.position.z <= GameManager.instance.mapDimensionMinZ - 1)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, GameManager.instance.mapDimensionMinZ - 1);
        }
    }
}
