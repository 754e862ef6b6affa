using System.Collections.Generic;
using Tutorial;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Flag = TutorialFlags.Flag;

namespace Player
{
    /// <summary>
    /// The tutorial: its manager with the chains of nudges, the window that shows a nudge, and the
    /// basic tutorial's end, a shared value that the chronicler's screen (to finish the introduction)
    /// and the associations (which wait for it while the tutorial is on) read.
    /// </summary>
    public static class WorldTutorial
    {
        // An asset, made once as assets are.
        private static BoolValue basicTutorialComplete;

        public static void Build(Transform ui)
        {
            if (basicTutorialComplete == null)
            {
                basicTutorialComplete = Assets.New<BoolValue>("BasicTutorialComplete");
            }
            BoolReference basic = new BoolReference { _reference = basicTutorialComplete };
            AncestorScreen ancestorScreen = Object.FindObjectOfType<AncestorScreen>();
            Kit.Wire(ancestorScreen, "_basicTutorialComplete", basic);
            Kit.Wire(Object.FindObjectOfType<AssociationList>(), "_basicTutorialComplete", basic);

            // The window: a nudge's text, and its Next button for a nudge that no flag completes.
            GameObject canvas = Kit.UiObj("Tutorial", ui);
            TutorialWindow window = canvas.AddComponent<TutorialWindow>();
            GameObject frame = Kit.UiObj("Window", canvas.transform);
            Kit.Wire(window, "window", frame.transform);
            Kit.Wire(window, "canvasGroup", frame.AddComponent<CanvasGroup>());
            Kit.Wire(window, "messageText", Kit.Label("Text", frame.transform));
            Kit.Wire(window, "nextButton", Kit.Button("Next", frame.transform, "Next"));
            Kit.Wire(window, "highlightFrame", Kit.UiObj("Highlight", canvas.transform).transform);

            TutorialManager manager = Kit.Add<TutorialManager>("TutorialManager");
            Kit.Wire(manager, "window", window);
            Kit.Wire(manager, "pauseToggle", ui.Find("Speed/pauseToggle").GetComponent<Toggle>());
            Kit.Wire(manager, "speed1Toggle", ui.Find("Speed/speed1Toggle").GetComponent<Toggle>());
            Kit.Wire(manager, "ancestorScreen", ancestorScreen);
            Kit.Wire(manager, "targetFinder", Object.FindObjectOfType<DynamicTargetFinder>());
            Kit.Wire(manager, "_basicTutorialComplete", basicTutorialComplete);
            Kit.Wire(manager, "_generateCompleteChain", true);
            Kit.Wire(manager, "chains", Chains());
        }

        /// <summary>
        /// The basic tutorial, in the world: open the commandment tablet, compose a commandment on the
        /// word tablet and proclaim it, which ends the basic tutorial; then back to the chronicler,
        /// who finishes the introduction. The manager adds the chain that closes the tutorial.
        /// </summary>
        private static TutorialChain[] Chains()
        {
            TutorialChain basic = Chain("Basic",
                Item("TUTORIAL_NUDGE_OPEN_COMMAND_TABLET", Flag.CmdTabletOpen),
                Item("TUTORIAL_NUDGE_CHOOSE_CONDITION", Flag.ConditionChosen),
                Item("TUTORIAL_NUDGE_CHOOSE_ACTION", Flag.ActionChosen),
                Item("TUTORIAL_NUDGE_CHOOSE_TARGET", Flag.TargetChosen),
                Item("TUTORIAL_NUDGE_PROCLAIM", Flag.HasProclaimed));
            basic.items[basic.items.Count - 1].chainEvents.onCompleteEvent.AddListener(() => basicTutorialComplete.SetValue(true));
            TutorialChain chronicler = Chain("Chronicler", Item("TUTORIAL_NUDGE_RETURN_TO_CHRONICLER", Flag.ChroniclerShown));
            chronicler.onlyAfterChainNames = new[] { basic.name };
            return new[] { basic, chronicler };
        }

        private static TutorialChain Chain(string name, params ChainItem[] items)
        {
            return new TutorialChain
            {
                name = name,
                worldState = AncestorScreen.ScreenMode.Overworld,
                onlyAfterChainNames = new string[0],
                alsoCompleteChainNames = new string[0],
                items = new List<ChainItem>(items)
            };
        }

        // A nudge that its flag completes.
        private static ChainItem Item(string key, Flag flag)
        {
            ChainItem item = new ChainItem { key = key };
            item.completeTrigger.requirements.Add(new FlagRequirements.FlagRequirement { flag = flag });
            item.chainEvents.onStartEvent = new UnityEvent();
            item.chainEvents.onCompleteEvent = new UnityEvent();
            return item;
        }
    }
}
