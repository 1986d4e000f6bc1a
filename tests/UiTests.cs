/*
 * Checks the in-show interface by reading private fields through ShowTest.Get and watching which
 * handle objects are active. The tests cover the status tile grid, its highlight cycle, the score
 * display with its cheer, pop and flash, the window that opens onto a microgame and closes before
 * the scene unloads, and the fade animator. Time is advanced in frames or seconds with Run and
 * RunUntil, so each assertion is tied to a point in an animation.
 */
using System.Collections.Generic;
using System.Linq;
using Dorberen;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Combo.Tests
{
    public class UiTests : ShowTest
    {
        private static List<StatusTileUi> LiveTiles()
        {
            // Reads the status grid's private list of tiles that are not yet lost, through two
            // reflection lookups.
            return Get<List<StatusTileUi>>(Get<MicrogameStatusUi>(sequencer, "_statusUi"), "_liveTileUis");
        }

        private static bool Shows(StatusTileUi tile, string handle)
        {
            // A tile shows a state when the GameObject in the named private field is active
            // itself, regardless of its parents.
            return Get<GameObject>(tile, handle).activeSelf;
        }

        [Fact]
        public void StatusGridReactsHighlightsThePickAndLosesTilesPerLife()
        {
            Do("pick Support 1");
            // Player.Do is called alone, without Do's own run, so that Run(1f) fixes how long the
            // grid animates before the checks.
            Player.Do("click Play");
            Run(1f);
            StatusTileUi[] tiles = Object.FindObjectsOfType<StatusTileUi>();
            Assert.Equal(12, tiles.Length);
            Assert.Contains(tiles, t => Shows(t, "_reactionEnableHandle"));
            // After one second the scrolling texture's uv x has moved off 0.
            Assert.NotEqual(0f, Get<UnityEngine.UI.RawImage>(Get<UvScrollerUi>(tiles[0], "_uvScroller"), "_rawImageUi").uvRect.x);

            MicrogameData data = NextGame();
            StatusTileUi active = Get<MicrogameStatusUi>(sequencer, "_statusUi").GetActiveTile();
            Assert.Same(data, active.lastData);
            // Only the active tile is highlighted.
            Assert.Equal(new[] { active }, tiles.Where(t => Shows(t, "_selectedEnableHandle")));

            EndGame(false);
            Run(2f);
            // Twelve tiles over four lives means each loss marks three tiles lost, leaving nine
            // live.
            Assert.Equal(3, tiles.Count(t => Shows(t, "_loseEnableHandle")));
            Assert.Equal(3, tiles.Count(t => t.hasLost));
            Assert.Equal(9, LiveTiles().Count);
            Assert.DoesNotContain(tiles, t => Shows(t, "_selectedEnableHandle"));

            for (int life = 0; life < 3; life++)
            {
                NextGame();
                EndGame(false);
            }
            Run(3f);
            // After all four losses every one of the twelve tiles shows as lost.
            Assert.All(tiles, t => Assert.True(Shows(t, "_loseEnableHandle")));
        }

        [Fact]
        public void HighlightCycleCountsBackWrappingPastTheFirstTileOntoThePick()
        {
            Player.Do("click Play");
            Run(1.5f);
            MicrogameStatusUi statusUi = Object.FindObjectOfType<MicrogameStatusUi>();
            statusUi.Set("_activeTileIndex", 0);
            List<StatusTileUi> tiles = LiveTiles();

            // Each frame's highlighted index is recorded only when it changes, so the list holds
            // the order the highlight moves through, with one entry per step.
            statusUi.CycleToActiveTile(0.4f);
            List<int> highlighted = new List<int>();
            for (int frame = 0; frame < 25; frame++)
            {
                int index = tiles.FindIndex(t => Shows(t, "_selectedEnableHandle"));
                if (highlighted.Count == 0 || highlighted[highlighted.Count - 1] != index) highlighted.Add(index);
                Run(Player.FrameStep);
            }
            // With the pick set to index 0, the highlight starts three tiles on and steps forward
            // through the last tile, wrapping around to end on the pick.
            Assert.Equal(new[] { 3, 4, 5, 6, 7, 8, 9, 10, 11, 0 }, highlighted);
        }

        private static string Callout(ScoreUi scoreUi)
        {
            return Get<TextMeshProUGUI>(Get<CalloutBubbleUi>(scoreUi, "_calloutUi"), "_messageTextUi").text;
        }

        [Fact]
        public void ScoreShowsTwoDigitsWithACheerAPopAndAFlash()
        {
            Do("pick Support 1", "click Play");
            NextGame();
            EndGame(true);
            RunUntil(() => Player.Find<TextMeshProUGUI>("ScoreText")?.text == "01");

            ScoreUi scoreUi = Object.FindObjectOfType<ScoreUi>();
            // A win shows a message from the good list in the callout.
            Assert.Contains(Callout(scoreUi), Get<string[]>(scoreUi, "_statusMessagesGood"));
            Run(0.1f);
            // Shortly after the win the score pops above scale 1 and the flash is visible. Two
            // seconds later both have settled back.
            Assert.True(scoreUi.transform.localScale.x > 1f);
            Assert.True(Player.Find<UnityEngine.UI.Image>("ScoreFlash").color.a > 0f);

            Run(2f);
            Assert.Equal(1f, scoreUi.transform.localScale.x);
            Assert.Equal(0f, Player.Find<UnityEngine.UI.Image>("ScoreFlash").color.a);
        }

        [Fact]
        public void ScoreCheersFromTheGooderListFromItsThresholdAndALossKeepsTheMessage()
        {
            Do("click Play");
            ScoreUi scoreUi = Object.FindObjectOfType<ScoreUi>();
            string[] gooder = Get<string[]>(scoreUi, "_statusMessagesGooder");
            HashSet<string> Cheers(int score)
            {
                HashSet<string> cheers = new HashSet<string>();
                // Twenty calls collect the randomly chosen messages for a score.
                for (int i = 0; i < 20; i++)
                {
                    scoreUi.SetScore(score, true);
                    cheers.Add(Callout(scoreUi));
                }
                return cheers;
            }

            // A score of 2 never draws from the gooder list, while 3 draws from it and from others
            // as well, so 3 is the threshold at which gooder messages join the choice.
            Assert.DoesNotContain(Cheers(2), gooder.Contains);
            HashSet<string> high = Cheers(3);
            Assert.Contains(high, gooder.Contains);
            Assert.Contains(high, m => !gooder.Contains(m));

            string message = Callout(scoreUi);
            // Passing false for a score of 7 still shows it zero-padded to two digits, but keeps
            // the earlier callout message.
            scoreUi.SetScore(7, false);
            Assert.Equal("07", Player.Find<TextMeshProUGUI>("ScoreText").text);
            Assert.Equal(message, Callout(scoreUi));
        }

        [Fact]
        public void WindowOpensOntoTheMicrogameAndClosesBeforeItsSceneUnloads()
        {
            Do("pick Support 1", "click Play");
            RunUntil(() => SceneManager.sceneCount == 2);
            Canvas canvas = Get<Canvas>(sequencer, "_gameCanvas");
            SpringInterper spring = Player.Find<SpringInterper>("WindowSpring");
            RectTransform frame = Player.Find<RectTransform>("WindowFrame");
            AudioSource music = Player.Find<AudioSource>("Music");
            // Halfway through opening, the window canvas is still enabled.
            RunUntil(() => spring.value > 0.5f);
            Assert.True(canvas.enabled);
            Assert.True(spring.value < 1f);

            RunUntil(() => spring.value >= 1f);
            // Once the spring reaches 1 the canvas is disabled, leaving the microgame in view.
            Assert.False(canvas.enabled);
            Run(2f);
            Assert.Equal(1f, spring.value);
            // Fully open, the frame spans 1920 by 1080 and the music is lowered to 0.3.
            Assert.Equal((1920f, 1080f), (frame.sizeDelta.x, frame.sizeDelta.y));
            Assert.Equal(0.3f, music.volume, 3);

            EndGame(true);
            Run(Player.FrameStep);
            // The canvas is enabled again on the frame after the round ends, so the window can
            // close.
            Assert.True(canvas.enabled);
            RunUntil(() => spring.value <= 0f);
            // The window has fully closed while the microgame scene is still loaded. The unload
            // completes one frame later.
            Assert.Equal(2, SceneManager.sceneCount);
            Run(Player.FrameStep);
            Assert.Equal(1, SceneManager.sceneCount);
            Run(2f);
            // Closed, the frame returns to 100 by 100 and the music to full volume.
            Assert.Equal((100f, 100f), (frame.sizeDelta.x, frame.sizeDelta.y));
            Assert.Equal(1f, music.volume);
        }

        [Fact]
        public void FadeAnimatorFadesInAndOutInstantlyAndSnapsWhenDisabled()
        {
            Player.Do("click Play");
            Run(0.5f);
            AnimateFadeUI fade = Object.FindObjectOfType<AnimateFadeUI>();
            CanvasGroup bubble = fade.fadeGroup;
            int completed = 0;
            fade.OnTransitionComplete += () => completed++;

            fade.SetVisible(true);
            // After 0.1 seconds the fade is midway: alpha between 0.1 and 0.9, with the group
            // already active.
            Run(0.1f);
            Assert.True(fade.isAnimating);
            Assert.InRange(bubble.alpha, 0.1f, 0.9f);
            Assert.True(bubble.gameObject.activeSelf);
            Run(0.3f);
            // By 0.4 seconds in total the fade-in has finished at alpha 1, with one completion
            // reported.
            Assert.Equal((1f, 1, false), (bubble.alpha, completed, fade.isAnimating));

            fade.SetVisible(false);
            Run(0.4f);
            // Fading out ends at alpha 0 with the group deactivated, making a second completion.
            Assert.Equal((0f, 2, false), (bubble.alpha, completed, bubble.gameObject.activeSelf));

            fade.SetVisible(true, true);
            // Passing true as the second argument fades in at once, completing without any frames
            // run.
            Assert.Equal((1f, 3), (bubble.alpha, completed));

            fade.SetVisible(false);
            Run(0.1f);
            fade.gameObject.SetActive(false);
            // Disabling the object mid-fade snaps alpha to 0 and reports the fade as completed.
            Assert.Equal((0f, 4, false), (bubble.alpha, completed, fade.isAnimating));
        }
    }
}
