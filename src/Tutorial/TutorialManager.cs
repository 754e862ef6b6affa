/*
 * Drives the tutorial from Update while the Options.Tutorial setting is on. Each frame it checks
 * which chains have their prerequisites, age, screen mode and flag requirements met, then starts
 * or queues them. It feeds the active chain's items one at a time to the TutorialWindow. A chain
 * leaves possibleChains when it becomes current, stays out once completed, and returns when
 * cancelled. A cooldown after completion holds back further chains. Protobuf callbacks save chains
 * as index lists plus tutorial flags and rebuild them on load.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.ComponentModel;
using UnityEngine;
using UnityEngine.UI;
using ProtoBuf;

namespace Tutorial {
	[ProtoContract]
    public class TutorialManager : MonoBehaviour {
        /// <summary>
        /// Raised for the completed chain, and again for each chain in its also-complete indexes.
        /// </summary>
        public event Action<TutorialChain>  OnAnyChainCompleted = (chain) => { };

        #region Save
        /// <summary>
        /// Filled only inside OnSerialization with GetChainIndex values; set back to null after
        /// saving and after loading.
        /// </summary>
        [ProtoMember(1)]
        private List<int> possibleIndexes;
        /// <summary>
        /// The chain that was active at save time is written first, so it resumes ahead of the
        /// queued ones on load.
        /// </summary>
        [ProtoMember(2)]
        private List<int> queuedIndexes;
        [ProtoMember(3)]
        [DefaultValue(true)]
        private bool _tutorialOnWhenSaving = true;
        /// <summary>
        /// OnSerialization sets this to true before writing, so a game loaded from a save skips the
        /// TurnOff in Start.
        /// </summary>
        [ProtoMember(4)]
        private bool _loadedGame;
        [ProtoMember(5)]
        private bool _basicTutorialCompleteSave;
        [ProtoMember(6)]
        private HashSet<TutorialFlags.Flag> _flagHashSet = Memory.New<HashSet<TutorialFlags.Flag>>();
        #endregion Save

        /// <summary>
        /// Kept equal to the active chain's blocksCmdState by the currentChain setter, and false
        /// when no chain is active.
        /// </summary>
        public static bool CommandmentStateBlocked { get; private set; }

        [SerializeField]
        private TutorialWindow window;
        [SerializeField]
        private Toggle pauseToggle, speed1Toggle;
        [SerializeField]
        private AncestorScreen ancestorScreen;
        [SerializeField]
        private DynamicTargetFinder targetFinder;
        
        [SerializeField]
        private BoolValue _basicTutorialComplete;
        [SerializeField]
        private bool _generateCompleteChain;
        
        [SerializeField]
        private TutorialChain[] chains;

        private bool isOn;
        /// <summary>
        /// Built only when _generateCompleteChain is set. It is not in chains and is addressed by
        /// index -10 in GetChainIndex and GetChainByIndex.
        /// </summary>
        private TutorialChain completeChain;

        private TutorialChain _currentChain = null;
        /// <summary>
        /// Assign through this property rather than the field so CommandmentStateBlocked stays in
        /// step.
        /// </summary>
        private TutorialChain currentChain {
            get { return _currentChain; }
            set {
                _currentChain = value;
                if (_currentChain == null) CommandmentStateBlocked = false;
                else CommandmentStateBlocked = _currentChain.blocksCmdState;
            }
        }
        /// <summary>
        /// True from StartCooldown until cooldownTimer runs out. While true, queued chains are not
        /// pulled and only chains with ignoreCooldown can start.
        /// </summary>
        private bool coolingDown;

        private List<TutorialChain>             possibleChains  = Memory.New<List<TutorialChain>>();
        public IList<TutorialChain>             PossibleChains  { get { return possibleChains; } }
        private Queue<TutorialChain>            queuedChains    = Memory.New<Queue<TutorialChain>>();
        public Queue<TutorialChain>             QueuedChains    { get { return queuedChains; } }

        private Timer cooldownTimer = new Timer();

        public bool BasicTutorialComplete { get { return _basicTutorialComplete.Value; } }

        /// <summary>
        /// Order matters: chains must resolve their name indexes, and the complete chain must be
        /// built, before ResetAll refills possibleChains, which includes completeChain.
        /// </summary>
        private void TurnOn() {
            InitChains();
            ResetAll();
            isOn = true;
            _basicTutorialComplete.Value = false;
        }

        private void TurnOff() {
            window.StopDisplayingMessage(false);
            isOn = false;
        }

        /// <summary>
        /// Clears every tutorial flag, drops the active chain, the queue and any cooldown, then
        /// rewinds every chain and refills possibleChains with the enabled ones.
        /// </summary>
        public void ResetAll() {
            TutorialFlags.ClearAll();

            currentChain = null;
            coolingDown = false;
            queuedChains.Clear();

            ResetAllChains();
            PopulatePossibles();

            window.StopDisplayingMessage(false);
        }

        private void InitChains() {
            for (int i = 0; i < chains.Length; i++) {
                if (chains[i].enabled) chains[i].Init(this);
            }
            if (_generateCompleteChain) CreateCompleteTutorialChain();
        }

        /// <summary>
        /// The result is a one-item chain that waits for every enabled non-optional chain and, once
        /// completed, removes every enabled chain (optional ones included) from possibleChains.
        /// Example: with A enabled and optional, B enabled, and C disabled, onlyAfterChainNames is
        /// [B] and alsoCompleteChainNames is [A, B].
        /// </summary>
        private void CreateCompleteTutorialChain() {
            completeChain                   = new TutorialChain();
            completeChain.name              = "Complete Tutorial";
            completeChain.ignoreCooldown    = true;
            completeChain.canBeQueued       = false;

            int enabledCount = 0;
            for (int i = 0; i < chains.Length; i++) {
                if (!chains[i].optional && chains[i].enabled) enabledCount++;
            }
            completeChain.onlyAfterChainNames = new string[enabledCount];
            int newIndex = 0;
            for (int i = 0; i < chains.Length; i++) {
                var chain = chains[i];
                if (chain.optional || !chain.enabled) continue;
                completeChain.onlyAfterChainNames[newIndex++] = chain.name;
            }
            
            enabledCount = 0;
            for (int i = 0; i < chains.Length; i++) {
                if (chains[i].enabled) enabledCount++;
            }
            completeChain.alsoCompleteChainNames = new string[enabledCount];
            newIndex = 0;
            for (int i = 0; i < chains.Length; i++) {
                var chain = chains[i];
                if (chain.enabled) completeChain.alsoCompleteChainNames[newIndex++] = chain.name;
            }
            
            completeChain.items = new List<ChainItem>();
            ChainItem item  = new ChainItem();
            item.key        = "TUTORIAL_NUDGE_COMPLETE";
            completeChain.items.Add(item);
            
            completeChain.Init(this);
        }
        
        private void ResetAllChains() {
            for (int i = 0; i < chains.Length; i++) chains[i].Reset();
        }

        private void PopulatePossibles() {
            possibleChains.Clear();
            for (int i = 0; i < chains.Length; i++) {
                if (chains[i].enabled) possibleChains.Add(chains[i]);
            }
            if (_generateCompleteChain) possibleChains.Add(completeChain);
        }

        /// <summary>
        /// A fresh game starts with the chains off, and Update turns them on while the option is
        /// on; a loaded game keeps the state OnDeserialized set up.
        /// </summary>
        private void Start() {
            if (!_loadedGame) {
                TurnOff();
            }
        }

        /// <summary>
        /// While off, the tutorial turns on once the option is set and the chronicler screen
        /// exists. While on, it turns off as soon as the option is cleared. Otherwise four steps
        /// run each frame in order: cooldown, start or queue eligible chains, pull from the queue,
        /// then drive the window.
        /// </summary>
        private void Update() {
            if (!isOn) {
                if (Options.Tutorial && ChroniclerScreen.instance) {
                    TurnOn();
                    ChroniclerScreen.instance.SetState(ChroniclerScreen.State.ReturnToTutorial);
                }
                return;
            } else if (!Options.Tutorial) {
                TurnOff();
                return;
            }

            UpdateCooldown();
            CheckChainRequirements();
            ProgressChains();
            ProgressWindow();
        }

        private void UpdateCooldown() {
            // Uses unscaled time, so the cooldown still counts while the game is slowed or paused,
            // but only when no message is on screen.
            if (coolingDown && !window.IsDisplayingMessage) {
                if (cooldownTimer.AddTime(Time.unscaledDeltaTime)) coolingDown = false;
            }
        }

        private void CheckChainRequirements() {
            // No chain starts or queues while the ancestor screen is transitioning.
            if (ancestorScreen.Transitioning) return;

            // A queued chain stays in possibleChains, and the Contains check stops it being queued
            // twice. When StartChain makes a chain current, it is removed at index i, so the
            // element after it is not visited until the next frame.
            for (int i = 0; i < possibleChains.Count; i++) {
                var chain = possibleChains[i];
                if (queuedChains.Contains(chain))       continue;
                if (!chain.AgeRequirementMet())         continue;
                if (!IsPreReqsDoneForChain(chain))      continue;
                if (coolingDown && !chain.ignoreCooldown) continue;

                if (chain.worldState == ancestorScreen.CurrentScreenMode && chain.flagRequirements.RequirementsMet()) {
                    StartChain(chain);
                }
            }
        }

        /// <summary>
        /// A chain becomes current only if nothing is active and either no queued chain waits for
        /// the current screen mode or a cooldown runs. During a cooldown only ignoreCooldown chains
        /// reach this point, so they can go ahead of the queue. Otherwise the chain is queued if
        /// allowed. A non-queueable chain returns false and stays in possibleChains, to be tried
        /// again on a later frame.
        /// </summary>
        private bool StartChain(TutorialChain chain) {
            bool queuedWillStart = queuedChains.Count > 0 && queuedChains.Peek().worldState == ancestorScreen.CurrentScreenMode;
            if (currentChain == null) {
                if (!queuedWillStart || coolingDown) {
                    SetCurrentChain(chain);
                    AdjustGameSpeed();
                    return true;
                }
            }
            if (chain.canBeQueued) {
                queuedChains.Enqueue(chain);
                return true;
            }
            return false;
        }

        private void SetCurrentChain(TutorialChain chain) {
            this.currentChain = chain;
            if (currentChain != null)   possibleChains.Remove(currentChain);
        }

        /// <summary>
        /// A prerequisite counts as done once it has left possibleChains, which happens when it
        /// becomes current or is completed away. A prerequisite that is only queued still blocks.
        /// </summary>
        private bool IsPreReqsDoneForChain(TutorialChain chain) {
            if (chain.onlyAfterChainIndexes != null) {
                for (int i = 0; i < chain.onlyAfterChainIndexes.Length; i++) {
                    if (possibleChains.Contains(chains[chain.onlyAfterChainIndexes[i]])) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the index into chains, -10 for the generated complete chain, or -1 when the
        /// chain is not found; GetChainByIndex reads the same scheme.
        /// </summary>
        public int GetChainIndex(TutorialChain chain) {
            for (int i = 0; i < chains.Length; i++) {
                if (chain == chains[i]) return i;
            }
            if (chain == completeChain) return -10;
            return -1;
        }
    
        public int GetChainIndex(string chainName) {
            for (int i = 0; i < chains.Length; i++) {
                if (chains[i].name == chainName) return i;
            }
            if (completeChain != null && completeChain.name == chainName) return -10;
            return -1;
        }
    
        public TutorialChain GetChainByIndex(int index) {
            if (index >= 0 && index < chains.Length) return chains[index];
            else if (index == -10) return completeChain;
            return null;
        }

        /// <summary>
        /// Takes queued chains in order only when nothing is active and no cooldown runs; the
        /// screen mode is not checked at this step.
        /// </summary>
        private void ProgressChains() {
            if (coolingDown) return;
            if (currentChain == null) {
                if (queuedChains.Count > 0) {
                    SetCurrentChain(queuedChains.Dequeue());
                    AdjustGameSpeed();
                }
            }

        }

        private void AdjustGameSpeed() {
            // Switches to the speed-1 toggle unless the pause toggle is on.
            if (!pauseToggle.isOn) speed1Toggle.isOn = true;
        }

        private void ProgressWindow() {
            if (currentChain == null) return;

            // While a message shows, the chain is cancelled if the window timed out, if the screen
            // is transitioning (unless the chain is immune) or if the screen mode no longer
            // matches the chain's. Once the window is free, the next item is fetched, and null
            // means the chain is complete.
            if (window.IsDisplayingMessage) {
                if (window.IsTimedOut || (!currentChain.immuneToTransition && ancestorScreen.Transitioning) || currentChain.worldState != ancestorScreen.CurrentScreenMode) {
                    CancelCurrentChain();
                }
            } else {
                ChainItem item = currentChain.ProgressItem();
                bool isDone    = item == null;
                if (isDone) {
                    CompleteCurrentChain();
                } else {
					// An item whose completion requirements already hold is skipped by recursing
					// to the next item in the same frame.
					if (item.HasRequirements && item.CompleteRequirementsAreMet) {
						ProgressWindow();
						return;
					}
					
					Transform target = null;
					// A fixed focusTarget wins. Otherwise an assigned dynamic target is looked up,
					// and a missing object leaves target null, so the message shows with no focus
					// and no highlight.
					if (item.focusTarget == null && item.dynamicTarget != DynamicTargetFinder.DynamicTarget.Unassigned) {
						GameObject go = targetFinder.GetTarget(item.dynamicTarget);
						if (go == null) {
							Debug.LogWarningFormat("NudgeManager: Dynamic target {0} is null!", item.dynamicTarget);
							target = null;
						} else {
							target = go.transform;
						}
					} else {
						target = item.focusTarget;
					}
					window.Set(target, 
						LocalizationUtility.GetTextValue(item.key), 
						item.completeTrigger, 
						item.alternativeCompleteTrigger, 
                        item.glue, 
                        item.highlight && target != null ? target.gameObject : null,
                        item.windowAlignment
					);
				}
            }
        }

        /// <summary>
        /// Restarts cooldownTimer with the new delay; UpdateCooldown then counts it down.
        /// </summary>
        private void StartCooldown(float time) {
            coolingDown = true;
            cooldownTimer.delay = time;
            cooldownTimer.Reset();
        }

        /// <summary>
        /// Rewinds the chain so it starts again from its first item. With returnToPossible false it
        /// is left out of possibleChains until the next ResetAll.
        /// </summary>
        public void CancelCurrentChain(bool returnToPossible = true) {
            if (currentChain == null) {
                Debug.LogWarning("Tried to cancel current chain, but there is no chain active.");
                return;
            }
            currentChain.Reset();
            if (returnToPossible) possibleChains.Add(currentChain);
            currentChain = null;

            window.StopDisplayingMessage(true);
        }

        /// <summary>
        /// The completed chain is not put back into possibleChains, which is what makes it count as
        /// done for chains listing it as a prerequisite. Its also-complete chains are removed as
        /// well and reported to listeners. The window keeps showing unless hideWindow is true.
        /// </summary>
        public void CompleteCurrentChain(bool hideWindow = false) {
            if (currentChain == null) {
                Debug.LogWarning("Tried to complete current chain, but there is no chain active.");
                return;
            }

            OnAnyChainCompleted(currentChain);

            for (int i = 0; i < currentChain.alsoCompleteChainIndexes.Length; i++) {
                var alsoCompleteChain = GetChainByIndex(currentChain.alsoCompleteChainIndexes[i]);
                possibleChains.Remove(alsoCompleteChain);
                OnAnyChainCompleted(alsoCompleteChain);
            }

            if (currentChain.HasCooldown) StartCooldown(currentChain.cooldownOnComplete);
            currentChain = null;

            CommandmentStateBlocked = false;
            if (hideWindow) window.StopDisplayingMessage(true);
        }

        #region Save-Load
        /// <summary>
        /// Runs before protobuf writes the Save region. It converts chains to index lists and
        /// records the option and basic-completion state. It clears the listed flags and then
        /// copies the remaining ones. Draining queuedChains dequeues every entry, so the live queue
        /// is empty after a save.
        /// </summary>
        [ProtoBeforeSerialization]
        private void OnSerialization() {
            possibleIndexes = Memory.New<List<int>>();
            queuedIndexes   = Memory.New<List<int>>();

            foreach (var chain in possibleChains) {
                possibleIndexes.Add(GetChainIndex(chain));
            }
            if (currentChain != null) queuedIndexes.Add(GetChainIndex(currentChain));
            while (queuedChains.Count > 0) {
                var chain = queuedChains.Dequeue();
                queuedIndexes.Add(GetChainIndex(chain));
            }

            _tutorialOnWhenSaving       = Options.Tutorial;
            _basicTutorialCompleteSave  = _basicTutorialComplete.Value;

            // These flags are cleared before the copy below, so the saved flag set does not
            // contain them.
            TutorialFlags.Clear(TutorialFlags.Flag.WordTabletOpen);
            TutorialFlags.Clear(TutorialFlags.Flag.ConditionChosen);
            TutorialFlags.Clear(TutorialFlags.Flag.ActionChosen);
            TutorialFlags.Clear(TutorialFlags.Flag.TargetChosen);
            TutorialFlags.Clear(TutorialFlags.Flag.CmdTabletOpen);
            TutorialFlags.Clear(TutorialFlags.Flag.FreeWillShown);
            TutorialFlags.Clear(TutorialFlags.Flag.FollowerPopupShown);
            TutorialFlags.Clear(TutorialFlags.Flag.CityNeedsShown);
            TutorialFlags.Clear(TutorialFlags.Flag.CityDoctrineShown);
            TutorialFlags.Clear(TutorialFlags.Flag.FollowerSkeletonTargeted);
            TutorialFlags.Clear(TutorialFlags.Flag.CityMasteryShown);
            TutorialFlags.Clear(TutorialFlags.Flag.AssociationClicked);
            TutorialFlags.Clear(TutorialFlags.Flag.MonumentSelected);
            TutorialFlags.Clear(TutorialFlags.Flag.FirstTradeRouteShown);
            TutorialFlags.Clear(TutorialFlags.Flag.CmdTabletHistoryOpen);
            TutorialFlags.Clear(TutorialFlags.Flag.CityFollowersShown);
            TutorialFlags.Clear(TutorialFlags.Flag.CalendarShown);
            TutorialFlags.Clear(TutorialFlags.Flag.BulletinBoardShown);
            TutorialFlags.Clear(TutorialFlags.Flag.UndiscoveredShown);
            TutorialFlags.Clear(TutorialFlags.Flag.AssociationWindowOpen);
            TutorialFlags.Clear(TutorialFlags.Flag.CityIsSelected);
            TutorialFlags.Clear(TutorialFlags.Flag.GlobalFaithShown);
            TutorialFlags.Clear(TutorialFlags.Flag.DiplomacyPopupShown);
            TutorialFlags.Clear(TutorialFlags.Flag.ExpertiseCityIsSelected);
            TutorialFlags.Clear(TutorialFlags.Flag.DiplomacyLinesShown);
            TutorialFlags.Clear(TutorialFlags.Flag.WorldOverviewShown);
            TutorialFlags.Clear(TutorialFlags.Flag.ShowingAdvice);
            TutorialFlags.Clear(TutorialFlags.Flag.TeachingsShown);
            TutorialFlags.Clear(TutorialFlags.Flag.BookOfLearningShown);
            TutorialFlags.Clear(TutorialFlags.Flag.WaterUIShown);
            TutorialFlags.Clear(TutorialFlags.Flag.AssociationWindowWordsShown);
            TutorialFlags.Clear(TutorialFlags.Flag.AssociationWindowVerbsShown);
            TutorialFlags.Clear(TutorialFlags.Flag.FullscreenWindowIsOpen);
            TutorialFlags.Clear(TutorialFlags.Flag.ExpertisePopupShown);
            TutorialFlags.Clear(TutorialFlags.Flag.FrustrationBalloonShows);
            TutorialFlags.Clear(TutorialFlags.Flag.BookOfLearningShown);
            TutorialFlags.Clear(TutorialFlags.Flag.FollowerHasThought);
            TutorialFlags.Clear(TutorialFlags.Flag.CityResourcesShown);
            TutorialFlags.Clear(TutorialFlags.Flag.DistrictBuildingSelected);
            TutorialFlags.Clear(TutorialFlags.Flag.HopelessnessActive);
            TutorialFlags.Clear(TutorialFlags.Flag.DislikePreviewShown);
            TutorialFlags.Clear(TutorialFlags.Flag.SpeedInfoShown);
            TutorialFlags.Clear(TutorialFlags.Flag.CameraControlsShown);
            TutorialFlags.Clear(TutorialFlags.Flag.TwoNeedsPreviewShown);

            _flagHashSet = TutorialFlags.GetCopyOfHashset();

            // Stored as true so that Start, on a game loaded from this save, does not turn the
            // tutorial off.
            _loadedGame = true;
        }

        [ProtoAfterSerialization]
        private void OnSerialized() {
            // The index lists are only needed while writing, so they are dropped afterwards.
            possibleIndexes = null;
            queuedIndexes   = null;
        }

        [ProtoAfterDeserialization]
        private void OnDeserialized() {
            // Restores only if the tutorial was on when saving; otherwise the load does not touch
            // chain state.
            if (_tutorialOnWhenSaving) {
                Options.Tutorial = true;

                // TurnOn refills possibleChains with every enabled chain and empties the queue, so
                // the saved state is applied afterwards by removing and enqueuing.
                TurnOn();
                LoadTutorialFlags();

                _basicTutorialComplete.Value = _basicTutorialCompleteSave;

                if (_tutorialOnWhenSaving) {
                    if (possibleIndexes != null) {
                        // Removes each regular chain whose index was not saved. The complete chain
                        // (index -10) is outside this loop, so it stays possible unless the list
                        // is null, in which case everything is cleared.
                        for (int i = chains.Length - 1; i >= 0; i--) {
                            if (!possibleIndexes.Contains(i)) possibleChains.Remove(GetChainByIndex(i));
                        }
                    } else {
                        possibleChains.Clear();
                    }

                    if (queuedIndexes != null) {
                        foreach (var index in queuedIndexes) {
                            // The first entry is the chain that was active at save time, so
                            // ProgressChains makes it current first.
                            queuedChains.Enqueue(GetChainByIndex(index));
                        }
                    } else {
                        queuedChains.Clear();
                    }
                }

                possibleIndexes = null;
                queuedIndexes   = null;
            }
        }

        private void LoadTutorialFlags() {
            TutorialFlags.SetToHashset(_flagHashSet);
        }
        #endregion Save-Load
    }
}
