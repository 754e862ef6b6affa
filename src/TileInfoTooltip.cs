/*
 * Shows a terrain tooltip near the mouse. It fades in after the cursor has rested on the ground
 * for timeToDisplay unscaled seconds, and fades out when the mouse moves, goes over UI, or points
 * near or above the horizon. Each frame while Options.TerrainTooltip is on, Update positions the
 * tooltip in the canvas reference resolution and fills its texts from the tile held by getter.
 * TileToString names the biome and caches the last land name in lastValidBiomeText, which city and
 * ore tiles reuse.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TileInfoTooltip : MonoBehaviour
{
    [SerializeField] float tooltipOffsetX;
    [SerializeField] float tooltipOffsetY;
    [SerializeField] Text tileTypeText;
    [SerializeField] Text tileWaterLevelText;
    [SerializeField] Text tileVegetationLevelText;
    [SerializeField] Text tileResourceText;
    [SerializeField] TileInfoGetter getter;

    /// <summary>
    /// Counts down from timeToDisplay in unscaled time; the tooltip may appear once it reaches
    /// zero.
    /// </summary>
    float displayTimer;
    [SerializeField] float timeToDisplay;

    private bool tooltipEnabled;
    private Animator anim;
    private CanvasGroup cg;
    private CanvasScaler scaler;
    private Vector3 lastSavedPosition;
    private string lastValidBiomeText;

    private void Awake()
    {
        scaler = GetComponentInParent<CanvasScaler>();
        anim = GetComponent<Animator>();
        cg = GetComponent<CanvasGroup>();

        PauseEvent.OnPause += OnPause;
    }

    private void OnDestroy()
    {
        PauseEvent.OnPause -= OnPause;
    }

    void OnPause()
    {
        if (anim)
        {
            anim.StopPlayback();
        }
        
        // Pausing hides the tooltip at once instead of through the fade-out animation.
        InstaTurnOffToolTip();
    }

    public void DisableTooltip()
    {
        // The fade-out trigger is sent only while the tooltip is shown, but the delay timer is
        // reset either way.
        if (tooltipEnabled)
        {
            anim.SetTrigger("FadeOut");
        }
        tooltipEnabled = false;
        displayTimer = timeToDisplay;
    }

    public void InstaTurnOffToolTip()
    {
        if (cg)
        {
            cg.alpha = 0;
        }

        tooltipEnabled = false;
        displayTimer = timeToDisplay;
    }


    private void Update()
    {
        if (Options.TerrainTooltip)
        {
            // A ray direction with y above -0.05 points close to horizontal or upward, so the
            // cursor is taken to be off the ground.
            if (EventSystem.current.IsPointerOverGameObject() || lastSavedPosition != Input.mousePosition || Camera.main.ScreenPointToRay(Input.mousePosition).direction.y > -0.05f)
            {
                DisableTooltip();
            }
            else
            {
                if (displayTimer <= 0 && !tooltipEnabled)
                {
                    anim.SetTrigger("FadeIn");
                    tooltipEnabled = true;
                }
            }

            // The countdown stops once it drops just below zero.
            if (displayTimer >= 0)
            {
                displayTimer -= Time.unscaledDeltaTime;
            }

            (transform as RectTransform).anchoredPosition = new Vector2(Input.mousePosition.x * scaler.referenceResolution.x / Screen.width + tooltipOffsetX, Input.mousePosition.y * scaler.referenceResolution.y / Screen.height + tooltipOffsetY);

            #region informationGathering

            Tile tile = getter.tile;

            // Clears the cached biome, so a later city tile does not reuse a name from an earlier
            // tile.
            if (tile == null)
            {
                lastValidBiomeText = string.Empty;
            }

            // A missing tile is shown as ocean.
            bool belowSea = tile == null || tile.height == Tile.Height.BelowSea;
            string tileType = tile == null ? "Ocean":TileToString(tile);

            #endregion

            tileTypeText.text = tileType;

            if (belowSea)
            {
                tileWaterLevelText.text = "Water: " + "Abundant";
                tileVegetationLevelText.text = "Vegetation: " + "Unkown";
            }

            // The resource line appears only for a non-empty resource string on a land tile.
            if (getter.resourceString != string.Empty && tile != null && getter.tile.height != Tile.Height.BelowSea)
            {
                tileResourceText.gameObject.SetActive(true);
                tileResourceText.text = getter.resourceString;
            }
            else
            {
                tileResourceText.gameObject.SetActive(false);
            }

            // Saved for the next frame's movement check.
            lastSavedPosition = Input.mousePosition;
        }
    }

    /// <summary>
    /// Returns Ocean, River or Lake first. Otherwise, tiles with neither ore nor a city get a name
    /// from their type. A city or ore tile instead reuses the last cached name: after Jungle, a
    /// city tile without ore gives "Jungle, City", and any ore tile gives just "Jungle".
    /// </summary>
    public string TileToString(Tile tile)
    {
        string text = string.Empty;

        bool belowSea = tile.height == Tile.Height.BelowSea;

        if (belowSea)
        {
            text = "Ocean";
            lastValidBiomeText = text;
            return text;
        }

        if (tile.HasFlagAll(Tile.Flag.River)) { text = "River"; lastValidBiomeText = text; return text; }//should only be OR'd with biome as they are still a biome as well
        else if (tile.HasFlagAll(Tile.Flag.Lake)) { text = "Lake"; lastValidBiomeText = text; return text; }
        else
        {
            if (!tile.HasOre() && !tile.IsCity())//this is to fix tiles that are still water but have gotten isForest or other attributes from being a lake, and were left like that
            {
                switch (tile.type)
                {
                    case Tile.Type.FarmExtra: text = "Farm"; break;
                    case Tile.Type.MountainEdge: text = "Mountain"; break;
                    case Tile.Type.Desert: text = "Desert"; break;
                    case Tile.Type.Savannah: text = "Savannah"; break;
                    case Tile.Type.DryJungle: text = "Dry Jungle"; break;
                    case Tile.Type.Jungle: text = "Jungle"; break;
                    case Tile.Type.Coast: text = "Coast"; break;
                    case Tile.Type.CoastSeaEdge: text = "Coast"; break;
                    case Tile.Type.Volcanic: text = "Volcanic"; break;
                    // Types not listed use their enum name as the text.
                    default: text = tile.type.ToString(); break;
                }
                lastValidBiomeText = text;
                return text;
            }
            else
            {
                if (tile != null)
                {
                    if (tile.IsCity()) text = ", City";
                    if (tile.HasOre()) text = string.Empty;
                }
            }

        }

        return lastValidBiomeText + text;
    }
}
