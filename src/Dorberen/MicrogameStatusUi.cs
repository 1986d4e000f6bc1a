/*
 * Manages the grid of student tiles shown during play. Reset fills up to twelve tiles with the
 * sequencer's microgames and marks them all live. OnResult removes tiles from the live set on
 * failures and triggers random reactions. PickActiveTile and CycleToActiveTile choose a live tile
 * and animate a highlight stepping onto it. All indices here, including _activeTileIndex, refer to
 * positions in _liveTileUis rather than _tileUis, so removing lost tiles shifts what an index
 * points at.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dorberen
{

    public class MicrogameStatusUi : MonoBehaviour
    {

        #region VARIABLES

        /// <summary>
        /// Every tile ever created; it grows to twelve on the first Reset and is reused afterward.
        /// </summary>
        private List<StatusTileUi> _tileUis = new List<StatusTileUi>();
        /// <summary>
        /// Tiles that have not yet lost; the random picks and the cycle work only on this list.
        /// </summary>
        private List<StatusTileUi> _liveTileUis = new List<StatusTileUi>();

        /// <summary>
        /// Chance per live tile, from 0 to 1, of showing each reaction kind when TryReaction runs.
        /// </summary>
        [SerializeField]
        private float _helloProbability = 0.4f;
        [SerializeField]
        private float _goodProbability = 0.6f;
        [SerializeField]
        private float _badProbability = 0.6f;

        [SerializeField]
        private StatusTileUi _tilePrefabUi = null;
        [SerializeField]
        private Transform _parentHandle = null;

        private MicrogameSequencer _sequencer = null;

        private int _activeTileIndex = -1;

        [SerializeField]
        private AnimationCurve _randomCycleCurve = null;
        [SerializeField]
        private int _randomCycleCount = 9;
        private Coroutine _randomCycleRoutine = null;

        #endregion VARIABLES



        #region PUBLIC FUNCTIONS

        /// <summary>
        /// Resets the highlight-sound tracking, then on the first call only finds the sequencer and
        /// creates tiles up to twelve, and finally reassigns data to all tiles and makes them live
        /// again.
        /// </summary>
        public void Reset()
        {
            _lastIndex = -1;

            if (_sequencer == null)
            {
                _sequencer = FindObjectOfType<MicrogameSequencer>();

                for (int i=_tileUis.Count; i<12; i++)
                {
                    StatusTileUi tileUi = Instantiate(_tilePrefabUi);
                    tileUi.transform.SetParent(_parentHandle, false);

                    _tileUis.Add(tileUi);
                }
            }

            _liveTileUis.Clear();

            // Hands out games without replacement from a copy and refills it when empty, so every
            // game appears once before any repeats; with 5 games and 12 tiles, the draws come in
            // rounds of 5, 5 and 2. The sequencer's datas must hold at least one entry.
            List<MicrogameData> datasSide = new List<MicrogameData>();
            datasSide.AddRange(_sequencer.datas);

            for (int i = 0; i < _tileUis.Count; i++)
            {
                int randomSideIndex = Random.Range(0, datasSide.Count);

                _tileUis[i].SetData(datasSide[randomSideIndex], true);
                _tileUis[i].SetLose(false);
                _tileUis[i].SetSelected(false);
                _liveTileUis.Add(_tileUis[i]);

                datasSide.RemoveAt(randomSideIndex);
                if (datasSide.Count <= 0)
				{
                    datasSide.AddRange(_sequencer.datas);
                }
			}

            TryReaction(StatusTileUi.ReactionType.Hello);
        }

        /// <summary>
        /// On success, only reactions are triggered. On failure with fail state active, a share of
        /// live tiles is marked lost and removed from the live list before the Bad reaction, so
        /// lost tiles do not react.
        /// </summary>
        public void OnResult(bool isGood)
        {
            if (isGood)
            {
                TryReaction(StatusTileUi.ReactionType.Good);
            }
            else
            {
                if (_sequencer.isFailStateActive)
                {
                    int total = _sequencer.totalLives;
                    float percentFailRaw = 1f / total;

                    // Each lost life takes 1/totalLives of the twelve tiles, rounded down; with 5
                    // lives, 0.2 × 12 = 2.4 gives 2 tiles.
                    int failCount = Mathf.FloorToInt(percentFailRaw * _tileUis.Count);
                    if (_sequencer.isGameOver)
                    {
                        // At game over, every remaining live tile is lost at once.
                        failCount = _liveTileUis.Count;
                    }
                    failCount = Mathf.Min(failCount, _liveTileUis.Count);

                    for (int i=0; i<failCount; i++)
                    {
                        int randomFailIndex = Random.Range(0, _liveTileUis.Count);

                        _liveTileUis[randomFailIndex].SetLose(true);

                        _liveTileUis.RemoveAt(randomFailIndex);
                    }
                }

                TryReaction(StatusTileUi.ReactionType.Bad);
            }
        }

        /// <summary>
        /// Rolls independently for each live tile, so the number that react varies from call to
        /// call.
        /// </summary>
        private void TryReaction(StatusTileUi.ReactionType type)
        {
            float probability = 0f;
            switch (type)
            {
                case StatusTileUi.ReactionType.Hello:
                    probability = _helloProbability;
                    break;
                case StatusTileUi.ReactionType.Good:
                    probability = _goodProbability;
                    break;
                case StatusTileUi.ReactionType.Bad:
                    probability = _badProbability;
                    break;
            }

            for (int i=0; i<_liveTileUis.Count; i++)
            {
                if (Random.value <= probability)
                {
                    _liveTileUis[i].SetReaction(type);
                }
            }
        }

        /// <summary>
        /// Picks a random live tile, preferring those whose last data is preferData (compared with
        /// ==) and falling back to all live tiles when none match. It needs at least one live tile.
        /// </summary>
        public void PickActiveTile(MicrogameData preferData = null)
        {
            List<int> validIndices = new List<int>();

            if (preferData != null)
            {
                for (int i=0; i<_liveTileUis.Count; i++)
                {
                    if (_liveTileUis[i].lastData == preferData)
                    {
                        validIndices.Add(i);
                    }
                }
            }

            if (validIndices.Count <= 0)
            {
                for (int i = 0; i < _liveTileUis.Count; i++)
                {
                    validIndices.Add(i);
                }
            }

            int lastIndex = _activeTileIndex;
            _activeTileIndex = validIndices[Random.Range(0, validIndices.Count)];

            // Re-rolls until the pick differs from the previous index, whenever more than one
            // candidate exists. This compares positions, not tiles.
            while ((validIndices.Count > 1) && (lastIndex == _activeTileIndex))
			{
                _activeTileIndex = validIndices[Random.Range(0, validIndices.Count)];
            }
        }

        /// <summary>
        /// Picks lazily when none has been chosen since the start, so callers always get a live
        /// tile.
        /// </summary>
        public StatusTileUi GetActiveTile()
        {
            if (_activeTileIndex == -1)
            {
                PickActiveTile();
            }

            return _liveTileUis[_activeTileIndex];
        }

        /// <summary>
        /// Stops any running cycle first, so only one highlight animation runs at a time.
        /// </summary>
        public void CycleToActiveTile(float overallDuration)
        {
            if (_randomCycleRoutine != null)
            {
                StopCoroutine(_randomCycleRoutine);
                _randomCycleRoutine = null;
            }

            _randomCycleRoutine = StartCoroutine(ExecuteActiveTileCycle(overallDuration));
        }

        /// <summary>
        /// Steps the highlight through _randomCycleCount + 1 positions, ending on the active tile.
        /// cycleIndex rises from 0 toward the count as the curved time advances; the offset behind
        /// the active tile is count minus cycleIndex. With a count of 9, the first highlight sits 9
        /// tiles before the active one and moves one tile closer each step, wrapped by the
        /// live-tile count through UtilsMath.Mod.
        /// </summary>
        private IEnumerator ExecuteActiveTileCycle(float duration)
        {
            float stepSize = 1f / _randomCycleCount;

            int lastIndex = -1;
            for (float animT = 0f; animT < duration; animT += Time.deltaTime)
            {
                float curvedValue = UtilsMath.EvaluateCurve(Mathf.Clamp01(animT / duration), _randomCycleCurve);
                int cycleIndex = Mathf.FloorToInt(curvedValue / stepSize);

                // Reselects only when the step changes, so the highlight sound plays once per step
                // rather than every frame.
                if (cycleIndex != lastIndex)
				{
                    int relativeIndex = UtilsMath.Mod(_activeTileIndex - (_randomCycleCount - cycleIndex), _liveTileUis.Count);
                    SetTileSelected(relativeIndex);

                    lastIndex = cycleIndex;
                }

                yield return null;
            }

            // Selects the active tile explicitly, since the last frame of the loop may stop before
            // the curve reaches its final step.
            SetTileSelected(_activeTileIndex);

            _randomCycleRoutine = null;
        }

        /// <summary>
        /// Highlights the live tile at index and clears all others; -1 clears every tile. The
        /// highlight sound plays only when a real index differs from the previous call's.
        /// </summary>
        public void SetTileSelected(int index)
        {
            for (int i=0; i<_liveTileUis.Count; i++)
            {
                bool isSelected = (i == index);
                _liveTileUis[i].SetSelected(isSelected);
            }

            if ((index != _lastIndex) && (index != -1))
			{
                ComboManager.instance.audioController.Play(AudioController.SfxType.Highlight);
            }
            _lastIndex = index;
        }

        #endregion PUBLIC FUNCTIONS

        /// <summary>
        /// Index given to the previous SetTileSelected call; Reset sets it back to -1 so the first
        /// highlight afterward plays its sound.
        /// </summary>
        private int _lastIndex = -1;

    }

}
