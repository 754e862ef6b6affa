using HistoryEvents;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class UnderworldTests
    {
        private const string Chronicler = "Underworld/UnderworldUI/Chronicler";
        private const string Spiral = Chronicler + "/timeMapController/timeMapGUI";

        private static string Text(string path)
        {
            return GameObject.Find(path).GetComponent<Text>().text;
        }

        private static void Back(AncestorScreen.ScreenMode mode)
        {
            Play.Until(() => AncestorScreen.Instance.CurrentScreenMode == mode && !AncestorScreen.Instance.Transitioning);
        }

        [Fact]
        public void TheChroniclerTalksToTheHelpQuestionAndTheWayBackGoesThroughTheAdvisorsRoomAndTheTimeSpiral()
        {
            Play.Start();
            Play.Click("Menu/Main/NewGame");
            Play.Talk(() => GameObject.Find(Play.Bubble + "/Options") != null);
            Assert.Equal("CHRONICLER_INTRODUCTION_HELP", Text(Play.Bubble + "/Text"));
            Assert.Equal("Yes", Text(Play.Bubble + "/Options/Left/Text"));
            Assert.Null(GameObject.Find(Play.Bubble + "/Continue"));
            Assert.Null(GameObject.Find(Chronicler + "/TransitionButtons")); // the dialogue leads the way out itself
            Play.Click(Play.Bubble + "/Options/Right");
            Assert.False(Options.Tutorial);
            Play.Talk(() => AncestorScreen.Instance.CurrentScreenMode == AncestorScreen.ScreenMode.Overworld && !AncestorScreen.Instance.Transitioning);
            Play.Click("UI/InformationPanel/Panel/Pages/GameSpeed/Close"); // the first-time hint, which holds the game

            // The first death lights the advisors' button; the dead wait in the advisors' room.
            Button advisors = GameObject.Find("UI/AncestorScreen/AdvisorButton").GetComponent<Button>();
            Assert.False(advisors.interactable);
            Follower dead = Map.current.followers[0];
            dead.Kill(CauseOfDeath.OldAge);
            Assert.True(advisors.interactable);
            Transform camera = GameObject.Find("Main Camera").transform;
            Vector3 view = camera.position;
            Play.Click("UI/AncestorScreen/AdvisorButton");
            Back(AncestorScreen.ScreenMode.Advisor);
            Assert.Equal(dead.CurrentName, Text("Underworld/Advisors/Follower1/Name"));
            Assert.Null(GameObject.Find("Underworld/Advisors/Follower2"));

            // The chronicler's time spiral tells of its second event.
            Play.Click("Underworld/Advisors/Controls/Chronicler");
            Play.Until(() => GameObject.Find(Play.Bubble) != null); // his greeting
            HistoryEvent second = HistoryManager.GetInstance().historyEvents[1];
            Assert.Equal("clicked " + Spiral + "/historyEventButtonsParent/HistoryEvent#2", Play.Run("click " + Spiral + "/historyEventButtonsParent/HistoryEvent#2").Trim());
            Assert.Equal(second.title, Text(Spiral + "/historyEventTitle"));
            Assert.Equal(second.text, Text(Play.Bubble + "/Text"));

            // Back to the advisors, up to the world, which goes on where it was; down to the chronicler and out again.
            Play.Click(Chronicler + "/TransitionButtons/SwitchButton");
            Back(AncestorScreen.ScreenMode.Advisor);
            Play.Click("Underworld/Advisors/Controls/ToTheWorld");
            Back(AncestorScreen.ScreenMode.Overworld);
            Assert.True(view == camera.position, view + " and " + camera.position); // the engine's ==, near enough
            float time = GameTime.GetInstance().totalTime;
            EngineHost.RunFrames(10);
            Assert.True(GameTime.GetInstance().totalTime > time);
            Play.Click("UI/AncestorScreen/ChroniclerButton");
            Back(AncestorScreen.ScreenMode.Chronicler);
            Play.Click("UI/AncestorScreen/ChroniclerButton"); // pressed again where it already is: no transition, and the way out stays open
            Assert.False(AncestorScreen.Instance.Transitioning);
            Play.Until(() => GameObject.Find(Chronicler + "/TransitionButtons/ExitButton") != null);
            Play.Click(Chronicler + "/TransitionButtons/ExitButton");
            Back(AncestorScreen.ScreenMode.Overworld);
        }
    }
}
