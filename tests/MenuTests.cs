/*
 * Drives the example's menu with typed player commands and checks the text that Player.Screen
 * reports. The tests cover the student and option dropdowns, the options panel toggling, and Play
 * either loading the Game scene or warning and staying on the menu. They also check the dictionary
 * filter that decides which games reach the sequencer, the settings object carried into the show,
 * and Quit. Each test starts from a fresh menu through the ShowTest constructor.
 */
using System.Collections.Generic;
using System.Linq;
using Dorberen;
using Example;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Combo.Tests
{
    public class MenuTests : ShowTest
    {
        [Fact]
        public void MenuListsStudentsAndOptionsAndPlayStartsTheShow()
        {
            string menu = Player.Screen();
            Assert.Contains("Student: All Students [0 All Students, 1 Alice, 2 Bob, 3 Carol]", menu);
            Assert.Contains("Version: Version 1.0", menu);
            Assert.Contains("Options: Show Options", menu);
            Assert.DoesNotContain("Order:", menu);
            Assert.DoesNotContain("Warning", menu);

            Do("click Options");
            string options = Player.Screen();
            Assert.Contains("Options: Hide Options", options);
            Assert.Contains("Order: Random [0 Random, 1 In Order]", options);
            Assert.Contains("Fail: Default [0 Default, 1 No Fail]", options);
            Assert.Contains("Difficulty: Default [0 Default, 1 Only Easy, 2 Only Medium, 3 Only Hard]", options);
            Assert.Contains("Support: Show All Games [0 Show All Games, 1 Limit To Winnable]", options);

            Do("click Options");
            Assert.DoesNotContain("Order:", Player.Screen());

            Do("click Play");
            Assert.StartsWith("scenes: Game\n", Player.Screen().Replace("\r", string.Empty));
            // With All Students and Show All Games, every one of the five games the dictionary
            // keeps reaches the sequencer.
            Assert.Equal(5, sequencer.datas.Count);
        }

        [Fact]
        public void PlayWithNoMatchingGameWarnsAndStaysOnTheMenu()
        {
            // Student 3 is Carol. Her only game has no prefab, as the dictionary test shows, so
            // limiting to winnable games leaves nothing to play.
            Do("pick Student 3", "pick Support 1");
            Assert.Contains("Warning: No game matches these settings", Player.Screen());

            // The button sound is written to standard output, so the click runs under Capture to
            // read it.
            string output = Capture(() => Do("click Play"));
            Assert.Contains("sound: ButtonSfx", output);
            Assert.Contains("scenes: Menu", Player.Screen());
            // No MicrogameSettings object means the show was never set up.
            Assert.Null(Object.FindObjectOfType<MicrogameSettings>());

            Do("pick Support 0");
            Assert.DoesNotContain("Warning", Player.Screen());
        }

        [Fact]
        public void DictionaryDropsInvalidGamesAndFiltersByPrefabStudentAndNumber()
        {
            MicrogameDictionary dictionary = ComboManager.instance.allMicrogames;
            // The copy is passed by ref and refilled by GetDatas on every call, so each assertion
            // sees only its own filter's result.
            List<MicrogameData> datas = new List<MicrogameData>(dictionary.microgameDatas);
            string Names(string studentName, bool requirePrefab, int number)
            {
                dictionary.GetDatas(ref datas, studentName, requirePrefab, number);
                return string.Join(" ", datas.Select(d => d.name));
            }

            // An empty student name and a number of -1 apply no filter, so only the dropping of
            // invalid games shows here.
            Assert.Equal("Alice1 Alice2 Bob1 Bob2 Carol1", Names(string.Empty, false, -1));
            // A null student name filters like an empty one. Requiring a prefab keeps only Alice1
            // and Bob1.
            Assert.Equal("Alice1 Bob1", Names(null, true, -1));
            Assert.Equal("Bob1 Bob2", Names("Bob", false, -1));
            // Number 2 keeps the second game of each student. Carol has no second game.
            Assert.Equal("Alice2 Bob2", Names(string.Empty, false, 2));
            Assert.Equal(string.Empty, Names("Carol", true, -1));
        }

        [Fact]
        public void SettingsAreCarriedIntoTheShowAndAForcedDifficultyStays()
        {
            // Student index 2 is Bob, from the list [0 All Students, 1 Alice, 2 Bob, 3 Carol].
            Do("click Options", "pick Order 1", "pick Fail 1", "pick Difficulty 1", "pick Support 1", "pick Student 2", "click Play");

            MicrogameSettings settings = Object.FindObjectOfType<MicrogameSettings>();
            Assert.Equal(("Bob", true, MicrogameInstance.Difficulty.Easy), (settings.studentName, settings.isForcedDifficulty, settings.forcedDifficulty));
            Assert.Equal((MicrogameMenuUi.OptionsRandom.In_Order, MicrogameMenuUi.OptionsFail.No_Fail, MicrogameMenuUi.OptionsSupport.Limit_to_winnable),
                (settings.randomType, settings.failType, settings.supportType));
            // Bob plus Limit To Winnable leaves only Bob1, the one Bob game that has a prefab.
            Assert.Equal("Bob1", string.Join(" ", sequencer.datas.Select(d => d.name)));
            string show = Player.Screen();
            Assert.Contains("Locked: Locked", show);
            // No Fail hides the life display entirely.
            Assert.DoesNotContain("Life", show);

            // Six wins pass the count at which difficulty rises to Medium in an unforced show.
            // Easy holding through all of them shows the forced choice wins out.
            for (int game = 0; game < 6; game++)
            {
                NextGame();
                Assert.Equal(MicrogameInstance.Difficulty.Easy, Object.FindObjectOfType<MicrogameInstance>().difficulty);
                EndGame(true);
            }
            // Gives the difficulty display time to update after the last round.
            Run(3f);
            Assert.Contains("DifficultyText: Easy", Player.Screen());
        }

        [Fact]
        public void QuitPlaysTheButtonSoundThenQuits()
        {
            string atQuit = null;
            Capture(() =>
            {
                // The handler snapshots the captured output at the moment of quitting, proving the
                // button sound was written before the quit and not after it.
                Application.quitting += () => atQuit = captured.ToString();
                Player.Do("click Quit");
            });
            Assert.True(Player.hasQuit);
            // Trim drops the trailing newline of the written line.
            Assert.Equal("sound: ButtonSfx", atQuit.Trim());
        }
    }
}
