/*
 * Builds and runs the tech-tree window. On the first tech tree event, Initialize fills in the
 * point counter and bonus descriptions. TreeUI then creates one panel per tree, one layout row per
 * node index and one item per tech, and SpawnConnectionLines draws lines between consecutive rows
 * once layouts have been rebuilt. Each not-yet-unlocked item gets closures on the tree's unlock
 * event and on point changes; these update interactivity, grey material and highlights, and
 * unsubscribe once the tree has moved past that row. Cleanup delegates gather in onDestroy, and
 * highlights are tracked per tree so they can be cleared together.
 */
using System.Collections.Generic;
using System.Linq;
using Smooth.Pools;
using UnityEngine;
using UnityEngine.UI;

public class TechTreeManagerUI : MonoBehaviour {

	#region Serialized Fields
	[SerializeField]
	FullscreenWindowManager fullscreenWindowManager;
	public TechTreeManager techTree;

	[SerializeField]
	private GameObject windowParent;


	[Header("Tech Tree")]
    public RectTransform treeScrollViewContent;

	public GameObject treeUIPrefab;
	public GameObject treeNodeLayoutParentPrefab;
	public GameObject treeNodeWordItemUISpacing;
	public TechUI treeNodeWordItemUIPrefab;

	public TechUI treeNodeMinorInsigthItemUIPrefab;
	public TechUI treeNodeMajorInsightItemUIPrefab;
	public Dialog unlockTechDialog;


	[Header("Lines")]
	[SerializeField]
	Color standardLineColor = Color.white;

	[SerializeField]
	Color unlockedLineColor = Color.white;

	[SerializeField]
	float lineWidth = 15;

	[SerializeField]
	private float heightAdjust = 10f;

	[SerializeField]
	private GameObject linePrefab;

	#region Bonuses
	[Header("Bonuses")]
	[SerializeField]
	private GameObject activeBonusItemPrefab;

    [SerializeField]
    private GameObject noMajor;

	[SerializeField]
	private GameObject noMinor;

	public Transform bonusLayoutContent;
	#endregion bonuses

	[Space]
	public Text techPoints;

	public TechUIOverlay techUIOverlayWord;
	public TechUIOverlay techUIOverlayInsightMinor;
	public TechUIOverlay techUIOverlayInsightMajor;
	public Material greyscaleMaterial;


	#region Info Page
	[Header("Info Page")]
	[SerializeField]
	private Button _infoButton;
	[SerializeField]
	private string _infoPageName;
	#endregion

	#region DEBUG
	[Header("DEBUG")]
	public GameObject addPointButton;

	#endregion

	#endregion
	/// <summary>
	/// Every tech item created by TreeUI, in creation order. GetUIOfTech and
	/// GetTechUIMeetingCondition search it linearly.
	/// </summary>
	List<TechUI> techNodes = new List<TechUI>();

    /// <summary>
    /// Bonus descriptions keyed by bonus ID, merged from all trees. If two trees describe the same
    /// ID, the first tree's entry is kept.
    /// </summary>
    Dictionary<TechTree.TechBonusID, TechTree.BonusDescription> bonusDescriptions;

	/// <summary>
	/// Index of the tree whose lines are being drawn. It pairs each tree with its panel by order,
	/// and it lets CreateLine skip the first tree when picking the tutorial line.
	/// </summary>
	int treeGenerationIndex = 0;

	/// <summary>
	/// Set when the first qualifying line is registered as the tutorial target. It is never reset,
	/// so only one line is ever chosen.
	/// </summary>
	bool suitableTutorialLineFound;

	/// <summary>
	/// Chain of cleanup delegates run from OnDestroy. Each tech item adds one, and the current
	/// chain is also handed to each active bonus entry.
	/// </summary>
	System.Action onDestroy;

    private void Awake()
    {
        // Declared before assignment so the handler can call its own disposer. Initialize
        // therefore runs on the first tech tree event only, and later events are ignored.
        EventManager.Disposer eventDisposer = null;
        eventDisposer = EventManager.Subscribe<GameEvents.TechTreeEvent>((e) =>
        {
            Initialize();
            eventDisposer();
        });
        addPointButton.gameObject.SetActive(false);

        _infoButton.onClick.AddListener(() => InformationPanel.instance.OpenPage(_infoPageName));
    }

	void OnDestroy()
	{
		_infoButton.onClick.RemoveAllListeners();
		// Runs every per-item dispose delegate. Each one removes itself from the chain while
		// running, but the others still run because a multicast call uses the invocation list as
		// it was when called.
		onDestroy.SafeInvoke();
	}

	void Initialize()
	{
        // The first child is switched on while the tree is built and measured, then switched off
        // again at the end, so layout sizes are computed on active objects.
        transform.GetChild(0).gameObject.SetActive(true);
		techPoints.text = techTree.TechPoints.Value.value.ToString();

		// The label follows every later change. This handler is never removed.
		techTree.TechPoints.OnValueChanged += (p) => techPoints.text = p.value.ToString();

		bonusDescriptions = new Dictionary<TechTree.TechBonusID, TechTree.BonusDescription>();

		foreach(var tree in techTree.TechTrees)
		{
			tree.bonusDescriptions.ForEach(b => 
            {
                if(!bonusDescriptions.ContainsKey(b.bonus))
                    bonusDescriptions.Add(b.bonus, b);
            });
		}

		TechBonus.Instance.OnActiveBonusAdded += BonusUI;

		TreeUI();

        //Calc sizeDelta of contentSize
        float widthWords = (treeScrollViewContent.GetChild(0).GetChild(0).transform as RectTransform).sizeDelta.x;
        float widthInsights = (treeScrollViewContent.GetChild(1).GetChild(0).transform as RectTransform).sizeDelta.x;
        float maxWidth = widthWords >= widthInsights ? widthWords : widthInsights;

        treeScrollViewContent.sizeDelta = new Vector2(maxWidth, treeScrollViewContent.sizeDelta.y);

        transform.GetChild(0).gameObject.SetActive(false);
	}

	/// <summary>
	/// Opening sets the tutorial flag and reports to the fullscreen manager. Closing clears the
	/// flag, hides any pending unlock confirmation and reports the close.
	/// </summary>
	public void OpenWindow(bool open)
	{
		windowParent.SetActive(open);

		if (open)
		{
			TutorialFlags.Set(TutorialFlags.Flag.BookOfLearningShown);
            fullscreenWindowManager.OnWindowOpened(gameObject);
		}
		else
		{
			TutorialFlags.Clear(TutorialFlags.Flag.BookOfLearningShown);
            unlockTechDialog.ClearAndHide();
            fullscreenWindowManager.OnWindowClosed(gameObject);
		}
	}

	public void ToggleWindowOpen()
	{
		OpenWindow(!windowParent.activeSelf);
	}

	/// <summary>
	/// The order of steps matters. All panels and items are created first, then canvases and
	/// layouts are forced to rebuild so item positions are final. Lines are drawn from those world
	/// positions, and only after that are unlocked techs coloured, because SetUnlockedOnLoad
	/// recolours the lines CreateLine registered on each item.
	/// </summary>
	void TreeUI()
	{
        // Pooled list of panels in tree order. The line pass uses it to pair each tree with its
        // panel, and it goes back to the pool at the end.
        List<GameObject> treeUIs = ListPool<GameObject>.Instance.Borrow();

        foreach (var tree in techTree.TechTrees)
		{
			GameObject treeUI = GameObject.Instantiate(treeUIPrefab, treeScrollViewContent);
            treeUIs.Add(treeUI);
			// Dictionary.Add throws if the same tree appears twice in TechTrees.
			treeHighlights.Add(tree, new List<GameObject>());

			// One layout row per node index. Rows go under the panel's first child, which later
			// also holds the lines.
			foreach (int i in Enumerable.Range(0, tree.IndexCount))
			{
				var layout = tree.techNodes[i];

				var layoutObj = GameObject.Instantiate(treeNodeLayoutParentPrefab, treeUI.transform.GetChild(0));

				//Init
				foreach (var tech in layout.techs)
				{
					var techItem = GameObject.Instantiate(GetItemPrefab(tech), layoutObj.transform);

					// Shared by both closures below, so a value written by one is seen by the
					// other.
					bool isAffordable = techTree.TechPoints.Value > 0;			

					// Each item gets its own copy of the greyscale material, applied while the
					// tech is not unlockable and destroyed by the item's dispose delegate.
					Material greyMaterial = new Material(greyscaleMaterial);

					Material mat = tech.IsUnlockable ? null : greyMaterial;

					techItem.SetMaterial(mat);

					// Delegate is stored for disposal once the tech is unlocked
					System.Action<TechTree.Points> affordable = (p) =>
					{
						isAffordable = techTree.TechPoints.Value > 0;

						techItem.unlockButton.interactable = tech.IsUnlockable && isAffordable;

						if (tech.IsUnlockable && isAffordable)
							HighlightInsight(techItem.backgroundImage.gameObject, tree);

						mat = tech.IsUnlockable ? null : greyMaterial;
						techItem.SetMaterial(mat);
					};

					if (!tech.IsUnlocked)
					{
						System.Action<TechTree.Tech> onTechUnlocked = null;

						// Runs for every unlock in this tree. For this tech, it disables the
						// button, removes the grey material, and colours the incoming lines. It
						// then clears highlights in this tree if points remain, or in every tree
						// if none remain, plays the sound and sets tutorial flags. For any other
						// tech, it refreshes this item's button and highlight.
						onTechUnlocked = t =>
						{
							if (t == tech)
							{
								techItem.unlockButton.enabled = false;
								techItem.SetMaterial(null);
                                techItem.SetFromLineColor(unlockedLineColor, t.GetUnlockedParent);

                                isAffordable = techTree.TechPoints.Value > 0;

                                if (isAffordable)
                                    RemoveAllHighlightsByTree(tree);
                                else
                                    RemoveAllHighlightsInAllTrees();

                                SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.bookOfLearningSpend, 1);
								if (t.bonus.IsMonument())
								{
									TutorialFlags.Set(TutorialFlags.Flag.MonumentUnlocked);
								}
								else if (t.word == Word.Ocean)
								{
									TutorialFlags.Set(TutorialFlags.Flag.OceanWordUnlocked);
								}
							}
							else
							{
								techItem.unlockButton.interactable = tech.IsUnlockable && isAffordable;
								if(tech.IsUnlockable && isAffordable)
									HighlightInsight(techItem.backgroundImage.gameObject, tree);
							}
							// Unregister delegate for disposal
							if (tree.CurrentNodeIndex > i || tree.IndexCount == tree.CurrentNodeIndex)
							{
								tree.OnTechUnlocked -= onTechUnlocked;
								techTree.TechPoints.OnValueChanged -= affordable;
							}
							techTree.UpdateTechTreeNotifier();
						};

						tree.OnTechUnlocked += onTechUnlocked;
						techTree.TechPoints.OnValueChanged += affordable;

						// The button asks for confirmation first. The tech is unlocked only when
						// the dialog's confirm action runs.
						techItem.unlockButton.onClick.AddListener(() =>
						unlockTechDialog.Show(
							LocalizationUtility.GetTextValue("DIALOG_UNLOCKTECH"), 
							() => {
								tree.UnlockTech(tech);
							}));

						techItem.unlockButton.interactable = tech.IsUnlockable && isAffordable;
					}

					if(tech.IsUnlocked)
					{
						// Already unlocked techs get no handlers; their bonus is applied on load
						// instead.
						techTree.AddBonusOnLoad(tech);
					}

					techItem.SetData(tech);
					// Delegate is stored for disposal later

					System.Action dispose = null;
					System.Action onExit = null;
					// SetOverlayEnter is a method group and can be removed directly. The exit
					// lambda is kept in onExit so the same instance can be removed later.
					techItem.onEnter += SetOverlayEnter;
					techItem.onExit += (onExit = () => SetOverlayExit(techItem));

					// Removes both overlay handlers, takes itself out of the chain and destroys
					// this item's grey material.
					onDestroy += dispose = () =>{
						techItem.onEnter -= SetOverlayEnter;
						techItem.onExit -= onExit;

						onDestroy -= dispose;

						GameObject.Destroy(greyMaterial);
						greyMaterial = null;
					};

					techNodes.Add(techItem);


                    // Initial highlight for techs that are unlockable while points are available
                    // at build time.
                    if (tech.IsUnlockable && isAffordable)
                        HighlightInsight(techItem.backgroundImage.gameObject, tree);
				}

				//add spacing obj between insights
                if(layout.techs.Length == 2)
                {
                    GameObject spacingObj = GameObject.Instantiate(treeNodeWordItemUISpacing, layoutObj.transform);
                    spacingObj.transform.SetSiblingIndex(1);
                }
			}

            // Forces the layout groups to size this panel's rows so the panel can take their
            // width.
            Canvas.ForceUpdateCanvases();

            // Apply width to SV-Content
            RectTransform rtContent = (RectTransform)treeUI.transform;
            RectTransform rtLayout = (RectTransform)rtContent.GetChild(0).transform;
            rtContent.sizeDelta = new Vector2(rtLayout.sizeDelta.x, rtContent.sizeDelta.y);
        }

        // Rebuilds the whole window layout so item world positions are final before lines are
        // placed from them.
        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)transform);

		treeGenerationIndex = 0;


        foreach (var tree in techTree.TechTrees)
		{
            GameObject treeUI = treeUIs[treeGenerationIndex];
    		SpawnConnectionLines(treeUI, tree);
			treeGenerationIndex++;
		}

		foreach (var techItem in techNodes)
		{
			if (techItem.Tech.IsUnlocked)
				SetUnlockedOnLoad(techItem);
		}

        ListPool<GameObject>.Instance.Release(treeUIs);
	}

	void SetUnlockedOnLoad(TechUI techItem)
	{
		techItem.unlockButton.enabled = false;
		techItem.SetMaterial(null);
		techItem.SetFromLineColor(unlockedLineColor, techItem.Tech.GetUnlockedParent);
	}

    /// <summary>
    /// Connects each tech to its children in the next row. When rows differ in size, the line bends
    /// at a corner. A larger parent row gives a horizontal run at the parent's height, then a
    /// vertical end into the child. A larger child row gives a vertical run at the parent's x, then
    /// a horizontal run into the child. Rows of equal size get a single straight line.
    /// </summary>
    void SpawnConnectionLines(GameObject treeUI, TechTree.Tree tree)
	{
        Transform trans = treeUI.transform.GetChild(0);

		//Create linesParent obj and push to back
		GameObject linesParent = new GameObject("Tech Lines");
        linesParent.transform.SetParent(trans);
		// Made first sibling so the lines render behind the tech items drawn after them.
		linesParent.transform.SetAsFirstSibling();
		linesParent.transform.ResetScaleAndLocalPosition();

		//dependsOnThis tech           ---->    After this tech
		//(dependsOnThis.children = this tech)   (after.parents = this tech)

		Transform linesParentTransform = linesParent.transform;//anticipate scaling factor between worldpos in treeview and obj creation
        // The root canvas scale converts between world distances and canvas units when placing and
        // sizing lines.
        Canvas treeCanvas = trans.GetComponentInChildren<Graphic>().canvas.rootCanvas;
        var canvasScale = treeCanvas.transform.localScale.x;

		// Pairs each row with the next one, so the last row only receives lines.
		for (var layoutIndex = 0; layoutIndex < tree.techNodes.Count - 1; layoutIndex++)
		{
			var parentLayout = tree.techNodes[layoutIndex];
			var childLayout = tree.techNodes[layoutIndex + 1];

			// Loop through techs of the layout
			foreach (var parentTech in parentLayout.techs)
			{
				var parent = GetUIOfTech(parentTech);

				int parentChildrenCount = parentLayout.techs.Length;
				int childParentsCount = childLayout.techs.Length;

				bool parentLayoutIsBiggest = parentChildrenCount > childParentsCount;
				bool childLayoutIsBiggest = !parentLayoutIsBiggest && childParentsCount > parentChildrenCount;

				var parentChildTechs = parentTech.children;

				// Loop through child techs of the parent
				foreach (var childTech in parentChildTechs)
				{
					var child = GetUIOfTech(childTech);

					// Lines start at the parent's offset point and end 7.5 world units left of the
					// child's icon.
					Vector3 fromPos = parent.transform.position + new Vector3(parent.FromOffset, 0);
					Vector3 toPos = child.iconImage.transform.position + new Vector3(-7.5f, 0);

                   //Each tech is not on the same height 
                    bool needAdaption = Mathf.Abs(fromPos.y - toPos.y) > 5;
                    bool upToDown = toPos.y < fromPos.y;

                    if (needAdaption)
                    {
                        //calc heightadjust & exclude nonheightadjustable technodes
                        Vector3 heightAdjust = new Vector3(0, upToDown ? this.heightAdjust : -this.heightAdjust);

                        if (parentLayoutIsBiggest)
                        {
                            bool collision = parentTech == parentLayout.techs.First() ||
                                                       parentTech == parentLayout.techs.Last();

                            if (!collision)
                            {
                                toPos -= heightAdjust;
                                fromPos -= heightAdjust;
                            }
                        }
                        else if (childLayoutIsBiggest)
                        {
                            bool collision = childTech == childLayout.techs.First() ||
                                                       childTech == childLayout.techs.Last();

                            if (!collision)
                            {
                                toPos += heightAdjust;
                                fromPos += heightAdjust;
                            }
                        }
                    }

					if (parentLayoutIsBiggest)
					{
                        bool needHeadAdaption = Mathf.Abs(fromPos.y - toPos.y) > 5;

                        //Create vertical head of the line when needAdaption is true
						Vector3 newFrom = fromPos;
                        Vector3 newTo = new Vector3(toPos.x, newFrom.y);

						CreateLine(parent, child, newFrom, newTo, linesParentTransform, canvasScale);

						if (needHeadAdaption)
                        {
							newFrom = newTo;
							// The vertical end uses half spacing, which also makes it a candidate
							// for the tutorial target.
							CreateLine(parent, child, newFrom, toPos, linesParentTransform, canvasScale, true);
						}
					}
					else if (childLayoutIsBiggest)
					{
                        bool needHeadAdaption = Mathf.Abs(fromPos.y - toPos.y) > 5;

						Vector3 newFrom = fromPos;
						Vector3 newTo = toPos;

                        if(needHeadAdaption)
						{
                            //Create vertical head of the line when needed
                            newTo = new Vector3(fromPos.x, toPos.y);

                            CreateLine(parent, child, newFrom, newTo, linesParentTransform, canvasScale);
                        }

                        if (needHeadAdaption)
						{
                            //Create vertical tail of the line when needed
							newFrom = newTo;
						}

						newTo = new Vector3(toPos.x, newFrom.y);
						// The horizontal run gets half spacing only when a vertical run was drawn
						// before it.
						CreateLine(parent, child, newFrom, newTo, linesParentTransform, canvasScale, needHeadAdaption);
					}
					else
					{
						CreateLine(parent, child, fromPos, toPos, linesParentTransform, canvasScale);
					}
				}
			}
		}
	}

    /// <summary>
    /// Spawns one straight segment, tags it with the parent tech and registers it on the target
    /// item so it can be recoloured later. The segment is sized only along whichever axis has the
    /// larger extent; the other extent is ignored.
    /// </summary>
    void CreateLine(TechUI fromUI, TechUI toUI, Vector3 fromPos, Vector3 toPos, Transform parent, float scaleCorrection, bool addHalfSpacing = false)
	{
		var techLine = PrefabHelper.Spawn<TechLine>(linePrefab, parent);

		techLine.SetParentTech(fromUI.Tech);
		techLine.SetLineColor(standardLineColor);

		toUI.AddFromLine(techLine);


		bool horizontalLine = Mathf.Abs(fromPos.x - toPos.x) > Mathf.Abs(fromPos.y - toPos.y);
		// Ends are swapped when from lies past to on the main axis. This keeps the length below
		// from being negative, and the line always grows from its left or bottom end.
		bool negativeSign = horizontalLine ? fromPos.x > toPos.x : fromPos.y > toPos.y;

		//Make sure lines are not drawn too long (in vertical and horizontal direction)
		if (negativeSign)
		{
			Vector3 tempTo = fromPos;
			fromPos = toPos;
			toPos = tempTo;
		}

		if (addHalfSpacing)
		{
			//correct length of lines when multiple lines (fromTech) merge into one line (toTech)

			float spaceInset = lineWidth * 0.5f;
			Vector3 spaceInsetVector = new Vector3(horizontalLine ? -spaceInset : 0, horizontalLine ? 0 : -spaceInset);

			//need to evaluate relation between world space and canvas
			spaceInsetVector *= scaleCorrection;

			//correct start postion of line
			if (negativeSign)
			{
				fromPos -= spaceInsetVector;
				toPos -= spaceInsetVector;
			}
			else
			{
				fromPos += spaceInsetVector;
				toPos += spaceInsetVector;
			}

			// The first half-spaced segment outside the first tree becomes the tutorial arrow
			// target.
			if(!suitableTutorialLineFound && treeGenerationIndex != 0)
			{//Set tutorial line (for arrow animation)
                DynamicTargetFinder.instance.SetTarget(DynamicTargetFinder.DynamicTarget.SuitableTechLine, techLine.gameObject);
				suitableTutorialLineFound = true;
			}
		}

		//Pivot left center for horizontalLine
		//Pivot up center for vertical line

		var rect = techLine.transform as RectTransform;

		// Pivot (0, 0.5) is the left middle of a horizontal line, and (0.5, 0) is the bottom
		// middle of a vertical one. This matches fromPos being the lower end after the swap.
		rect.pivot = new Vector2(horizontalLine ? 0 : 0.5f, horizontalLine ? 0.5f : 0);
		rect.position = fromPos;

        float laneSize = horizontalLine ? toPos.x - fromPos.x : toPos.y - fromPos.y; //just length of the line
        // With a canvas scale of 0.5, a world distance of 100 gives a size of 200.
        laneSize /= scaleCorrection; // correct length when canvas is scaled
		rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, horizontalLine ? laneSize : lineWidth);
		rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, horizontalLine ? lineWidth : laneSize);
	}

	/// <summary>
	/// Linear search over techNodes; returns null if the tech has no item.
	/// </summary>
	TechUI GetUIOfTech(TechTree.Tech tech)
	{
		foreach (var techItem in techNodes)
		{
			if (techItem.Tech == tech)
				return techItem;
		}

		return null;
	}

	/// <summary>
	/// Called for each active bonus added. A major bonus hides the no-major placeholder and moves
	/// its entry to one position before the no-minor placeholder; e.g. noMinor at index 4 puts the
	/// entry at 3. A minor bonus hides the no-minor placeholder and keeps its spawned position.
	/// </summary>
	void BonusUI(TechTree.TechBonusID techBonus, float value)
	{
        var activeUIInstance = PrefabHelper.Spawn<TechTree.ActiveInsightUI>(activeBonusItemPrefab, bonusLayoutContent);

        //Set position to correct element (that no empty-element is visible)
        if (TechTreeUIValues.GetTechType(techBonus) == TechUI.TechType.InsightMajor)
        {
            noMajor.SetActive(false);
            int index = noMinor.transform.GetSiblingIndex() - 1;
            activeUIInstance.transform.SetSiblingIndex(index);
        }
        else
        {
            noMinor.SetActive(false);
        }

		// The indexer throws if the bonus ID has no description in any tree. The value is scaled
		// by 100 before formatting, so 0.15 is shown as 15.
		var bonusDesc = bonusDescriptions[techBonus];
		activeUIInstance.Set(techBonus, bonusDesc.name.InsertWhitespaceBeforeUpper(), string.Format(bonusDesc.descriptionText, value * 100), value, onDestroy);
	}


	/// <summary>
	/// Routes hover to the overlay that matches the item type; any other type does nothing.
	/// </summary>
	void SetOverlayEnter(TechUI techUI)
	{
		switch (techUI.Type)
		{
			case TechUI.TechType.Word:
				techUIOverlayWord.OnTechEntered(techUI);
				break;

			case TechUI.TechType.InsightMinor:
				techUIOverlayInsightMinor.OnTechEntered(techUI);
				break;

			case TechUI.TechType.InsightMajor:
				techUIOverlayInsightMajor.OnTechEntered(techUI);
				break;
		}
	}

	void SetOverlayExit(TechUI techUI)
	{
		switch (techUI.Type)
		{
			case TechUI.TechType.Word:
				techUIOverlayWord.OnTechExited();
				break;

			case TechUI.TechType.InsightMinor:
				techUIOverlayInsightMinor.OnTechExited();
				break;

			case TechUI.TechType.InsightMajor:
				techUIOverlayInsightMajor.OnTechExited();
				break;
		}
	}

	/// <summary>
	/// Prefab chosen by tech type; returns null for any type other than the three handled.
	/// </summary>
	TechUI GetItemPrefab(TechTree.Tech tech)
	{
		switch (TechTreeUIValues.GetTechType(tech))
		{
			case TechUI.TechType.Word:
				return treeNodeWordItemUIPrefab;

			case TechUI.TechType.InsightMinor:
				return treeNodeMinorInsigthItemUIPrefab;

			case TechUI.TechType.InsightMajor:
				return treeNodeMajorInsightItemUIPrefab;
		}

		return null;
	}


    /// <summary>
    /// Returns the first match in creation order, or logs an error and returns null.
    /// </summary>
    public TechUI GetTechUIMeetingCondition(System.Predicate<TechTree.Tech> predicate)
    {
        foreach (var techUI in techNodes)
            if (predicate(techUI.Tech))
                return techUI;

        Debug.LogError("Could not find a tech meeting requirement.");
        return null;
    }

	/// <summary>
	/// Highlights the object and records it under its tree. There is no duplicate check, so
	/// repeated calls add repeated entries.
	/// </summary>
	void HighlightInsight(GameObject insight, TechTree.Tree tree){
		List<GameObject> highlightedTechs = treeHighlights[tree];
		ObjectHighlighter.GetInstance().HighlightObject(insight,true);
		highlightedTechs.Add(insight);
	}

	/// <summary>
	/// Turns off each recorded highlight of this tree and empties its list. Other trees are left as
	/// they are.
	/// </summary>
	void RemoveAllHighlightsByTree(TechTree.Tree tree){
		List<GameObject> highlightedTechs = treeHighlights[tree];

		foreach(GameObject tech in highlightedTechs){

			ObjectHighlighter.GetInstance().HighlightObject(tech,false);
		}

		highlightedTechs.Clear();
	}

	void RemoveAllHighlightsInAllTrees(){

		foreach(var pair in treeHighlights){
			List<GameObject> highlightedTechs = pair.Value;

			foreach(GameObject tech in highlightedTechs){

				ObjectHighlighter.GetInstance().HighlightObject(tech,false);
			}

			highlightedTechs.Clear();
		}
	}

	/// <summary>
	/// One highlight list per tree, created in TreeUI. Looking up a tree that was not built there
	/// throws.
	/// </summary>
	Dictionary<TechTree.Tree, List<GameObject>> treeHighlights = new Dictionary<TechTree.Tree, List<GameObject>>();
}
