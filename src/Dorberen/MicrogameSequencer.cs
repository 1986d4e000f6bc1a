/*
 * Runs rounds of microgames until lives run out. Reset reads the optional MicrogameSettings,
 * filters and shuffles the game list, resets the UI and starts ExecuteSequence. Each round picks a
 * game, animates its selection tile and loads the game's scene additively for the current
 * difficulty. It then waits on flags that the sceneLoaded and sceneUnloaded callbacks clear. A
 * MicrogameInstance in the loaded scene reports win or loss through OnMicrogameEnded; if there is
 * none, the round counts as a win after a timeout. The leaving transition requests the scene
 * unload that the next round waits for, and ExecuteStopMainRoutine halts the loop and waits out
 * any pending load or unload.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

// The controller for wrapping the various microgames into a fun, game-show style experience.
namespace Dorberen
{
    /// <summary>
    /// Primary controller for loading, starting, configuring, and finishing individual microgame instances during the game show experience.
    /// </summary>
    public class MicrogameSequencer : MonoBehaviour
    {
        /// <summary>
        /// This is the phase of the current round. ExecuteSequence polls it for Results, which is
        /// set by OnMicrogameEnded or by the timeout path, and puts it back to None between rounds.
        /// </summary>
        public enum MicrogameState
        {
            None,
            Loading,
            Loaded,
            Timeout,
            Results,
            Unloading,
        }

        /// <summary>
        /// This is the starting life count on each Reset. The lives UI also receives it, unless
        /// No_Fail is chosen, in which case it receives -1.
        /// </summary>
        [SerializeField]
        private int _totalLives = 4;
        [SerializeField]
        private int _difficultyMediumCount = 5;
        [SerializeField]
        private int _difficultyHardCount = 10;

        private int _lives;
        private int _gameCount;
        private int _score;

        private bool _isDifficultyLocked;
        private MicrogameInstance.Difficulty _lockedDifficulty;
        /// <summary>
        /// When false, losses cost no lives, so with a positive life count isGameOver never turns
        /// true and rounds continue indefinitely.
        /// </summary>
        private bool _isFailStateActive = true;
        private List<MicrogameData> _currentDatas = new List<MicrogameData>();

        /// <summary>
        /// isRunning reads both this handle and _isRunningLocal. Reset sets both, and
        /// ExecuteSequence clears both when the game ends.
        /// </summary>
        private Coroutine _routine;
        private bool _isRunningLocal;
        private Coroutine _transitionRoutine;
        private bool _isRandom = true;
        /// <summary>
        /// This holds the most recent picks, oldest first, trimmed to _dataHistoryCount. Random
        /// picks reroll while they land on an entry in it. The default of 2 is replaced in Reset.
        /// </summary>
        private List<MicrogameData> _dataHistories = new List<MicrogameData>();
        private int _dataHistoryCount = 2;
        /// <summary>
        /// This is the scene name, not its path, because the load and unload callbacks compare it
        /// with scene.name. It is emptied once the scene unloads.
        /// </summary>
        private string _loadedSceneName = string.Empty;
        private MicrogameState _microgameState;
        private bool _isMicrogameWin;
        /// <summary>
        /// Both flags are raised together before each load. OnMicrogameLoaded and
        /// OnMicrogameUnloaded clear them, and the coroutines spin on them.
        /// </summary>
        private bool _isMicrogameLoadPending;
        private bool _isMicrogameUnloadPending;

        [SerializeField]
        private MicrogameStatusUi _statusUi;
        [SerializeField]
        private LivesUi _livesUi;
        [SerializeField]
        private ScoreUi _scoreUi;
        [SerializeField]
        private DifficultyUi _difficultyUi;
        [SerializeField]
        private MicrogameResultsUi _resultsUi;
        [SerializeField]
        private SpringInterper _windowInterper;
        [SerializeField]
        private WindowBackground _windowBackground;
        [SerializeField]
        private Canvas _gameCanvas;

        /// <summary>
        /// This is how long to wait before faking a win when the loaded scene holds no
        /// MicrogameInstance.
        /// </summary>
        [SerializeField]
        private float _timeoutDuration = 1f;

        [SerializeField]
        private float _startDelay = 1f;
        [SerializeField]
        private float _preGameDelay = 1f;
        [SerializeField]
        private float _selectGameDelay = 1f;
        [SerializeField]
        private float _selectGameFlashDelay = 0.5f;
        [SerializeField]
        private float _postGameDelay = 1f;
        [SerializeField]
        private float _successDelay = 1f;
        [SerializeField]
        private float _failureDelay = 1f;

        public int totalLives
        {
            get { return this._totalLives; }
        }

        public bool isGameOver
        {
            get { return this._lives <= 0; }
        }

        /// <summary>
        /// The difficulty comes from _gameCount unless it is locked. With the default thresholds of
        /// 5 and 10, counts 0–4 give Easy, 5–9 give Medium and 10 or more give Hard.
        /// </summary>
        private MicrogameInstance.Difficulty _currentDifficulty
        {
            get
            {
                MicrogameInstance.Difficulty difficulty = this._lockedDifficulty;
                if (this._isDifficultyLocked == false)
                {
                    difficulty = MicrogameInstance.Difficulty.Easy;
                    if (this._gameCount >= this._difficultyHardCount)
                    {
                        difficulty = MicrogameInstance.Difficulty.Hard;
                    }
                    else if (this._gameCount >= this._difficultyMediumCount)
                    {
                        difficulty = MicrogameInstance.Difficulty.Medium;
                    }
                }

                return difficulty;
            }
        }

        public bool isFailStateActive
        {
            get { return _isFailStateActive; }
        }

        public List<MicrogameData> datas
        {
            get { return this._currentDatas; }
        }

        public bool isRunning
        {
            get { return this._routine != null || this._isRunningLocal; }
        }

        /// <summary>
        /// Reset is skipped if another caller has already started the sequence, because Reset
        /// itself starts a new ExecuteSequence.
        /// </summary>
        private void Start()
        {
            if (this.isRunning == false)
            {
                this.Reset();
            }
        }

        public void SetVisible(bool isVisible)
        {
            // Only the canvas rendering is toggled; the sequence coroutine keeps running.
            this._gameCanvas.enabled = isVisible;
        }

		/// <summary>
		/// This must be run as a coroutine. It stops the round loop and any window transition, then
		/// waits for an in-flight load to finish. If the scene has not been unloaded yet, it
		/// requests the unload itself, because a stopped transition would never issue it.
		/// </summary>
		public IEnumerator ExecuteStopMainRoutine()
		{
			if (this.isRunning)
			{
				this.StopCoroutine(this._routine);
				this._routine = null;
				this._isRunningLocal = false;
				if (this._transitionRoutine != null)
				{
					this.StopCoroutine(this._transitionRoutine);
					this._transitionRoutine = null;
				}
				// It waits for OnMicrogameLoaded, so the scene named _loadedSceneName exists
				// before the unload below targets it.
				while(this._isMicrogameLoadPending == true)
				{
					yield return null;
				}

				if (this._isMicrogameUnloadPending)
				{
					// The handler is subscribed before the unload starts so that it sees this
					// unload and clears _isMicrogameUnloadPending, which ends the wait below.
					SceneManager.sceneUnloaded += OnMicrogameUnloaded;
					SceneManager.UnloadSceneAsync(this._loadedSceneName);

					while (this._isMicrogameUnloadPending == true)
					{
						yield return null;
					}
				}
			}
		}

        /// <summary>
        /// Prepares the sequencer for beginning the microgame sequence. 
        /// </summary>
        public void Reset()
        {
            // These are the defaults used when no MicrogameSettings object exists; with them
            // nothing is filtered and every option is at its usual setting.
            this._lives = this.totalLives;
            this._score = 0;
            this._gameCount = 0;

            this._dataHistories.Clear();
            this._microgameState = MicrogameState.None;

            string studentName = string.Empty;
            this._isDifficultyLocked = false;
            this._isRandom = true;
            this._isFailStateActive = true;
            bool requireMicrogamePrefab = false;
            int requiredMicrogameIndex = -1;
            int numberVisibleLives = this.totalLives;

            // MicrogameSettings marks its GameObject DontDestroyOnLoad, so a settings object from
            // a menu scene can still be found here.
            MicrogameSettings settings = FindObjectOfType<MicrogameSettings>();
            if (settings != null)
            {
                studentName = settings.studentName;
                this._isDifficultyLocked = settings.isForcedDifficulty;
                this._lockedDifficulty = settings.forcedDifficulty;
                requiredMicrogameIndex = settings.microgameNumber;

                if (settings.randomType == MicrogameMenuUi.OptionsRandom.In_Order)
                {
                    this._isRandom = false;
                }

                if (settings.failType == MicrogameMenuUi.OptionsFail.No_Fail)
                {
                    this._isFailStateActive = false;
                    numberVisibleLives = -1;
                }

                if (settings.supportType == MicrogameMenuUi.OptionsSupport.Limit_to_winnable)
                {
                    requireMicrogamePrefab = true;
                }
            }

            // GetDatas clears and refills _currentDatas, drops invalid entries and then applies
            // each filter. An empty student name and an index of -1 mean that filter is skipped.
            ComboManager.instance.allMicrogames.GetDatas(ref this._currentDatas, studentName, requireMicrogamePrefab, requiredMicrogameIndex);
            UtilsMath.Shuffle(this._currentDatas);
            // For example, 7 games give ceil(3.5) = 4 history slots and 1 game gives 1. The
            // history can therefore never hold the whole list once there are two or more entries.
            this._dataHistoryCount = Mathf.CeilToInt(this._currentDatas.Count * 0.5f); // for random retrieval, only allow at most 50% of the games to be picked from the history

            this._statusUi.Reset();
            this._livesUi.Reset(numberVisibleLives);
            this._scoreUi.Reset();

            this._difficultyUi.SetLocked(this._isDifficultyLocked);
            this._difficultyUi.SetDifficulty(this._currentDifficulty, true);
            this._resultsUi.SetVisible(false);

            // Both running markers are set before the coroutine starts, so isRunning is true from
            // here until ExecuteSequence clears them at game over.
            this._isRunningLocal = true;
            this._routine = this.StartCoroutine(this.ExecuteSequence());
        }

        private IEnumerator ExecuteSequence()
        {
            // Because lastIndex starts at 0, in-order mode begins at index 1 of the shuffled list.
            // With 3 games the order is 1, 2, 0, 1 and so on.
            int lastIndex = 0;

            this._windowInterper.SetVisible(true, true);
            yield return new WaitForSeconds(this._startDelay);

            while (this.isGameOver == false)
            {
                // The block below will load and prepare a microgame asset for play.
                // If there is any issue while loading, the microgame will *still*
                // continue as usual, but no game will be played and no victory
                // condition will trigger.

                // Pick the next microgame
                MicrogameData data = this.PickNewGame(ref lastIndex);

                // Wait to transition to microgame
                yield return new WaitForSeconds(this._preGameDelay);
                // The tile cycling animation is given the same duration that the next wait uses,
                // so the flash starts once cycling finishes.
                this._statusUi.CycleToActiveTile(this._selectGameDelay);

                yield return new WaitForSeconds(this._selectGameDelay);
                this._statusUi.GetActiveTile().Flash();

                yield return new WaitForSeconds(this._selectGameFlashDelay);

                // Try to load microgame
                this._isMicrogameLoadPending = true;
                // The unload flag is raised together with the load, so both the end-of-round wait
                // and ExecuteStopMainRoutine cover this scene until OnMicrogameUnloaded fires.
                this._isMicrogameUnloadPending = true;
                this._microgameState = MicrogameState.Loading;

                MicrogameInstance.Difficulty difficulty = this._currentDifficulty;

                // Difficulty is read once per round. It is used both to prepare the scene and to
                // pick its path, and it is compared after the round to detect an increase.
                MicrogameInstance.PrepSceneDifficulty(difficulty);
                string scenePath = data.GetScenePath(difficulty);
                this._loadedSceneName = this.GetSceneName(scenePath);
                // The handler is subscribed before loading, and it removes itself only when the
                // matching scene name arrives.
                SceneManager.sceneLoaded += OnMicrogameLoaded;
                SceneManager.LoadSceneAsync(scenePath, LoadSceneMode.Additive);

                // Wait until the microgame is loaded
                while (this._isMicrogameLoadPending == true)
                {
                    yield return null;
                }

                // Activate microgame for play
                this.SetMicrogameVisible(true);
                // The end handler is attached only while this round waits for Results and is
                // detached right after, so the callback never stays on a past instance.
                MicrogameInstance instance = GameObject.FindObjectOfType<MicrogameInstance>();
                if (instance != null)
                {
                    instance.OnMicrogameEnded += this.OnMicrogameEnded;

                    // Wait until microgame has completed
                    while (this._microgameState != MicrogameState.Results)
                    {
                        yield return null;
                    }

                    instance.OnMicrogameEnded -= this.OnMicrogameEnded;
                }
                else
                {
                    // Wait a little and fake win
                    this._microgameState = MicrogameState.Timeout;
                    yield return new WaitForSeconds(this._timeoutDuration);

                    // Results is set directly so that the scoring path below runs exactly as it
                    // does for a real finish.
                    this._microgameState = MicrogameState.Results;
                    this._isMicrogameWin = true;
                }
                // The leaving transition runs in parallel with the waits below. It finishes by
                // unloading the scene, which is what the unload wait at the end of the round waits
                // for.
                this.SetMicrogameVisible(false);

                // Wait to transition to post-game
                yield return new WaitForSeconds(this._postGameDelay);

                // Update score and determine win conditions
                this._gameCount++;

                // A win adds a point. A loss costs a life only when the fail state is active, so
                // with No_Fail a loss changes neither score nor lives.
                if (this._isMicrogameWin)
                {
                    this._score++;
                    this._scoreUi.SetScore(this._score, true);
                }
                else if (this._isFailStateActive)
                {
                    this._lives--;
                    this._livesUi.SetAmount(this._lives, false);
                }

                // _gameCount was just incremented, so a threshold crossed this round shows
                // here, won or lost. With a medium count of 5, the fifth game (count 4 to 5)
                // reports an increase.
                bool isDifficultyIncrease = this._currentDifficulty != difficulty;

                this._statusUi.OnResult(this._isMicrogameWin);

                // The result delay depends on the outcome: the success delay after a win and the
                // failure delay after a loss.
                float resultDelay = this._successDelay;
                if (this._isMicrogameWin == false)
                {
                    resultDelay = this._failureDelay;
                }
                yield return new WaitForSeconds(resultDelay);
                
                // Animate if there was a difficulty increase
                if (isDifficultyIncrease)
                {
                    // The difficulty display is animated only after the result pause, reading the
                    // difficulty that now applies to the next round.
                    this._difficultyUi.SetDifficulty(this._currentDifficulty, false);
                }

                // Wait until microgame has unloaded before proceeding to next round
                while (this._isMicrogameUnloadPending == true)
                {
                    yield return null;
                }

                // The state goes back to None only after the unload completes, so the next round
                // starts from a clean state.
                this._microgameState = MicrogameState.None;
            }

            // This is reached only once lives reach zero; the final score is shown and both
            // running markers are cleared.
            this._resultsUi.SetVisible(true);
            this._resultsUi.SetScore(this._score);
            this._routine = null;
            this._isRunningLocal = false;
        }

        private MicrogameData PickNewGame(ref int lastIndex)
        {
            // A random index is drawn first in both modes; in-order mode overwrites it below.
            int pickIndex = UnityEngine.Random.Range(0, this._currentDatas.Count);

            if (this._isRandom)
            {
                // Rerolling happens only when the list is larger than the history. With 4 games
                // and a cap of 2, picks reroll until they miss the last two games. With a single
                // game the check fails and that game repeats.
                if (this._currentDatas.Count > this._dataHistories.Count)
                {
                    while (this._dataHistories.Contains(this._currentDatas[pickIndex]))
                    {
                        pickIndex = UnityEngine.Random.Range(0, this._currentDatas.Count);
                    }
                }
            }
            else
            {
                // In-order mode steps one past the previous pick and wraps to 0 after the last
                // entry.
                pickIndex = (lastIndex + 1) % this._currentDatas.Count;
            }

            MicrogameData data = this._currentDatas[pickIndex];
            lastIndex = pickIndex;

            this._dataHistories.Add(data);
            // The oldest entries are trimmed first; a cap of zero leaves the history untrimmed.
            while (this._dataHistoryCount > 0 && this._dataHistories.Count > this._dataHistoryCount)
            {
                this._dataHistories.RemoveAt(0);
            }

            // The status UI chooses the tile for this game, and that tile, when one exists, is
            // filled with the picked data.
            this._statusUi.PickActiveTile(data);
            StatusTileUi tileUi = this._statusUi.GetActiveTile();
            if (tileUi != null)
            {
                tileUi.SetData(data, false);
            }

            return data;
        }

        /// <summary>
        /// Any running transition is stopped first, so the entering and leaving coroutines never
        /// drive the window and ComboManager state at the same time.
        /// </summary>
        private void SetMicrogameVisible(bool isVisible)
        {
            if (this._transitionRoutine != null)
            {
                this.StopCoroutine(this._transitionRoutine);
                this._transitionRoutine = null;
            }

            if (isVisible)
            {
                this._transitionRoutine = this.StartCoroutine(this.ExecuteTransitionToMicrogame());
            }
            else
            {
                this._transitionRoutine = this.StartCoroutine(this.ExecuteTransitionFromMicrogame());
            }
        }

        private IEnumerator ExecuteTransitionToMicrogame()
        {
            // Move to microgame
            ComboManager.instance.audioController.DuckMusic(true, false);

            StatusTileUi activeTile = this._statusUi.GetActiveTile();
            // The window background is sized from the selected tile's rect and icon before the
            // window interper starts moving.
            this._windowBackground.SetShowScale(activeTile.GetComponent<RectTransform>(), activeTile.iconSprite);
            this._windowInterper.SetVisible(false, false);

            yield return null; // allow position of microgame to be asserted

            // ComboManager is switched to Microgame state only once the interper value reaches 1.
            while (this._windowInterper.value < 1f)
            {
                yield return null;
            }
            
            ComboManager.instance.SetState(ComboManager.GameState.Microgame, false);
        }

        private IEnumerator ExecuteTransitionFromMicrogame()
        {
            // Set icon
            this._statusUi.SetTileSelected(-1);

            // Restore state
            ComboManager.instance.audioController.DuckMusic(false, false);

            this._windowInterper.SetVisible(true, false);
            // The Wrapper state is set immediately, while the window is still animating back.
            ComboManager.instance.SetState(ComboManager.GameState.Wrapper, false);

            // Wait until transition is complete to do anything else
            while (this._windowInterper.value > 0f)
            {
                yield return null;
            }

            // This unload is what clears _isMicrogameUnloadPending through OnMicrogameUnloaded,
            // which ends the round's final wait.
            SceneManager.sceneUnloaded += OnMicrogameUnloaded;
            SceneManager.UnloadSceneAsync(this._loadedSceneName);
        }

        /// <summary>
        /// This is raised by the MicrogameInstance. The state change releases ExecuteSequence's
        /// wait for Results, and the win flag decides scoring.
        /// </summary>
        private void OnMicrogameEnded(bool isWin)
        {
            this._microgameState = MicrogameState.Results;
            this._isMicrogameWin = isWin;
        }

        /// <summary>
        /// A path ending in ".unity" keeps its last segment without the extension, so
        /// "Assets/Scenes/Game.unity" gives "Game". Other strings are returned unchanged.
        /// </summary>
        private string GetSceneName(string path)
        {
            string sceneName = path;

            if (path.Contains(".unity"))
            {
                string[] split = path.Split('/');
                sceneName = split[split.Length - 1].Split('.')[0];
            }

            return sceneName;
        }

        /// <summary>
        /// sceneLoaded fires for every loaded scene, so the name is filtered. The match becomes the
        /// active scene, so objects instantiated afterward land in the microgame scene.
        /// </summary>
        private void OnMicrogameLoaded(Scene scene, LoadSceneMode mode)
        {
            if (scene.name == this._loadedSceneName)
            {
                SceneManager.SetActiveScene(scene);
                SceneManager.sceneLoaded -= OnMicrogameLoaded;
                this._isMicrogameLoadPending = false;
            }
        }

        /// <summary>
        /// Only the tracked scene clears the handler, the stored name and the pending flag; other
        /// unloads are ignored.
        /// </summary>
        private void OnMicrogameUnloaded(Scene scene)
        {
            if (scene.name == this._loadedSceneName)
            {
                SceneManager.sceneUnloaded -= OnMicrogameUnloaded;
                this._loadedSceneName = string.Empty;

                this._isMicrogameUnloadPending = false;
            }
        }
    }
}
