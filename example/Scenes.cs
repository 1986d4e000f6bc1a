/*
 * Builds each scene in code instead of from a scene file. Register gives the host one builder per
 * scene name. Each builder creates GameObjects, adds components and fills their private serialized
 * fields through Set chains keyed by field name. Menu creates the ComboManager with its audio and
 * microgame list, plus the menu canvas. Game creates the show canvas, status row and results, and
 * ties them to a MicrogameSequencer. Fire and Door each build a microgame scene around a
 * MicrogameInstance. Objects get names that Player's commands and screen dump look up.
 */
using Dorberen;
using GarnoLio.LowPolyFencePack;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The scenes, built from the real classes and wired as Unity's scene files would wire them.
    /// </summary>
    public static class Scenes
    {
        public static void Register()
        {
            // Menu is the scene Player.Start loads first.
            Host.RegisterScene("Menu", BuildMenu);
            Host.RegisterScene("Game", BuildGame);
            Host.RegisterScene("Fire", BuildFire);
            Host.RegisterScene("Door", BuildDoor);
            // Timeout builds no MicrogameInstance, so in a game using it Player's win and lose
            // commands find nothing to end.
            Host.RegisterScene("Timeout", () => new GameObject("Scenery"));
        }

        #region Helpers

        /// <summary>
        /// Every object gets a 100 by 100 RectTransform. SetParent with false keeps local position
        /// and scale rather than world ones. Passing active false builds the object switched off,
        /// as happens with Lost and Selected.
        /// </summary>
        private static GameObject Make(string name, Component parent = null, bool active = true)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<RectTransform>().sizeDelta = new Vector2(100f, 100f);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            go.SetActive(active);
            return go;
        }

        private static T Add<T>(string name, Component parent) where T : Component
        {
            // A new active child named name, with T added to it.
            return Make(name, parent).AddComponent<T>();
        }

        private static TextMeshProUGUI Text(string name, Component parent, string text)
        {
            TextMeshProUGUI textUi = Add<TextMeshProUGUI>(name, parent);
            textUi.text = text;
            return textUi;
        }

        /// <summary>A button with its label on the same object.</summary>
        private static Button Button(string name, Component parent)
        {
            // The label's text equals the button's name, so Screen prints 'Play: Play' and
            // Player's click finds it by that same word.
            return Text(name, parent, name).gameObject.AddComponent<Button>();
        }

        private static Sprite Art(string name)
        {
            // A bare sprite that carries only a name, enough to tell previews and reactions apart.
            return new Sprite { name = name };
        }

        private static AnimateFlashUI Flash(Component owner)
        {
            // The flash component sits on the owner's own object but paints a new child Image
            // named after the owner plus Flash, such as ScoreFlash.
            AnimateFlashUI flash = owner.gameObject.AddComponent<AnimateFlashUI>();
            flash.flashGraphicUI = Add<Image>(owner.name + "Flash", owner);
            return flash;
        }

        private static MicrogameData Game(string student, int number, GameObject prefab, params string[] scenePaths)
        {
            MicrogameData data = ScriptableObject.CreateInstance<MicrogameData>();
            // Student and number are joined, so Alice and 1 give Alice1, which also names the
            // preview sprite.
            data.name = student + number;
            // Scene paths go Easy, Medium, Hard, and MicrogameData repeats the last one. So Bob2
            // plays Door on Easy and Fire on Medium and Hard. Dave1, with no path, is not valid.
            return data.Set("_studentName", student).Set("_microgameNumber", number).Set("_scenePaths", scenePaths)
                .Set("_previewSprite", Art(data.name)).Set("_microgamePrefab", prefab);
        }

        #endregion Helpers

        private static void BuildMenu()
        {
            GameObject manager = new GameObject("ComboManager");
            AudioSource[] sfx = new AudioSource[4];
            string[] sfxNames = { "ButtonSfx", "SelectionSfx", "HighlightSfx", "ResultsSfx" };
            // Sources are created in SfxType order (Button, Selection, Highlight, Results), since
            // AudioController.Play indexes this array by the enum's value.
            for (int i = 0; i < sfx.Length; i++) sfx[i] = Add<AudioSource>(sfxNames[i], manager.transform);
            AudioSource music = Add<AudioSource>("Music", manager.transform);
            AudioLowPassFilter filter = music.gameObject.AddComponent<AudioLowPassFilter>();
            // The low-pass filter starts off, so the music plays unmuffled until something enables
            // it.
            filter.enabled = false;
            AudioController audio = manager.AddComponent<AudioController>()
                .Set("_sfxSources", sfx).Set("_musicSource", music).Set("_musicFilter", filter);

            GameObject winnable = new GameObject("MicrogamePrefab");
            // An empty object handed to Host.Prefab. Games given it report
            // isMicrogamePrefabSupported as true; games given null report false.
            Host.Prefab(winnable);
            MicrogameDictionary dictionary = ScriptableObject.CreateInstance<MicrogameDictionary>().Set("_microgameDatas", new[]
            {
                Game("Alice", 1, winnable, "Scenes/Fire.unity"),
                Game("Alice", 2, null, "Scenes/Timeout.unity"),
                Game("Bob", 1, winnable, "Scenes/Door.unity"),
                Game("Bob", 2, null, "Scenes/Door.unity", "Scenes/Fire.unity"),
                Game("Carol", 1, null, "Scenes/Timeout.unity"),
                Game("Dave", 1, winnable),
            });
            manager.AddComponent<ComboManager>().Set("_allMicrogames", dictionary).Set("_audioController", audio);

            GameObject canvas = Make("MenuCanvas");
            // The menu canvas stays enabled, so IsVisible judges menu objects only by the options
            // panel's CanvasGroup.
            canvas.AddComponent<Canvas>();
            Button options = Button("Options", canvas.transform);
            // The Order, Fail, Difficulty and Support dropdowns sit in this panel, whose
            // CanvasGroup is the fade group, so they drop out of Screen at alpha 0. Student sits
            // directly on the canvas.
            GameObject panel = Make("OptionsPanel", canvas.transform);
            GameObject hidden = Make("OptionsHidden", canvas.transform);
            // The hidden reference sits 400 units below the canvas origin, while OptionsShown
            // stays at zero.
            hidden.transform.localPosition = new Vector3(0f, -400f, 0f);
            canvas.AddComponent<MicrogameMenuUi>()
                .Set("_playButtonUi", Button("Play", canvas.transform))
                .Set("_optionButtonUi", options)
                .Set("_optionTextUi", options.GetComponent<TextMeshProUGUI>())
                .Set("_studentDropdownUi", Add<TMP_Dropdown>("Student", canvas.transform))
                .Set("_randomDropdownUi", Add<TMP_Dropdown>("Order", panel.transform))
                .Set("_failDropdownUi", Add<TMP_Dropdown>("Fail", panel.transform))
                .Set("_difficultyDropdownUi", Add<TMP_Dropdown>("Difficulty", panel.transform))
                .Set("_supportDropdownUi", Add<TMP_Dropdown>("Support", panel.transform))
                .Set("_versionTextUi", Text("Version", canvas.transform, string.Empty))
                .Set("_optionAnimHandle", panel.transform)
                .Set("_optionInterper", Add<SpringInterper>("OptionsSpring", canvas.transform))
                .Set("_fadeGroup", panel.AddComponent<CanvasGroup>())
                .Set("_hideReferenceHandle", hidden.transform)
                .Set("_showReferenceHandle", Make("OptionsShown", canvas.transform).transform)
                .Set("_noGameWarningEnableHandle", Text("Warning", canvas.transform, "No game matches these settings").gameObject);

            // The Quit button is a sibling of QuitDialog under the canvas rather than its child.
            Make("QuitDialog", canvas.transform).AddComponent<QuitMenuUi>().Set("_confirmButtonUi", Button("Quit", canvas.transform));
        }

        private static void BuildGame()
        {
            GameObject root = Make("Show");
            // This canvas becomes the sequencer's _gameCanvas.
            Canvas canvas = root.AddComponent<Canvas>();
            // One spring is shared by WindowBackground and the sequencer.
            SpringInterper windowSpring = Add<SpringInterper>("WindowSpring", root.transform);

            GameObject window = Make("Window", root.transform);
            RectTransform frame = Make("WindowFrame", window.transform).GetComponent<RectTransform>();
            RectTransform fullScreen = Make("FullScreen", window.transform).GetComponent<RectTransform>();
            // FullScreen is 1920 by 1080 and serves as the hide-scale reference, while WindowFrame
            // keeps Make's 100 by 100.
            fullScreen.sizeDelta = new Vector2(1920f, 1080f);
            Image icon = Add<Image>("WindowIcon", frame);
            // Falls linearly from 1 at time 0 to 0 at time 1; both the icon fade and the status
            // fade use it.
            AnimationCurve fadeOut = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
            // Status parents the tile grid, lives, score and difficulty, so taking this
            // CanvasGroup to alpha 0 removes them all from Screen. Results sits outside it.
            CanvasGroup status = Add<CanvasGroup>("Status", root.transform);
            WindowBackground background = window.AddComponent<WindowBackground>()
                .Set("_animHandle", frame).Set("_iconSprite", icon)
                .Set("_iconFadeGroup", icon.gameObject.AddComponent<CanvasGroup>()).Set("_iconFadeCurve", fadeOut)
                .Set("_scrimFadeGroup", Add<CanvasGroup>("Scrim", window.transform))
                .Set("_statusFadeGroup", status).Set("_statusFadeCurve", fadeOut)
                .Set("_hideScaleReference", fullScreen).Set("_interper", windowSpring);

            GameObject grid = Make("StatusGrid", status);
            MicrogameStatusUi statusUi = grid.AddComponent<MicrogameStatusUi>()
                .Set("_tilePrefabUi", BuildTile()).Set("_parentHandle", grid.transform);

            GameObject lives = Make("Lives", status);
            // Four lives, each icon with a '<3' child as its full part. LivesUi.Reset(3) shows
            // Life1 to Life3, and SetAmount(2) then keeps only Life1Full and Life2Full.
            GameObject[] icons = new GameObject[4];
            GameObject[] fulls = new GameObject[4];
            for (int i = 0; i < icons.Length; i++)
            {
                icons[i] = Make("Life" + (i + 1), lives.transform);
                fulls[i] = Text("Life" + (i + 1) + "Full", icons[i].transform, "<3").gameObject;
            }
            LivesUi livesUi = lives.AddComponent<LivesUi>()
                .Set("_iconEnableHandles", icons).Set("_fullEnableHandles", fulls).Set("_flash", Flash(lives.transform));

            GameObject score = Make("Score", status);
            GameObject callout = Make("Callout", score.transform);
            CanvasGroup bubble = Add<CanvasGroup>("Bubble", callout.transform);
            // The callout fades the Bubble group over 0.25 seconds. CalloutText sits inside
            // Bubble, so the message hides along with it.
            AnimateFadeUI calloutFade = callout.AddComponent<AnimateFadeUI>();
            calloutFade.fadeGroup = bubble;
            calloutFade.fadeDuration = 0.25f;
            ScoreUi scoreUi = score.AddComponent<ScoreUi>()
                .Set("_amountTextUis", new[] { Text("ScoreText", score.transform, string.Empty) })
                .Set("_calloutUi", callout.AddComponent<CalloutBubbleUi>()
                    .Set("_messageTextUi", Text("CalloutText", bubble, string.Empty)).Set("_fade", calloutFade))
                .Set("_statusMessagesGood", new[] { "Nice!", "Good one!" })
                .Set("_statusMessagesGooder", new[] { "On fire!", "Unstoppable!" })
                .Set("_scaleInterper", Add<SpringInterper>("ScoreSpring", score.transform))
                .Set("_scaleHandle", score.transform).Set("_flash", Flash(score.transform));

            GameObject difficulty = Make("Difficulty", status);
            DifficultyUi difficultyUi = difficulty.AddComponent<DifficultyUi>()
                .Set("_difficultyTextUi", Text("DifficultyText", difficulty.transform, string.Empty))
                .Set("_lockEnableHandle", Text("Locked", difficulty.transform, "Locked").gameObject)
                .Set("_flash", Flash(difficulty.transform));

            GameObject results = Make("Results", root.transform);
            // Again and Menu are buttons Player can click by those names while Results is visible.
            MicrogameResultsUi resultsUi = results.AddComponent<MicrogameResultsUi>()
                .Set("_scoreTextUi", Text("FinalScore", results.transform, string.Empty))
                .Set("_againButtonUi", Button("Again", results.transform))
                .Set("_menuButtonUi", Button("Menu", results.transform));

            root.AddComponent<MicrogameSequencer>()
                .Set("_statusUi", statusUi).Set("_livesUi", livesUi).Set("_scoreUi", scoreUi)
                .Set("_difficultyUi", difficultyUi).Set("_resultsUi", resultsUi).Set("_windowInterper", windowSpring)
                .Set("_windowBackground", background).Set("_gameCanvas", canvas);
        }

        /// <summary>The status grid's tile prefab.</summary>
        private static StatusTileUi BuildTile()
        {
            // Built as a free object rather than under the grid and handed to Host.Prefab below;
            // the grid gets only its StatusTileUi.
            GameObject tile = Make("Tile");
            Image reaction = Add<Image>("Reaction", tile.transform);
            // Reaction, Lost and Selected all start switched off.
            reaction.gameObject.SetActive(false);
            StatusTileUi tileUi = tile.AddComponent<StatusTileUi>()
                .Set("_mainImageUi", Add<Image>("Preview", tile.transform))
                .Set("_loseEnableHandle", Make("Lost", tile.transform, false))
                .Set("_uvScroller", tile.AddComponent<UvScrollerUi>().Set("_rawImageUi", Add<RawImage>("Pattern", tile.transform)))
                .Set("_selectedEnableHandle", Make("Selected", tile.transform, false))
                .Set("_flash", Flash(tile.transform))
                .Set("_reactionEnableHandle", reaction.gameObject).Set("_reactionImageUi", reaction)
                .Set("_helloReactionSprites", new[] { Art("Wave") })
                .Set("_goodReactionSprites", new[] { Art("Cheer"), Art("Clap") })
                .Set("_badReactionSprites", new[] { Art("Groan") });
            Host.Prefab(tile);
            return tileUi;
        }

        private static void BuildFire()
        {
            // Its Awake takes the difficulty last set through
            // MicrogameInstance.PrepSceneDifficulty.
            new GameObject("FireGame").AddComponent<MicrogameInstance>();

            GameObject fire = new GameObject("Fire");
            fire.AddComponent<Collider>();
            FireCollidar collidar = fire.AddComponent<FireCollidar>();
            collidar.FlameSound = Add<AudioSource>("FlameSound", fire.transform);
            collidar.FlameExSound = Add<AudioSource>("FlameExSound", fire.transform);
            // The fire built here goes both to Host.Prefab and to the spawner as _firePrefab.
            Host.Prefab(fire);

            Transform[] spawnPoints = new Transform[3];
            for (int i = 0; i < spawnPoints.Length; i++)
            {
                spawnPoints[i] = new GameObject("Spawn" + i).transform;
                // x = i * 2 - 2 puts the three points at -2, 0 and 2.
                spawnPoints[i].localPosition = new Vector3(i * 2f - 2f, 0f, 0f);
            }
            new GameObject("Spawner").AddComponent<RandomSpawner>().Set("_firePrefab", fire).Set("_spawnPoints", spawnPoints);

            // Named Water, which is the name Player's water command looks up to pass as the
            // entering collider.
            new GameObject("Water") { tag = "Water" }.AddComponent<Collider>();
        }

        private static void BuildDoor()
        {
            new GameObject("DoorGame").AddComponent<MicrogameInstance>();

            GameObject door = new GameObject("Door");
            door.AddComponent<Collider>();
            door.AddComponent<DoorToggle>();
            // The hinge goes to the DoorController on the door object. Player's door command
            // prints this Hinge's y angle after each click.
            door.GetComponent<DoorController>().Set("hinge", new GameObject("Hinge").transform);
        }
    }
}
