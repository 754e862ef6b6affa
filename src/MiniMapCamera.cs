/*
 * Drives a top-down orthographic minimap. At start it sizes and places its own camera from the
 * island count and island size. Every frame it projects the camera controller's position onto the
 * minimap UI, and when the minimap is pressed it moves the controller to the clicked world point.
 * City markers are UI images kept in a dictionary keyed by city, so they can be destroyed later.
 * WorldToMiniMapSpace and MiniMapToWorldSpace share one conversion: the rect's screen size is its
 * rect size times the canvas local scale, and its bottom-left corner is its position minus half
 * that size, which holds only for a centered pivot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Profiling;

public class MiniMapCamera : MonoBehaviour
{
    [Header("References")]
    [Space(5)]
    [SerializeField] private CameraController _cameraController;
    [SerializeField] private Canvas _canvas;
    [SerializeField] private RectTransform _miniMapRect;
    [SerializeField] private Image _worldCameraImage;
    [SerializeField] private Transform _miniMapParent;
    [SerializeField] private Image _citySymbolPrefab;
    [SerializeField] private CustomGameValues _customGamevalues;

    [Header("Camera settings based on num islands")]
    [Space(5)]
    [SerializeField] private MinMaxInt[] _orthographicSizes = null;
    [SerializeField] private Vector3[] _miniMapCameraPositions = null;

    /// <summary>
    /// Set from outside; Update only moves the camera on a click while this is true.
    /// </summary>
    public bool TouchingMiniMap { get; set; }

    /// <summary>
    /// One symbol per city; AddCitySymbol throws on a city already present, because Dictionary.Add
    /// rejects existing keys.
    /// </summary>
    private Dictionary<City, Image> _citySymbols;
    private Camera _miniMapCamera;

    private void Awake()
    {
        _citySymbols = new Dictionary<City, Image>();
        _miniMapCamera = GetComponent<Camera>();
    }

    private void Start()
    {
        SetupSizeAndPosition();
    }

    private void SetupSizeAndPosition()
    {
        IslandValues island = Values.island;
        int islandCount = island.islandCount;

        int min = _customGamevalues.islandSize.min;
        int max = _customGamevalues.islandSize.max;

        
        // Maps island size to 0..1 within the configured range, clamped; e.g. min 10, max 30 and
        // size 20 give 0.5.
        float islandSizeNormalized =  Mathf.InverseLerp(min, max, island.islandSize);

        // Both arrays are indexed by islandCount - 1, so they need one entry per island count
        // starting at 1; a count of 0 or one past the array length throws.
        int min2 = _orthographicSizes[islandCount - 1].min;
        int max2 = _orthographicSizes[islandCount - 1].max;

        // e.g. a fraction of 0.5 with sizes 40..60 gives the camera a half height of 50 world
        // units.
        _miniMapCamera.orthographicSize = Mathf.Lerp(min2, max2, islandSizeNormalized);
        _miniMapCamera.transform.position = _miniMapCameraPositions[islandCount - 1];
    }

	private void Update ()
	{
        // Recomputed every frame so the view indicator follows the camera while it pans.
        _worldCameraImage.transform.position = WorldToMiniMapSpace(_cameraController.transform.position);	    

        if (TouchingMiniMap && Input.GetMouseButtonDown(0))
        {
            Vector3 worldPos = MiniMapToWorldSpace(Input.mousePosition);
            // Keeps the controller's current height; only the horizontal point comes from the
            // minimap.
            worldPos.y = _cameraController.transform.position.y;
            _cameraController.SetPosition(worldPos);
        }
	}
	
    public void AddCitySymbol(City city)
    {
        Image symbol = Instantiate<Image>(_citySymbolPrefab, _miniMapParent);
        // The symbol is placed once, so it does not follow a city that moves afterwards.
        symbol.transform.position = WorldToMiniMapSpace(city.transform.position);
        _citySymbols.Add(city, symbol);
    }

    public void RemoveCitySymbol(City city)
    {
        if (_citySymbols.ContainsKey(city))
        {
            // Destroys the image object before dropping the entry; a city that was never added is
            // ignored.
            Destroy(_citySymbols[city].gameObject);
            _citySymbols.Remove(city);
        }
    }

    private Vector3 MiniMapToWorldSpace(Vector3 pixelPosition)
    {
        Vector3 worldPosition = new Vector3(0f, 0f, 0f);
        // Makes the pixel position relative to the minimap's bottom-left corner in screen pixels.
        pixelPosition.x -= _miniMapRect.position.x - _miniMapRect.rect.width * _canvas.transform.localScale.x * 0.5f;
        pixelPosition.y -= _miniMapRect.position.y - _miniMapRect.rect.height * _canvas.transform.localScale.y * 0.5f;
        // Gives 0 at the left edge and 1 at the right; Mathf.Lerp below clamps, so a point past an
        // edge maps to that edge.
        float xFraction = pixelPosition.x / (_miniMapRect.rect.width * _canvas.transform.localScale.x);
        float yFraction = pixelPosition.y / (_miniMapRect.rect.height * _canvas.transform.localScale.y);
        // orthographicSize is used as the half extent on both axes, which treats the minimap view
        // as square; e.g. size 50 with xFraction 0.75 gives x = +25 from the camera.
        float distance = _miniMapCamera.orthographicSize;
        float x = Mathf.Lerp(-distance, distance, xFraction);
        float z = Mathf.Lerp(-distance, distance, yFraction);
        worldPosition.x = transform.position.x + x;
        worldPosition.y = 0;
        // Screen y on the minimap becomes world z, offset from this camera's own position.
        worldPosition.z = transform.position.z + z;
        return worldPosition;
    }

    private Vector3 WorldToMiniMapSpace(Vector3 worldPos)
    {
        Vector3 pixelPosition = new Vector3(0f, 0f, 0f);
        // Viewport coordinates run 0..1 across the minimap camera's view, so they scale directly
        // to the rect's on-screen size.
        Vector3 viewportPosition = _miniMapCamera.WorldToViewportPoint(worldPos);
        float left = _miniMapRect.position.x - _miniMapRect.rect.width * _canvas.transform.localScale.x * 0.5f;
        float bottom = _miniMapRect.position.y - _miniMapRect.rect.height * _canvas.transform.localScale.y * 0.5f;
        // e.g. left 20, width 200 at scale 1 and viewport x 0.25 give pixel x 70.
        pixelPosition.x = left + _miniMapRect.rect.width * _canvas.transform.localScale.x * viewportPosition.x;
        pixelPosition.y = bottom + _miniMapRect.rect.height * _canvas.transform.localScale.y * viewportPosition.y;
        return pixelPosition;
    }
}
