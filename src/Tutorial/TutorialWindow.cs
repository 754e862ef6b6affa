/*
 * Set stores a message's target, triggers and layout, shows the window at full opacity and places
 * it. Update then polls the triggers every frame; for glued messages, it also keeps the window and
 * the highlight frame at the screen positions of their objects. StopDisplayingMessage ends a
 * message either by fading it out in a coroutine or by hiding it at once. Set cancels any fade
 * still running, so an old fade never hides a new message. All timing uses unscaled time, so
 * pausing the game does not stall fades or timeouts.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Tutorial
{
    /// <summary>
    /// Shows one tutorial message at a time, beside its target. A message ends when one of its
    /// triggers has requirements and they are met, or, when neither has any, when the player presses
    /// the next button. A message shown longer than timeout seconds (unscaled) is timed out, and the
    /// manager cancels its chain.
    /// </summary>
    public class TutorialWindow : MonoBehaviour
    {
        /// <summary>
        /// Where the window sits relative to its target.
        /// </summary>
        public enum Alignment
        {
            Center,
            Top,
            Bottom,
            Left,
            Right
        }

        [SerializeField]
        private RectTransform window;
        [SerializeField]
        private CanvasGroup canvasGroup;
        [SerializeField]
        private Text messageText;
        [SerializeField]
        private Button nextButton;
        [SerializeField]
        private RectTransform highlightFrame;
        [SerializeField]
        [Tooltip("Uses main camera if left empty")]
        private Camera worldCamera;

        [Space]
        [Tooltip("Distance between the target and the window, in screen units")]
        [SerializeField]
        private float distance = 100f;
        [SerializeField]
        private float timeout = 60f;
        [SerializeField]
        private float fadeDuration = 0.3f;

        public bool IsDisplayingMessage { get; private set; }

        public bool IsTimedOut
        {
            // Example: a message shown at 10 s with a timeout of 60 reads true from just after 70
            // s. A timeout of 0 or less never times out, and the value is false once the message
            // stops.
            get { return IsDisplayingMessage && timeout > 0f && Time.unscaledTime - shownTime > timeout; }
        }

        private Transform target;
        private FlagRequirements completeTrigger;
        private FlagRequirements alternativeCompleteTrigger;
        private bool glue;
        private GameObject highlight;
        private Alignment alignment;
        private float shownTime;
        private Vector3 homePosition;
        private Coroutine fadeRoutine;

        private void Awake()
        {
            // Without a target the window stays where the layout puts it.
            homePosition = window.position;
            // The next button fades the window out, the same way a met trigger does.
            nextButton.onClick.AddListener(() => StopDisplayingMessage(true));
            window.gameObject.SetActive(false);
            highlightFrame.gameObject.SetActive(false);
        }

        public void Set(Transform target, string text, FlagRequirements completeTrigger, FlagRequirements alternativeCompleteTrigger, bool glue, GameObject highlight, Alignment alignment)
        {
            this.target = target;
            this.completeTrigger = completeTrigger;
            this.alternativeCompleteTrigger = alternativeCompleteTrigger;
            this.glue = glue;
            this.highlight = highlight;
            this.alignment = alignment;

            // Without this, a fade left over from the previous message would hide this one when it
            // finishes.
            if (fadeRoutine != null)
            {
                StopCoroutine(fadeRoutine);
                fadeRoutine = null;
            }

            messageText.text = text;
            // The button appears only when neither trigger can end the message on its own.
            nextButton.gameObject.SetActive(!completeTrigger.HasRequirements && !alternativeCompleteTrigger.HasRequirements);
            // Reset to 1 because a fade that was cut short may have left the window partly
            // transparent.
            canvasGroup.alpha = 1f;
            window.gameObject.SetActive(true);
            highlightFrame.gameObject.SetActive(highlight != null);

            IsDisplayingMessage = true;
            // Starts the timeout clock for IsTimedOut.
            shownTime = Time.unscaledTime;
            Place();
        }

        public void StopDisplayingMessage(bool fade)
        {
            // Cleared first, so Update stops polling and placing the window at once.
            IsDisplayingMessage = false;
            highlight = null;
            highlightFrame.gameObject.SetActive(false);

            // A fade starts only when none is running and the window is visible. A second fading
            // call leaves the running fade alone.
            if (fade && fadeRoutine == null && window.gameObject.activeInHierarchy)
            {
                fadeRoutine = StartCoroutine(FadeOut());
            }
            else if (!fade)
            {
                // A hard stop also cancels a running fade, so that fade cannot finish later.
                if (fadeRoutine != null)
                {
                    StopCoroutine(fadeRoutine);
                    fadeRoutine = null;
                }
                window.gameObject.SetActive(false);
            }
        }

        private void Update()
        {
            if (!IsDisplayingMessage)
                return;

            // A trigger without requirements is never checked. A message whose triggers have none
            // waits for the button or the timeout.
            if (completeTrigger.HasRequirements && completeTrigger.RequirementsMet() ||
                alternativeCompleteTrigger.HasRequirements && alternativeCompleteTrigger.RequirementsMet())
            {
                StopDisplayingMessage(true);
                return;
            }

            // A glued window follows its target as it or the camera moves.
            if (glue)
                Place();
            // A destroyed highlight tests false here and is skipped.
            if (highlight)
                highlightFrame.position = ScreenPosition(highlight.transform);
        }

        private void Place()
        {
            // With no target, or a destroyed one, the window goes back to where the layout put it
            // at Awake.
            if (!target)
            {
                window.position = homePosition;
                return;
            }

            Vector3 offset = Vector3.zero;
            // Center leaves the offset at zero, so the window sits on the target. Example: Top
            // with a distance of 100 puts it 100 screen units above the target.
            switch (alignment)
            {
                case Alignment.Top:
                    offset = Vector3.up * distance;
                    break;
                case Alignment.Bottom:
                    offset = Vector3.down * distance;
                    break;
                case Alignment.Left:
                    offset = Vector3.left * distance;
                    break;
                case Alignment.Right:
                    offset = Vector3.right * distance;
                    break;
            }
            window.position = ScreenPosition(target) + offset;
            if (highlight)
                highlightFrame.position = ScreenPosition(highlight.transform);
        }

        /// <summary>
        /// Interface objects already have screen positions; scene objects are projected by the
        /// camera.
        /// </summary>
        private Vector3 ScreenPosition(Transform t)
        {
            // Interface positions are used as they are.
            if (t is RectTransform)
                return t.position;

            Camera cam = worldCamera ? worldCamera : Camera.main;
            Vector3 point = cam.WorldToScreenPoint(t.position);
            // The depth from the camera is dropped; only the screen x and y are used.
            point.z = 0f;
            return point;
        }

        private IEnumerator FadeOut()
        {
            float startAlpha = canvasGroup.alpha;
            float endTime = Time.unscaledTime + fadeDuration;
            while (Time.unscaledTime < endTime)
            {
                // Example: with a fadeDuration of 0.3 and a start alpha of 1, alpha is 0.5 at 0.15
                // seconds in.
                canvasGroup.alpha = startAlpha * (endTime - Time.unscaledTime) / fadeDuration;
                yield return null;
            }
            // Ends at exactly 0, even when the last frame went past endTime.
            canvasGroup.alpha = 0f;
            window.gameObject.SetActive(false);
            // Cleared last, so a later stop can start a new fade.
            fadeRoutine = null;
        }
    }
}
