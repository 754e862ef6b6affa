/*
 * Binds an options panel's widgets to the static Options store. Load copies stored values into
 * whichever widgets are assigned, Save writes widget values back and persists them once, and
 * ResetToDefault writes fixed defaults into Options and then calls Load so the widgets show them.
 * Each setting is read or written only when its widget reference is set, so a panel can expose any
 * subset. Apply buttons are disabled by Load and Save and enabled by SetDirty. A changed
 * resolution opens a 15-second confirmation dialog, and OnDisable restores mixer volumes and UI
 * scale from stored Options.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

using SmartLocalization;
using System.Linq;

public class OptionsBehavior : MonoBehaviour
{
    /// <summary>
    /// Interactable only while edits are unsaved: Load and Save disable every entry, SetDirty
    /// enables them all.
    /// </summary>
    [SerializeField] Button[] applyButtons;

    [Header("Graphics")]
    [SerializeField] UI.ComboBox qualityGO;
    [SerializeField] UI.ComboBox resolutionGO;
    [SerializeField] Toggle fullscreenGO;
    [SerializeField] Toggle vsyncGO;
    [SerializeField] Toggle antialiasGO;

    [Space]
    [SerializeField] Dialog confirmResolutionDialog;

    [Header("Gameplay")]
    [SerializeField] UI.ComboBox languageGO;
    [SerializeField] Toggle tooltipsGO;
    [SerializeField] Toggle tutorialGO;
    [SerializeField] Toggle playintroGO;
    [SerializeField] Toggle invertedMouseDragGO;
    [SerializeField] Toggle symbolSubtitlesGO;
    [SerializeField] Toggle creationHelperGO;
    [SerializeField] Toggle cmdTabletTooltipGO;
    [SerializeField] Toggle terrainTooltipGO;
    [SerializeField] Slider mouseDragSpeedGO;
    [SerializeField] Slider zoomSpeedGO;
    [SerializeField] Slider uiScaleGO;
    [SerializeField] UI.ComboBox keyboardGO;
    [SerializeField] Toggle bulletinCityGO;
    [SerializeField] Toggle bulletinFollowerGO;
    [SerializeField] Toggle bulletinNatureGO;
    [SerializeField] Toggle bulletinCommandmentGO;
    [SerializeField] Toggle bulletinProjectGO;

    /// <summary>
    /// Its active state follows Options.CreationHelper whenever creationHelperGO is assigned, in
    /// Load, Save and ResetToDefault, so both references must be set together.
    /// </summary>
    [SerializeField] GameObject creationHelper;
    [SerializeField] BulletinBoard bulletinBoard;

    [Header("Sound")]
    [SerializeField] AudioMixer mixer;
    /// <summary>
    /// Names of exposed AudioMixer parameters that the volume setters pass to SetFloat.
    /// </summary>
    [SerializeField] string masterVolumeName;
    [SerializeField] string musicVolumeName;
    [SerializeField] string effectsVolumeName;
    [SerializeField] Slider soundMasterGO;
    [SerializeField] Slider soundMusicGO;
    [SerializeField] Slider soundEffectsGO;

    [Header("Twitch")]
    [SerializeField] InputField pollDuration;
    [SerializeField] Toggle subVote;
    [SerializeField] InputField subVoteWeight;
    [SerializeField] Toggle voteMessages;
    [SerializeField] Toggle heavyMessages;
    [SerializeField] Toggle lightMessages;
    [SerializeField] UI.ComboBox cityMessagesState;

    /// <summary>
    /// Write-only: converts a normalized 0..1 value with AudioVolume.NormalizedToReal and sets it
    /// on the mixer without touching Options, so it changes what is heard without storing it.
    /// </summary>
    public float soundMaster
    {
        set { mixer.SetFloat(masterVolumeName, AudioVolume.NormalizedToReal(value)); }
    }
    public float soundMusic
    {
        set { mixer.SetFloat(musicVolumeName, AudioVolume.NormalizedToReal(value)); }
    }
    public float soundEffects
    {
        set { mixer.SetFloat(effectsVolumeName, AudioVolume.NormalizedToReal(value)); }
    }

    void OnEnable()
    {
        Load();
    }

    /// <summary>
    /// Puts the mixer volumes and UI scale back to the stored Options values, so any change applied
    /// to the mixer or scale without Save is undone when the panel closes.
    /// </summary>
    void OnDisable()
    {  
        if (soundMasterGO != null)
        {
            soundMaster = Options.SoundMaster;
        }
        if (soundMusicGO != null)
        {
            soundMusic = Options.SoundMusic;
        }
        if (soundEffectsGO != null)
        {
            soundEffects = Options.SoundEffects;
        }

        if (uiScaleGO != null)
        {
            uiScaleGO.value = Options.UIScale;
            CanvasScale.UpdateScaleToAll(Options.UIScale);
            // Maps the slider range 0.35..0.75 onto 0..1: the default 0.63125 gives (0.63125 -
            // 0.35) / 0.4 = 0.703125.
            UIScalerMinMax.UpdateScaleToAll((Options.UIScale - 0.35f) / 0.4f);
        }
    }

    public void Load()
    {
        if (qualityGO) { qualityGO.value = Options.Quality; }
        // The stored Resolution is turned into an index into Screen.resolutions; if nothing
        // matches, index 0 is shown.
        if (resolutionGO) { resolutionGO.value = GetResolutionIndex(Options.Resolution); }
        if (fullscreenGO) { fullscreenGO.isOn = Options.Fullscreen; }
        if (vsyncGO) { vsyncGO.isOn = Options.VSync; }
        if (antialiasGO) { antialiasGO.isOn = Options.Antialias; }
        if (languageGO) { languageGO.value = GetLanguageIndex(Options.Language); }
        if (tooltipsGO) { tooltipsGO.isOn = Options.Tooltips; }
        if (tutorialGO) { tutorialGO.isOn = Options.Tutorial; }
        if (playintroGO) { playintroGO.isOn = Options.PlayIntro; }
        if (invertedMouseDragGO) { invertedMouseDragGO.isOn = Options.InvertedMouseDrag; }
        if (symbolSubtitlesGO) { symbolSubtitlesGO.isOn = Options.SymbolSubtitles; }
        if (creationHelperGO)
        {
            creationHelperGO.isOn = Options.CreationHelper;
            creationHelper.SetActive(Options.CreationHelper);
        }
        if (cmdTabletTooltipGO) { cmdTabletTooltipGO.isOn = Options.CmdTabletTooltip; }
        if (terrainTooltipGO) { terrainTooltipGO.isOn = Options.TerrainTooltip; }
        if (mouseDragSpeedGO)
        {
            // The range is set before the value because a Slider clamps its value to the current
            // range; under the default 0..1 range a stored 200 would become 1.
            float v = Options.MouseDragSpeed;

            mouseDragSpeedGO.minValue = 20.0f;
            mouseDragSpeedGO.maxValue = 400.0f;

            mouseDragSpeedGO.value = v;
        }
        if (zoomSpeedGO)
        {
            float v = Options.ZoomSpeed;

            zoomSpeedGO.minValue = 100.0f;
            zoomSpeedGO.maxValue = 3000.0f;

            zoomSpeedGO.value = v;
        }

        if (keyboardGO) { keyboardGO.value = Options.Keyboard; }

        if (uiScaleGO)
        {
            float v = Options.UIScale;

            // Same 0.35..0.75 range that OnDisable maps onto 0..1 for UIScalerMinMax.
            uiScaleGO.minValue = 0.35f;
            uiScaleGO.maxValue = 0.75f;

            uiScaleGO.value = v;
        }

        if (soundMasterGO)
        {
            float v = Options.SoundMaster;

            soundMasterGO.minValue = 0.0f;
            soundMasterGO.maxValue = 1.0f;

            soundMasterGO.value = v;
        }
        if (soundMusicGO)
        {
            float v = Options.SoundMusic;

            soundMusicGO.minValue = 0.0f;
            soundMusicGO.maxValue = 1.0f;

            soundMusicGO.value = v;
        }
        if (soundEffectsGO)
        {
            float v = Options.SoundEffects;

            soundEffectsGO.minValue = 0.0f;
            soundEffectsGO.maxValue = 1.0f;

            soundEffectsGO.value = v;
        }

        if (bulletinCityGO) { bulletinCityGO.isOn = Options.EnableCityBulletin; }
        if (bulletinFollowerGO) { bulletinFollowerGO.isOn = Options.EnableFollowerBulletin; }
        if (bulletinNatureGO) { bulletinNatureGO.isOn = Options.EnableNatureBulletin; }
        if (bulletinCommandmentGO) { bulletinCommandmentGO.isOn = Options.EnableCommandmentBulletin; }
        if (bulletinProjectGO) { bulletinProjectGO.isOn = Options.EnableProjectBulletin; }

        // Runs after the bulletin toggles are set so the board re-reads its category filters from
        // Options.
        if (bulletinBoard) { bulletinBoard.UpdateCategoryFiltersToOptions(); }


        // Integer Twitch settings are shown as text; Save parses them back and keeps the old value
        // on bad input.
        if (pollDuration) { pollDuration.text = Options.TwitchPollDuration.ToString(); }
        if (subVote) { subVote.isOn = Options.TwitchSubWeightOn; }
        if (subVoteWeight) { subVoteWeight.text = Options.TwitchSubVoteWeight.ToString(); }
        if (voteMessages) { voteMessages.isOn = Options.TwitchVoteMessagesOn; }
        if (heavyMessages) { heavyMessages.isOn = Options.TwitchHeavyMessagesOn; }
        if (lightMessages) { lightMessages.isOn = Options.TwitchLightMessagesOn; }

        // Widgets now match the stored values, so there is nothing to apply.
        foreach (var btn in applyButtons) { btn.interactable = false; }
    }

    public void Save()
    {
        if (qualityGO) { Options.Quality = qualityGO.value; }
        // Skipped when the platform reports no resolutions. The combo's index is used directly on
        // Screen.resolutions, so its entries must follow that array's order, as GetResolutionIndex
        // assumes when loading.
        if (resolutionGO && Screen.resolutions.Length > 0)
        {
            var oldResolution = Options.Resolution;
            var resolution = Screen.resolutions[resolutionGO.value];
            bool hasChanged = !oldResolution.Equals(resolution);

            // Stored before the dialog opens; the dialog's yes or no callback later stores either
            // the new or the old resolution again and saves.
            Options.Resolution = resolution;

            if (hasChanged)
            {
                StartResolutionChangedDialog(oldResolution, resolution);
            }
        }
        if (fullscreenGO) { Options.Fullscreen = fullscreenGO.isOn; }
        if (vsyncGO) { Options.VSync = vsyncGO.isOn; }
        if (antialiasGO) { Options.Antialias = antialiasGO.isOn; }
        if (languageGO)
        { Options.Language = LanguageManager.Instance.GetSupportedLanguages()[languageGO.value].languageCode; }
        if (tooltipsGO) { Options.Tooltips = tooltipsGO.isOn; }
        if (tutorialGO) { Options.Tutorial = tutorialGO.isOn; }
        if (playintroGO) { Options.PlayIntro = playintroGO.isOn; }
        if (invertedMouseDragGO) { Options.InvertedMouseDrag = invertedMouseDragGO.isOn; }
        if (symbolSubtitlesGO) { Options.SymbolSubtitles = symbolSubtitlesGO.isOn; }
        if (creationHelperGO)
        {
            Options.CreationHelper = creationHelperGO.isOn;
            creationHelper.SetActive(Options.CreationHelper);
        }
        if (cmdTabletTooltipGO) { Options.CmdTabletTooltip = cmdTabletTooltipGO.isOn; }
        if (terrainTooltipGO) { Options.TerrainTooltip = terrainTooltipGO.isOn; }
        if (mouseDragSpeedGO) { Options.MouseDragSpeed = mouseDragSpeedGO.value; }
        if (zoomSpeedGO) { Options.ZoomSpeed = zoomSpeedGO.value; }
        if (uiScaleGO) { Options.UIScale = uiScaleGO.value; }
        if (keyboardGO) { Options.Keyboard = keyboardGO.value; }
        // Each volume is both stored and pushed to the mixer, so OnDisable's restore leaves it
        // audible.
        if (soundMasterGO) { Options.SoundMaster = soundMasterGO.value; soundMaster = soundMasterGO.value; }
        if (soundMusicGO) { Options.SoundMusic = soundMusicGO.value; soundMusic = soundMusicGO.value; }
        if (soundEffectsGO) { Options.SoundEffects = soundEffectsGO.value; soundEffects = soundEffectsGO.value; }

        if (bulletinCityGO) { Options.EnableCityBulletin = bulletinCityGO.isOn; }
        if (bulletinFollowerGO) { Options.EnableFollowerBulletin = bulletinFollowerGO.isOn; }
        if (bulletinNatureGO) { Options.EnableNatureBulletin = bulletinNatureGO.isOn; }
        if (bulletinCommandmentGO) { Options.EnableCommandmentBulletin = bulletinCommandmentGO.isOn; }
        if (bulletinProjectGO) { Options.EnableProjectBulletin = bulletinProjectGO.isOn; }

        if (bulletinBoard) { bulletinBoard.UpdateCategoryFiltersToOptions(); }

        int parsed;
        // The same parsed variable serves both fields; text that fails to parse leaves that
        // setting unchanged.
        if (pollDuration && int.TryParse(pollDuration.text, out parsed)) { Options.TwitchPollDuration = parsed; }
        if (subVote) { Options.TwitchSubWeightOn = subVote.isOn; }
        if (voteMessages) { Options.TwitchVoteMessagesOn = voteMessages.isOn; }
        if (heavyMessages) { Options.TwitchHeavyMessagesOn = heavyMessages.isOn; }
        if (lightMessages) { Options.TwitchLightMessagesOn = lightMessages.isOn; }
        if (subVoteWeight && int.TryParse(subVoteWeight.text, out parsed)) { Options.TwitchSubVoteWeight = parsed; }


        // Persists once, after every field has been written.
        Options.Save();

        foreach (var btn in applyButtons) { btn.interactable = false; }
    }

    /// <summary>
    /// Marks edits as pending by enabling the apply buttons.
    /// </summary>
    public void SetDirty()
    {
        foreach (var btn in applyButtons) { btn.interactable = true; }
    }

    /// <summary>
    /// Writes defaults straight into Options for every assigned widget and refreshes the widgets
    /// through Load, which also disables the apply buttons. Resolution and fullscreen are left as
    /// they are, and this method itself does not call Options.Save.
    /// </summary>
    public void ResetToDefault()
    {
        if (qualityGO)
        { Options.Quality = Options.QualityDefault; }
        if (vsyncGO)
        { Options.VSync = false; }
        if (antialiasGO)
        { Options.Antialias = true; }
        if (languageGO)
        { Options.Language = Options.LanguageDefault; }
        if (tooltipsGO)
        { Options.Tooltips = true; }
        if (tutorialGO)
        { Options.Tutorial = true; }
        if (playintroGO)
        { Options.PlayIntro = true; }
        if (invertedMouseDragGO)
        { Options.InvertedMouseDrag = false; }
        if (symbolSubtitlesGO)
        { Options.SymbolSubtitles = true; }
        if (creationHelperGO)
        {
            Options.CreationHelper = true;
            creationHelper.SetActive(Options.CreationHelper);
        }
        if (cmdTabletTooltipGO)
        { Options.CmdTabletTooltip = true; }
        if (mouseDragSpeedGO)
        { Options.MouseDragSpeed = 200.0f; }
        if (zoomSpeedGO)
        { Options.ZoomSpeed = 1000.0f; }
        if (keyboardGO)
        { Options.Keyboard = 0; }
        if (uiScaleGO)
        { Options.UIScale = 0.63125f; }

        if (soundMasterGO)
        { Options.SoundMaster = 1.0f; soundMaster = 1.0f; }
        if (soundMusicGO)
        { Options.SoundMusic = 0.646f; soundMusic = 0.646f; }
        if (soundEffectsGO)
        { Options.SoundEffects = 1.0f; soundEffects = 1.0f; }

        if (bulletinCityGO)
        { Options.EnableCityBulletin = true; }
        if (bulletinFollowerGO)
        { Options.EnableFollowerBulletin = false; }
        if (bulletinNatureGO)
        { Options.EnableNatureBulletin = false; }
        if (bulletinCommandmentGO)
        { Options.EnableCommandmentBulletin = true; }
        if (bulletinProjectGO)
        { Options.EnableProjectBulletin = false; }

        if (bulletinBoard) { bulletinBoard.UpdateCategoryFiltersToOptions(); }

        if (terrainTooltipGO)
        { Options.TerrainTooltip = false; }

        if (pollDuration)
        { Options.TwitchPollDuration = 40; }
        if (subVote)
        { Options.TwitchSubWeightOn = false; }
        if (voteMessages)
        { Options.TwitchVoteMessagesOn = true; }
        if (subVoteWeight)
        { Options.TwitchSubVoteWeight = 2; }
        if (heavyMessages)
        { Options.TwitchHeavyMessagesOn = false; }
        if (lightMessages)
        { Options.TwitchLightMessagesOn = true; }

        Load();
    }

    /// <summary>
    /// Shows a confirmation dialog with a 15-second countdown driven by a coroutine over a lazy
    /// sequence. If the countdown runs out, OnNoClicked is called on the dialog; the yes and no
    /// handlers apply the new or old resolution, sync the combo, save, and stop the coroutine.
    /// </summary>
    void StartResolutionChangedDialog(Resolution oldResolution, Resolution newResolution)
    {

        // Stores the chosen resolution, moves the combo to its position in Screen.resolutions via
        // IndexOf, and saves.
        System.Action<Resolution> applyResolution = r =>
            {
                Options.Resolution = r;
                resolutionGO.value =
                    Screen.resolutions.IndexOf(Options.Resolution).value;
                Options.Save();
            };

        string dialogFormat = LocalizationUtility.GetTextValue("DIALOG_SCREENRESOLUTION_TIMER");
        float timerDuration = 15.0f;

        // Lazy: Iterate yields 0, then adds Time.deltaTime per element, and the coroutine pulls
        // one element per frame. Each element updates the label with the whole seconds left, e.g.
        // t = 3.2 shows CeilToInt(11.8) = 12. The sequence ends once t reaches 15.
        var timer =
            IEnumerableExtension.Iterate(0.0f, t => t + Time.deltaTime)
                      .TakeWhile(t => t < timerDuration)
                      .Do(t => confirmResolutionDialog.SetLabel( 
                          string.Format(dialogFormat, Mathf.CeilToInt(timerDuration - t))));
        // A single extra element that runs after the countdown ends and calls OnNoClicked on the
        // dialog, as if the user had declined.
        var finish = 
            new float[] { 0.0f }
            .Do(_ => confirmResolutionDialog.OnNoClicked());

        var routine = StartCoroutine(timer.Concat(finish).GetEnumerator());

        // Both handlers stop the countdown so it cannot later call OnNoClicked after the user has
        // already answered.
        confirmResolutionDialog.Show(
            LocalizationUtility.GetTextValue("DIALOG_SCREENRESOLUTION"),
            string.Format(dialogFormat, 0.0f),
            ()=> { applyResolution(newResolution); StopCoroutine(routine); }, 
            ()=> { applyResolution(oldResolution); StopCoroutine(routine); });
    }

    static int GetResolutionIndex(Resolution res)
    {
        var resolutions = Screen.resolutions;
        int count = resolutions.Length;

        // Loop from end to front so that higher refresh rates are preferred when there are multiple matches.
        for (int i = count - 1; i >= 0; i--)
        {
            var resolution = resolutions[i];
            if (resolution.width == res.width && resolution.height == res.height)
            {
                if (0 == res.refreshRate || resolution.refreshRate == res.refreshRate)
                { return i; }
            }
        }

        return 0;
    }

    /// <summary>
    /// Linear search by language code; an unknown code falls back to index 0, the first supported
    /// language.
    /// </summary>
    static int GetLanguageIndex(string languageCode)
    {
        var languages = LanguageManager.Instance.GetSupportedLanguages();
        int count = languages.Count;

        for (int i = 0; i < count; i++)
        {
            if (languages[i].languageCode == languageCode)
                return i;
        }

        return 0;
    }
}
