/*
 * Drives the microgame start menu: it fills the option dropdowns from the microgame catalogue,
 * warns when the current student and support choices match no game, and slides the options panel
 * in and out. Awake wires the buttons, the two filtering dropdowns and the panel interper, and
 * Start then sets the version text, snaps the panel hidden, builds the dropdown entries and checks
 * the warning. RefreshWarning and OnPlay both read the dropdowns through GetSettings and run the
 * same catalogue query. Play proceeds only when that query returns at least one game, storing the
 * choices through the static ApplySettings before handing over to ComboManager.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorberen
{

    public class MicrogameMenuUi : MonoBehaviour
    {

        #region DEFINITIONS

        /// <summary>
        /// Entry names become dropdown labels through Prettify, and the selected dropdown index is
        /// cast straight back to these values, so declaration order must match dropdown order.
        /// </summary>
        public enum OptionsRandom
        {
            Random,
            In_Order,
        }

        public enum OptionsFail
        {
            Default,
            No_Fail,
        }

        public enum OptionsSupport
        {
            Show_All_Games,
            Limit_to_winnable,
        }

        #endregion DEFINITIONS



        #region VARIABLES

        /// <summary>
        /// Scene references assigned in the inspector; Awake and Start dereference them without
        /// null checks.
        /// </summary>
        [SerializeField]
        private Button _playButtonUi = null;
        [SerializeField]
        private Button _optionButtonUi = null;
        [SerializeField]
        private TextMeshProUGUI _optionTextUi = null;

        [SerializeField]
        private TMP_Dropdown _studentDropdownUi = null;
        [SerializeField]
        private TMP_Dropdown _randomDropdownUi = null;
        [SerializeField]
        private TMP_Dropdown _failDropdownUi = null;
        [SerializeField]
        private TMP_Dropdown _difficultyDropdownUi = null;
        [SerializeField]
        private TMP_Dropdown _supportDropdownUi = null;

        [SerializeField]
        private TextMeshProUGUI _versionTextUi = null;
        /// <summary>
        /// Receives Application.version as its only argument, {0}.
        /// </summary>
        [SerializeField]
        private string _versionFormatString = "Version {0}";

        /// <summary>
        /// True while the options panel is shown or heading toward shown; OnOption flips it.
        /// </summary>
        private bool _isOptions = false;
        [SerializeField]
        private Transform _optionAnimHandle = null;
        [SerializeField]
        private SpringInterper _optionInterper = null;
        [SerializeField]
        private CanvasGroup _fadeGroup = null;
        /// <summary>
        /// x is the panel alpha when hidden (interp 0), y the alpha when shown (interp 1).
        /// </summary>
        [SerializeField]
        private Vector2 _fadeValues = new Vector2(0f, 1f);
        [SerializeField]
        private Transform _hideReferenceHandle = null;
        [SerializeField]
        private Transform _showReferenceHandle = null;

        /// <summary>
        /// Student names in first-seen catalogue order; dropdown index k maps to entry k - 1,
        /// because index 0 is the "All Students" entry.
        /// </summary>
        private List<string> _uniqueStudentNames = new List<string>();

        [SerializeField]
        private GameObject _noGameWarningEnableHandle = null;

        #endregion VARIABLES



        #region UNITY FUNCTIONS

        private void Awake()
        {
            _playButtonUi.onClick.AddListener(OnPlay);
            _optionButtonUi.onClick.AddListener(OnOption);

            // Only the student and support dropdowns affect the catalogue query in RefreshWarning,
            // so only these two re-check the warning when changed.
            _studentDropdownUi.onValueChanged.AddListener(OnDropdown);

            _supportDropdownUi.onValueChanged.AddListener(OnDropdown);

            _optionInterper.OnInterpUpdated += OnInterpUpdated;
        }

        // Start is called before the first frame update
        private void Start()
        {
            _versionTextUi.text = string.Format(_versionFormatString, Application.version);

            // Snaps the panel hidden with no animation before anything is shown.
            ShowOptions(false, true);

            // Must run before RefreshWarning, since GetSettings indexes _uniqueStudentNames with
            // the student dropdown's value.
            PopulateDropdowns();

            RefreshWarning();
        }

        #endregion UNITY FUNCTIONS



        #region PRIVATE FUNCTIONS

        private void OnDropdown(int index)
        {
            RefreshWarning();
        }

        /// <summary>
        /// Shows the no-game warning exactly when the student and support choices leave the
        /// catalogue query empty; randomness, fail and difficulty choices do not change the result.
        /// </summary>
        private void RefreshWarning()
        {
            string studentName;
            bool isForcedDifficulty;
            MicrogameInstance.Difficulty forcedDifficulty;
            OptionsRandom randomType;
            OptionsFail failType;
            OptionsSupport supportType;
            GetSettings(out studentName, out isForcedDifficulty, out forcedDifficulty, out randomType, out failType, out supportType);

            List<MicrogameData> datas = new List<MicrogameData>();
            // An empty studentName stands for "All Students"; the bool passed is true only for
            // Limit_to_winnable.
            ComboManager.instance.allMicrogames.GetDatas(ref datas, studentName, supportType == OptionsSupport.Limit_to_winnable, -1);

            _noGameWarningEnableHandle.SetActive(datas.Count == 0);
        }

        private void OnInterpUpdated(float interpValue)
        {
            // Mathf.Lerp clamps, so the alpha stays between the two fade values even if
            // interpValue leaves 0..1.
            float fadeValue = Mathf.Lerp(_fadeValues.x, _fadeValues.y, interpValue);
            _fadeGroup.alpha = fadeValue;

            // LerpUnclamped lets interp values outside 0..1 carry the panel past the hide or show
            // reference points instead of stopping there.
            Vector3 worldTarget = Vector3.LerpUnclamped(_hideReferenceHandle.position, _showReferenceHandle.position, interpValue);
            // The world-space target is converted into the parent's local space, and z is zeroed
            // so the panel stays on the canvas plane.
            Vector3 localTarget = _optionAnimHandle.parent.InverseTransformPoint(worldTarget); localTarget.z = 0f;

            _optionAnimHandle.localPosition = localTarget;
        }

        /// <summary>
        /// Records visibility, sets the interper goal (1 to show, 0 to hide) and updates the toggle
        /// button label; instant skips the animation.
        /// </summary>
        private void ShowOptions(bool isVisible, bool instant)
        {
            _isOptions = isVisible;

            float goal = 0f;
            string label = "Show Options";
            if (isVisible)
            {
                goal = 1f;
                label = "Hide Options";
            }

            _optionInterper.SetGoal(goal, instant);

            _optionTextUi.text = label;
        }

        /// <summary>
        /// Starts the game only when at least one microgame matches the chosen student and support
        /// filters; otherwise it plays the button sound and re-shows the warning without leaving
        /// the menu.
        /// </summary>
        private void OnPlay()
        {
            string studentName;
            bool isForcedDifficulty;
            MicrogameInstance.Difficulty forcedDifficulty;
            OptionsRandom randomType;
            OptionsFail failType;
            OptionsSupport supportType;
            GetSettings(out studentName, out isForcedDifficulty, out forcedDifficulty, out randomType, out failType, out supportType);

            List<MicrogameData> datas = new List<MicrogameData>();
            ComboManager.instance.allMicrogames.GetDatas(ref datas, studentName, supportType == OptionsSupport.Limit_to_winnable, -1);
            if (datas.Count > 0)
            {
                // A microgame number of -1 is passed along with the dropdown choices.
                ApplySettings(studentName, isForcedDifficulty, forcedDifficulty, randomType, failType, supportType, -1);

                ComboManager.instance.GoToGame();
            }
            else
            {
                ComboManager.instance.audioController.Play(AudioController.SfxType.Button);

                RefreshWarning();
            }
        }

        /// <summary>
        /// Turns the dropdown indices into settings; each dropdown's index 0 is a "none" or default
        /// entry, except the three enum dropdowns, whose index maps one to one onto the enum.
        /// </summary>
        private void GetSettings(out string studentName, out bool isForcedDifficulty, out MicrogameInstance.Difficulty forcedDifficulty, out OptionsRandom randomType, out OptionsFail failType, out OptionsSupport supportType)
        {
            int studentIndex = _studentDropdownUi.value;
            studentName = string.Empty;
            // Index 0 is "All Students" and yields an empty name; index 2, for example, yields
            // _uniqueStudentNames[1].
            if (studentIndex >= 1)
            {
                studentName = _uniqueStudentNames[studentIndex - 1];
            }

            int difficultyIndex = _difficultyDropdownUi.value;
            // Index 0 is "Default": not forced, and forcedDifficulty stays Easy only as a filler.
            // Index 2 gives Difficulty value 1, because entries after "Default" are added in enum
            // value order.
            isForcedDifficulty = difficultyIndex >= 1;
            forcedDifficulty = MicrogameInstance.Difficulty.Easy;
            if (isForcedDifficulty)
            {
                forcedDifficulty = (MicrogameInstance.Difficulty)(difficultyIndex - 1);
            }

            randomType = (OptionsRandom)_randomDropdownUi.value;

            failType = (OptionsFail)_failDropdownUi.value;

            supportType = (OptionsSupport)_supportDropdownUi.value;
        }

        private void OnOption()
        {
            ComboManager.instance.audioController.Play(AudioController.SfxType.Button);

            // Animates rather than snaps when the player toggles the panel.
            ShowOptions(!_isOptions, false);
        }

        /// <summary>
        /// Rebuilds every dropdown from scratch and resets each to index 0 without firing
        /// onValueChanged, so OnDropdown does not run during setup.
        /// </summary>
        private void PopulateDropdowns()
        {
            _uniqueStudentNames.Clear();

            List<MicrogameData> datas = new List<MicrogameData>();
            // An empty student name and false ask for every microgame, which supplies all student
            // names.
            ComboManager.instance.allMicrogames.GetDatas(ref datas, string.Empty, false, -1);

            // Keeps one entry per distinct name, in the order each is first met.
            for (int i=0; i<datas.Count; i++)
            {
                string studentName = datas[i].studentName;
                if (!_uniqueStudentNames.Contains(studentName))
                {
                    _uniqueStudentNames.Add(studentName);
                }
            }

            List<TMP_Dropdown.OptionData> studentEntries = new List<TMP_Dropdown.OptionData>();
            studentEntries.Add(new TMP_Dropdown.OptionData("All Students"));
            for (int i=0; i<_uniqueStudentNames.Count; i++)
            {
                studentEntries.Add(new TMP_Dropdown.OptionData(_uniqueStudentNames[i]));
            }

            _studentDropdownUi.ClearOptions();
            _studentDropdownUi.AddOptions(studentEntries);
            _studentDropdownUi.SetValueWithoutNotify(0);

            List<TMP_Dropdown.OptionData> difficultyEntries = new List<TMP_Dropdown.OptionData>();
            difficultyEntries.Add(new TMP_Dropdown.OptionData("Default"));

            // Adds one "Only X" entry for each Difficulty value from 0 to size - 1, after the
            // "Default" entry.
            int size = UtilsMath.Size<MicrogameInstance.Difficulty>();
            for (int i=0; i<size; i++)
            {
                MicrogameInstance.Difficulty diff = (MicrogameInstance.Difficulty)i;
                difficultyEntries.Add(new TMP_Dropdown.OptionData(string.Format("Only {0}", diff)));
            }

            _difficultyDropdownUi.ClearOptions();
            _difficultyDropdownUi.AddOptions(difficultyEntries);
            _difficultyDropdownUi.SetValueWithoutNotify(0);

            Populate<OptionsRandom>(_randomDropdownUi);
            Populate<OptionsFail>(_failDropdownUi);
            Populate<OptionsSupport>(_supportDropdownUi);
        }

        /// <summary>
        /// Fills a dropdown with one prettified label per enum name, so dropdown index i lines up
        /// with the i-th declared value that GetSettings casts back.
        /// </summary>
        private void Populate<T>(TMP_Dropdown dropdown) where T : System.Enum
        {
            List<TMP_Dropdown.OptionData> entries = new List<TMP_Dropdown.OptionData>();

            string[] names = System.Enum.GetNames(typeof(T));
            for (int i=0; i<names.Length; i++)
            {
                string prettyName = Prettify(names[i]);
                entries.Add(new TMP_Dropdown.OptionData(prettyName));
            }

            dropdown.ClearOptions();
            dropdown.AddOptions(entries);
            dropdown.SetValueWithoutNotify(0);
        }

        /// <summary>
        /// Splits on underscores, capitalizes the first letter of each part and joins with spaces;
        /// "Limit_to_winnable" becomes "Limit To Winnable", and "In_Order" becomes "In Order".
        /// </summary>
        private string Prettify(string entry)
        {
            string result = string.Empty;

            string[] parts = entry.Split("_");
            for (int i=0; i<parts.Length; i++)
            {
                string part = parts[i];
                result += part.Substring(0, 1).ToUpper() + part.Substring(1);

                if (i < (parts.Length - 1))
                {
                    result += " ";
                }
            }

            return result;
        }

        #endregion PRIVATE FUNCTIONS



        #region PUBLIC FUNCTIONS

        /// <summary>
        /// Static, so it can be called without a menu instance. It reuses the first
        /// MicrogameSettings found in the scene, or creates a new GameObject to hold one, and then
        /// overwrites every field with the given values.
        /// </summary>
        public static void ApplySettings(string studentName, bool isForcedDifficulty, MicrogameInstance.Difficulty forcedDifficulty, OptionsRandom randomType, OptionsFail failType, OptionsSupport supportType, int microgameNumber)
        {
            MicrogameSettings settings = FindObjectOfType<MicrogameSettings>();
            if (settings == null)
            {
                GameObject handle = new GameObject();
                settings = handle.AddComponent<MicrogameSettings>();
            }

            settings.studentName = studentName;
            settings.isForcedDifficulty = isForcedDifficulty;
            settings.forcedDifficulty = forcedDifficulty;
            settings.randomType = randomType;
            settings.failType = failType;
            settings.supportType = supportType;
            settings.microgameNumber = microgameNumber;
        }

        #endregion PUBLIC FUNCTIONS
    }

}
