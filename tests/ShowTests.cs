/*
 * Plays whole shows from the menu and follows the sequencer through loading, winning, losing and
 * unloading microgame scenes. The tests check score, lives, results and the difficulty rise, and
 * how a scene without a MicrogameInstance times out as a win. They also cover No Fail, the
 * in-order and random game choice, and the Again and Menu buttons on the results screen. Rounds
 * are advanced with NextGame, which waits for the next microgame scene and the open window, and
 * are ended either through player commands or by calling EndMicrogame directly.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dorberen;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Combo.Tests
{
    public class ShowTests : ShowTest
    {
        [Fact]
        public void RoundsLoadAndUnloadWinsScoreLossesCostLivesAndGameOverShowsResults()
        {
            Do("pick Support 1", "click Play");
            Assert.Contains("ScoreText: 00", Player.Screen());

            MicrogameData data = NextGame();
            // Scene 0 is the Game scene; scene 1 is the microgame loaded additively for the round,
            // picked by the round's difficulty.
            Assert.Equal(Path.GetFileNameWithoutExtension(data.GetScenePath(MicrogameInstance.Difficulty.Easy)), SceneManager.GetSceneAt(1).name);
            Do("win");
            string afterWin = Player.Screen();
            Assert.Contains("scenes: Game\n", afterWin.Replace("\r", string.Empty));
            Assert.Contains("ScoreText: 01", afterWin);
            // The show starts with four lives, so after a win the fourth life is still full.
            Assert.Contains("Life4Full", afterWin);

            NextGame();
            Do("lose");
            string afterLoss = Player.Screen();
            Assert.Contains("ScoreText: 01", afterLoss);
            // A loss empties the fourth life while the score stays at 1.
            Assert.Contains("Life3Full", afterLoss);
            Assert.DoesNotContain("Life4Full", afterLoss);
            Assert.DoesNotContain("FinalScore", afterLoss);

            // Three more losses use up the remaining three lives, ending the show on the results
            // screen with the single win as the final score.
            for (int i = 0; i < 3; i++)
            {
                NextGame();
                Do("lose");
            }
            string results = Player.Screen();
            Assert.Contains("FinalScore: 1", results);
            Assert.DoesNotContain("Life1Full", results);
            Assert.False(sequencer.isRunning);
            // After game over only the Game scene is left; no microgame scene stays loaded.
            Assert.Equal(1, SceneManager.sceneCount);
        }

        [Fact]
        public void DifficultyRisesAtTheMediumAndHardCountsAndPicksThatScene()
        {
            Do("pick Student 2", "click Play");
            for (int game = 0; game < 11; game++)
            {
                MicrogameData data = NextGame();
                // Rounds 0 to 4 expect Easy, 5 to 9 Medium and round 10 Hard. So the sixth round,
                // game 5, is the first Medium one.
                MicrogameInstance.Difficulty expected = game >= 10 ? MicrogameInstance.Difficulty.Hard
                    : game >= 5 ? MicrogameInstance.Difficulty.Medium : MicrogameInstance.Difficulty.Easy;
                Assert.Equal(expected, Object.FindObjectOfType<MicrogameInstance>().difficulty);
                Assert.Equal(Path.GetFileNameWithoutExtension(data.GetScenePath(expected)), SceneManager.GetSceneAt(1).name);
                // The difficulty label's text must equal the enum name of the round's difficulty.
                Assert.Equal(expected.ToString(), Get<TMPro.TextMeshProUGUI>(Get<DifficultyUi>(sequencer, "_difficultyUi"), "_difficultyTextUi").text);
                // Losing the round that crosses the medium count still shows the rise.
                EndGame(game != 4);
            }
            Run(3f);
            Assert.Contains("DifficultyText: Hard", Player.Screen());
            Assert.DoesNotContain("Locked", Player.Screen());
        }

        [Fact]
        public void AMicrogameSceneWithNoInstanceCountsAsAWinAfterTheTimeout()
        {
            // Student 3 is Carol, whose game loads the Timeout scene, which has no
            // MicrogameInstance to end it.
            Do("pick Student 3", "click Play");
            NextGame();
            Assert.Null(Object.FindObjectOfType<MicrogameInstance>());
            Assert.Equal("Timeout", SceneManager.GetSceneAt(1).name);

            // The round ends by itself when its scene unloads. The extra two seconds let the score
            // and lives display update.
            RunUntil(() => SceneManager.sceneCount == 1);
            Run(2f);
            string screen = Player.Screen();
            // The timed-out round scores as a win and costs no life.
            Assert.Contains("ScoreText: 01", screen);
            Assert.Contains("Life4Full", screen);
        }

        [Fact]
        public void NoFailHidesTheLivesAndTheShowNeverEnds()
        {
            // Six losses exceed the four lives, yet with No Fail the show keeps running and no
            // results appear.
            Do("click Options", "pick Fail 1", "pick Support 1", "click Play");
            for (int game = 0; game < 6; game++)
            {
                NextGame();
                EndGame(false);
            }
            Run(3f);
            string screen = Player.Screen();
            Assert.DoesNotContain("Life", screen);
            Assert.DoesNotContain("FinalScore", screen);
            Assert.True(sequencer.isRunning);
        }

        [Fact]
        public void InOrderPlayCyclesThroughEveryGameWithoutRepeats()
        {
            Do("click Options", "pick Order 1", "click Play");
            List<MicrogameData> played = PlayGames(10);

            // The first game played is the sequencer's second entry, not its first.
            Assert.Same(sequencer.datas[1], played[0]);
            // The first five games are all different, and the next five repeat them in the same
            // order.
            Assert.Equal(5, played.Take(5).Distinct().Count());
            Assert.Equal(played.Take(5), played.Skip(5));
        }

        [Fact]
        public void RandomPlayKeepsRecentGamesOutOfThePick()
        {
            Do("click Play");
            List<MicrogameData> played = PlayGames(12);

            // Five games keep a history of three, so each pick differs from the three before it.
            for (int i = 3; i < played.Count; i++)
            {
                // Each window of four consecutive games holds four distinct games. For example, at
                // i = 3 it checks games 0 to 3.
                Assert.Equal(4, played.Skip(i - 3).Take(4).Distinct().Count());
            }
        }

        [Fact]
        public void ResultsAgainStartsANewShowAndMenuReturnsToTheMenu()
        {
            Do("pick Support 1", "click Play");
            LoseAll();
            // The music's low-pass filter is on while the results are shown; Again and Menu must
            // both turn it off.
            AudioLowPassFilter filter = Player.Find<AudioSource>("Music").GetComponent<AudioLowPassFilter>();
            Assert.True(filter.enabled);

            Do("click Again");
            string again = Player.Screen();
            Assert.Contains("ScoreText: 00", again);
            Assert.Contains("Life4Full", again);
            Assert.DoesNotContain("FinalScore", again);
            Assert.False(filter.enabled);

            LoseAll();
            Do("click Menu");
            Assert.Contains("scenes: Menu", Player.Screen());
            // Returning to the menu must not leave a second ComboManager behind.
            Assert.Single(Object.FindObjectsOfType<ComboManager>());
            Assert.False(filter.enabled);
            Do("click Play");
            Assert.Contains("scenes: Game", Player.Screen());
        }

        /// <summary>
        /// Collects the data of each round played, winning every round that has a
        /// MicrogameInstance.
        /// </summary>
        private static List<MicrogameData> PlayGames(int count)
        {
            List<MicrogameData> played = new List<MicrogameData>();
            for (int game = 0; game < count; game++)
            {
                played.Add(NextGame());
                // The null check lets a round without an instance, such as Carol's Timeout scene,
                // end by its own timeout.
                Object.FindObjectOfType<MicrogameInstance>()?.EndMicrogame(true);
            }
            return played;
        }

        private static void LoseAll()
        {
            // Four losses from full lives end the show. With no wins the final score is 0.
            for (int life = 0; life < 4; life++)
            {
                NextGame();
                Do("lose");
            }
            Assert.Contains("FinalScore: 0", Player.Screen());
        }
    }
}
