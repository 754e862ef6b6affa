/*
 * Runs two scenarios through the whole game, with an engine frame between steps. The first posts
 * twelve messages to the bulletin board and checks four things: the posts log no engine error, the
 * badge counts all twelve while the opened list keeps the ten newest, removing the top entry drops
 * the newest, and an important message plays a clip on the minimap and raises its own banner. The
 * second starts from the main menu and clicks through the chronicler's introduction to the help
 * question. It answers yes and waits for the overworld; the tutorial's first nudge must then show
 * and move on once the command-tablet flag is set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace Program.Tests
{
    /// <summary>The bulletin board's messages, pop-ups and list, and the tutorial's first nudge after the chronicler's help question.</summary>
    public class BulletinTutorialTests
    {
        [Fact]
        public void TheBoardTakesMessagesPastTenItsListShowsAndRemovesThemAndAnImportantOnePlaysOnTheMap()
        {
            Play.NewGame(() =>
            {
                // All message kinds on, as in the options.
                Options.EnableFollowerBulletin = Options.EnableNatureBulletin = Options.EnableProjectBulletin = true;
            });
            BulletinBoard board = BulletinBoard.instance;
            // Taken before any message is posted, so the later equality proves the twelve posts
            // logged no new engine error.
            int errors = EngineHost.ErrorCount;
            for (int i = 1; i <= 12; i++)
            {
                // The remainder cycles the category through every value below Count as i runs from
                // 1 to 12, so all kinds of message are posted.
                BulletinMessage.MessageCategory category = (BulletinMessage.MessageCategory)(i % (int)BulletinMessage.MessageCategory.Count);
                board.AddMessage(new BulletinMessage(category, "Title", "Message" + i, board.followerSprite, 1f, null, null));
                EngineHost.RunFrame();
            }
            Assert.Equal(errors, EngineHost.ErrorCount);
            // The badge counts all twelve messages even though the list below keeps only ten of
            // them.
            Assert.Contains("\"12\"", Play.Run("show UI/BulletinBoard/Messages/Count"));

            Play.Click("UI/BulletinBoard/Messages");
            string list = Play.Run("show UI/BulletinBoard/List");
            Assert.Contains("Message12", list);
            // The closing quote ends the match at the end of the shown text, so a check like this
            // one cannot also be met by a longer name such as Message10 matching Message1.
            Assert.Contains("Message3\"", list);
            Assert.DoesNotContain("Message2\"", list); // the ten newest are kept
            // The path matches every entry; the checks below show that the one removed is the top
            // one, holding the newest message.
            Play.Click("UI/BulletinBoard/List/Entries/BulletinMessage(Clone)/Remove");
            list = Play.Run("show UI/BulletinBoard/List");
            Assert.DoesNotContain("Message12", list);
            Assert.Contains("Message11", list);

            // The last argument marks the message as important, which the rest of the test expects
            // to reach the minimap and its own banner.
            board.AddMessage(new BulletinMessage(BulletinMessage.MessageCategory.Follower, "Title", "Few", board.followerSprite, 1f, null, null,
                BulletinMessage.MsgType.ImportantFewFollowersLeft));
            EngineHost.RunFrames(10);
            VideoPlayer video = Object.FindObjectOfType<MiniMap>().GetComponent<VideoPlayer>();
            // The minimap's clip is chosen by name, the name being the message type's enum name.
            Assert.Equal(BulletinMessage.MsgType.ImportantFewFollowersLeft.ToString(), video.clip.name);
            Assert.True(video.frame > 0); // playing
            // The banner shows the message's text, "Few", not its title.
            Assert.Contains("\"Few\"", Play.Run("show UI/BulletinBoard/NewImportantMessage"));
        }

        [Fact]
        public void AfterTheHelpQuestionIsAnsweredYesTheFirstNudgeShowsInTheWorldAndItsFlagCompletesIt()
        {
            Play.Start();
            Play.Click("Menu/Main/NewGame");
            Play.Until(() => Object.FindObjectOfType<ChroniclerSpeechBubble>() != null, 3000);
            ChroniclerSpeechBubble bubble = Object.FindObjectOfType<ChroniclerSpeechBubble>();
            // Reads the bubble's _generalText field by its name, so the loop below can compare the
            // line shown with the localized help question.
            Text line = (Text)EngineHost.Read(bubble, "_generalText");
            // The introduction, a click on the bubble a line (its button's call), up to the help question.
            Play.Until(() =>
            {
                // The bubble is clicked only while the line is not yet the help question, so the
                // loop stops on that question instead of clicking past it.
                if (bubble.IsShown && line.text != LocalizationUtility.GetTextValue("CHRONICLER_INTRODUCTION_HELP"))
                    bubble.OnClicked();
                return bubble.IsShown && line.text == LocalizationUtility.GetTextValue("CHRONICLER_INTRODUCTION_HELP");
            }, 3000);

            // The returned bool must be true, so the click has to have reached the button.
            Assert.True(EngineHost.Click(((Button)EngineHost.Read(bubble, "_optionButtonLeft")).gameObject)); // yes
            // After the answer, any further lines are clicked away until the overworld is shown
            // and no screen transition is running.
            Play.Until(() =>
            {
                if (bubble.IsShown)
                    bubble.OnClicked();
                return AncestorScreen.Instance.CurrentScreenMode == AncestorScreen.ScreenMode.Overworld && !AncestorScreen.Instance.Transitioning;
            }, 3000);

            // Answering yes to the help question left the tutorial switched on.
            Assert.True(Options.Tutorial);
            // The true argument includes inactive children, as the nudge's text may still be
            // hidden when it is looked up.
            Text nudge = GameObject.Find("UI/Tutorial").GetComponentInChildren<Text>(true);
            Play.Until(() => nudge.gameObject.activeInHierarchy && nudge.text == LocalizationUtility.GetTextValue("TUTORIAL_NUDGE_OPEN_COMMAND_TABLET"), 100);
            TutorialFlags.Set(TutorialFlags.Flag.CmdTabletOpen); // as the commandment tablet does when it opens
            // Setting the flag moves the same text on from opening the tablet to choosing a
            // condition.
            Play.Until(() => nudge.text == LocalizationUtility.GetTextValue("TUTORIAL_NUDGE_CHOOSE_CONDITION"), 100);
        }
    }
}
