/*
 * Drives the Twitch connect panel, switching between a Login view and an AuthToken view that waits
 * for browser authorization. Update polls the API every frame: in Login mode it refreshes the
 * button text, the name and the streamer logo when the connected state flips, and in AuthToken
 * mode it animates a status line until authorization stops. Connection counts as made once
 * twitchAPI.API.IsInitialized is true. Buttons start or stop authorization and change mode through
 * AttemptSetMode, and authentication errors from the API are shown in a separate error panel.
 */
using System.Collections;
using System.Text;
using SmartLocalization;
using Smooth.Pools;
using TwitchUnity;
using static TwitchUnity.AuthServer;
using UnityEngine;
using UnityEngine.UI;

public class TwitchLoginGUI : MonoBehaviour {

    enum Mode {
        Login,
        AuthToken
    }

    [SerializeField]
    private Text buttonText;

    [Header("Parents")]
    [SerializeField]
    private GameObject loginParent = null;
    [SerializeField]
    private GameObject authParent = null;

    [Header("Login")]
    [SerializeField]
    private GameObject userLogoParent = null;
    [SerializeField]
    private Image userLogo = null;
    [SerializeField]
    private Text loggedInText = null;

    [Header("Token")]
    [SerializeField]
    private InputField tokenInputField = null;
    [SerializeField]
    private Button applyTokenButton = null;

    [Header("Auth")]
    [SerializeField]
    private Text authStatusText = null;

    [SerializeField]
    private Dialog authConfirmDialog = null;

    [Header("Error")]
    [SerializeField]
    private GameObject errorMessageParent = null;
    [SerializeField]
    private Text errorMessageText = null;

    private const float failDisplayTime = 3f;
    private const float authTimeoutTime = 20f;

    /// <summary>
    /// Starts at Login, so the AttemptSetMode(Mode.Login) call in Initialize returns early and
    /// changes no parent visibility.
    /// </summary>
    private Mode currentMode = Mode.Login;
    private int dotCount = 0;
    /// <summary>
    /// Last connected state seen by UpdateTwitchLogin, used to detect a change.
    /// </summary>
    private bool loggedIn = false;
    private bool authFailed = false;
    private bool authSuccess = false;
    private Timer dotTimer = new Timer();
    private Timer failTimer = new Timer();
    private Timer authTimeoutTimer = new Timer();

    private TwitchAPI twitchAPI = null;
    private Future<Texture2D> streamerTexture;
    private Coroutine logo_routine;

    private void Awake() {
        Initialize();
        UpdateCurrentMode();
    }

    private void Initialize() {
        twitchAPI = TwitchAPI.GetInstance();
        twitchAPI.OnAuthenticationFailed += OnAuthenticationFailed;

        // Runs from Awake, before the first UpdateCurrentMode, so the API reference is in place
        // when polling starts.
        AttemptSetMode(Mode.Login);
    }

    private void AttemptSetMode(Mode mode) {
        if (currentMode == mode) {
            return;
        }
        currentMode = mode;
        // Hides both panels before showing the one for the new mode, so exactly one panel ends up
        // active.
        DisableAllParents();

        switch (mode) {
            case Mode.Login: {
                loginParent.SetActive(true);
                break;
            }
            case Mode.AuthToken: {
                authParent.SetActive(true);
                // Clears the flags from any earlier attempt so the result is evaluated again for
                // this one.
                authFailed = false;
                authSuccess = false;
                dotCount = 0;
                dotTimer.delay = 1;
                dotTimer.Reset();
                authTimeoutTimer.delay = authTimeoutTime;
                authTimeoutTimer.Reset();
                authStatusText.text = LocalizationUtility.GetTextValue("TWITCH_TOKENAUTH_TRYING");
                break;
            }
        }
        UpdateCurrentMode();
    }

    private void DisableAllParents() {
        authParent.SetActive(false);
        loginParent.SetActive(false);
    }

    private void OnEnable() {
        UpdateCurrentMode();
    }
    
    private void Update() {
        UpdateCurrentMode();
    }

    private void UpdateCurrentMode() {
        switch (currentMode) {
            case Mode.Login: {
                UpdateLoginMode();
                break;
            }
            case Mode.AuthToken: {
                UpdateAuthTokenMode();
                break;
            }
        }
    }

    private void UpdateLoginMode() {
        //  Updates the GUI if login state has changed.
        if (UpdateTwitchLogin()) {
            UpdateLoginButtonText();
            UpdateLoginInfo();
        }
    }

    private void UpdateEnterTokenMode() {
        applyTokenButton.interactable = !string.IsNullOrEmpty(tokenInputField.text);

        if (twitchAPI.IsAuthorizing) {
            AttemptSetMode(Mode.AuthToken);
        }
    }

    private void UpdateAuthTokenMode() {
        // True once the API has stopped authorizing, whether it succeeded or not.
        bool timeout = !twitchAPI.IsAuthorizing;

        if (!timeout) {
            // Add "....." etc after login text.
            if (dotTimer.AddTime((float) Time.unscaledDeltaTime)) {
                StringBuilder sb = StringBuilderPool.Instance.Borrow();
                sb.Append(LocalizationUtility.GetTextValue("TWITCH_TOKENAUTH_TRYING"));
                // Cycles through 1, 2, 3, 0 dots, one step per timer delay of 1 second.
                dotCount = (dotCount + 1) % 4;
                for (int i = 0; i < dotCount; i++) {
                    sb.Append(".");
                }

                authStatusText.text = sb.ToString();;

                StringBuilderPool.Instance.Release(sb);
            }
        } else if (!authSuccess && !authFailed){
            // Success means the API became initialized; anything else counts as failure.
            authSuccess = TwitchTokenIsSet();
            authFailed = !authSuccess;
            if (authFailed) {
                failTimer.delay = failDisplayTime;
                failTimer.Reset();
                authStatusText.text = LocalizationUtility.GetTextValue("TWITCH_TOKENAUTH_FAILED");
            }
        }
        if (authSuccess) {
            AttemptSetMode(Mode.Login);
        } else if (authFailed && failTimer.AddTime((float) Time.unscaledDeltaTime)){
            twitchAPI.StopAuthorize();
            AttemptSetMode(Mode.Login);
        }
    }

    /// <summary>
    /// Checks if the Twitch is/isn't logged in since last update. Return
    /// true if the login state has changed else false.
    /// </summary>
    /// <returns></returns>
    private bool UpdateTwitchLogin() {
        // This local shadows the field; the field is updated only when the value differs. For
        // example, field false and API now initialized gives true, so the Login view refreshes
        // once.
        bool loggedIn = TwitchTokenIsSet();
        bool hasChanged = (this.loggedIn != loggedIn);

        if (hasChanged) {
            this.loggedIn = loggedIn;
        }

        return hasChanged;
    }

    private void UpdateLoginButtonText() {
        buttonText.text = loggedIn ? 
			LocalizationUtility.GetTextValue("TWITCH_DISCONNECT") : 
			LocalizationUtility.GetTextValue("TWITCH_CONNECT");
    }

    private void UpdateLoginInfo() {
        // The logo stays hidden until SetLogoImage has a texture to show.
        userLogoParent.SetActive(false);

        loggedInText.text = loggedIn ? 
			string.Format("{0}: {1}", 
				LocalizationUtility.GetTextValue("TWITCH_LOGGEDIN"), twitchAPI.streamer.display_name) : 
				LocalizationUtility.GetTextValue("TWITCH_NOTLOGGEDIN");

        if (loggedIn) {
            streamerTexture = twitchAPI.StartDownloadStreamerLogo();

            // Stops any earlier logo wait so only the newest download sets the image.
            if (logo_routine != null) {
                StopCoroutine(logo_routine);
            }

            logo_routine = StartCoroutine(SetLogoImage());
        }
    }

    // Button functions

    /// <summary>
    /// If the user is currently connected, then clicking this button will start the disconnect
    /// routine.
    /// 
    /// If the user is not connected, then will open a confirm dialog for requesting a connection
    /// to be made.
    /// </summary>
    public void OnConnectButtonPressed() {
        bool loggedIn = TwitchTokenIsSet();
        if (loggedIn) {
            // Disconnecting is refused while an authorization is running; it only logs a warning.
            if (twitchAPI.IsAuthorizing == false) {
                twitchAPI.StartDisconnect();
                AttemptSetMode(Mode.Login);
            } else {
                Debug.LogWarningFormat("Unable to disconnect. initialized {0}, authorizing {1}", twitchAPI.API.IsInitialized, twitchAPI.IsAuthorizing);
            }
        } else {
            authConfirmDialog.Show("This will open a browser window.", OnConnectButtonConfirmed);
        }
    }

    public void OnConnectButtonConfirmed() {
        // Authorization starts only when none is running and the API is not already initialized.
        if (twitchAPI.IsAuthorizing == false && twitchAPI.API.IsInitialized == false) {
            twitchAPI.StartAuthorize();
			AttemptSetMode(Mode.AuthToken);
        } else {
            Debug.LogWarningFormat("Unable to start auth. initialized {0}, authorizing {1}", twitchAPI.API.IsInitialized, twitchAPI.IsAuthorizing);
        }
    }

    public void OnTokenCancelButtonPressed() {
        AttemptSetMode(Mode.Login);
    }

    public void OnAuthCancelButtonPressed() {
        twitchAPI.StopAuthorize();
        AttemptSetMode(Mode.Login);
    }

    /// <summary>
    /// Returns true if the Twitch token is set.
    /// </summary>
    /// <returns></returns>
    private bool TwitchTokenIsSet() {
        return twitchAPI.API.IsInitialized;
    }

    private IEnumerator SetLogoImage() {
        if (streamerTexture == null) {
            yield break;
        }

        // Polls once per frame until the download future holds a result.
        while (!streamerTexture.HasValue) {
            yield return null;
        }

        // Passing null as the fallback means a failed download leaves the logo hidden.
        Texture2D texture = streamerTexture.GetValue((Texture2D) null);

        if (texture != null) {
            userLogoParent.SetActive(true);
            Rect rect = new Rect(0, 0, texture.width, texture.height);
            // Pivot at the centre, with the sprite covering the whole texture.
            userLogo.sprite = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f));
        }

        // Clearing both fields lets the next login start a fresh download and coroutine.
        streamerTexture = null;
        logo_routine = null;
    }

    private void OnAuthenticationFailed(AuthenticationError authenticationError) {
        // The error panel is shown for every error value; values not listed below leave the text
        // empty.
        errorMessageParent.SetActive(true);
        string message = string.Empty;
        switch (authenticationError) {
            case AuthenticationError.HTTPNotSupported:
                message = string.Format(LocalizationUtility.GetTextValue("TWITCH_AUTH_ERROR_HTTPNOTSUPPORTED"));
                break;
            case AuthenticationError.FailedToStartListener:
            case AuthenticationError.FailedToOpenWebPage:
            case AuthenticationError.Failed:
            case AuthenticationError.ObjectDisposed:
                // The error's enum name is formatted into the localized template.
                message = string.Format(LocalizationUtility.GetTextValue("TWITCH_AUTH_ERROR"), authenticationError);
                break;
        }
        errorMessageText.text = message;
    }
}
