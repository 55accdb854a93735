/*
 * Runs one block-swapping puzzle level as a state machine ticked from FixedUpdate. Each tick first
 * advances the board, effect and skill managers. The current state's handler then checks whether
 * the board, skills, effects and scene effects are all stable, and for popup states whether the
 * popup has closed, before moving on. A level passes through gravity display, start slide,
 * pre-drop, tutorial and booster states before the first user turn. Each move then runs through
 * swap, system, obstacle and combo-toast states back to the user turn. GameState holds the shared
 * counters and flags, and Init must run before StartLevel.
 */
using System;
using DorteRia;
using UnityEngine;

public class GameEngine : MonoBehaviour
{
    /// <summary>
    /// Child 0 of this object and that child's first child, assigned by InitModules. They are
    /// static, so every GameEngine instance shares them.
    /// </summary>
    public static GameObject BOARD_CONTAINER;
    public static GameObject TOUCH_LAYER;

    /// <summary>
    /// Swap effect objects created from resources in InitCursor only while the static field is
    /// null, so they outlive a level; each Init only reattaches them to the board display.
    /// </summary>
    public static GameObject SWAP_EFFECT_0;
    public static GameObject SWAP_EFFECT_1;

    public static GameObject SWAP_EFFECT_BACK_0;
    public static GameObject SWAP_EFFECT_BACK_1;

    /// <summary>
    /// STANDBY, APPLYPOWERUP, END and WAITFOREXTERNALSIGNAL have no case in FixedUpdate. While the
    /// engine is in one of them the managers and board still tick, but no state transition happens.
    /// </summary>
    private enum E_EngineState
    {
        STANDBY = 0, // none

        SHOWINGGRAVITY, // 그레비티 장애물 스킬 보여주기
        SHOWINGSTARTSLIDE, // 스타트 슬라이드 보여주기
        PREDROP,     // 기타 장애물 등 체크
        TUTORIAL,    // 튜토리얼 팝업 관련
        USERTURN,    // 유저턴

        POSTSWAP,    // 블록 교환 시 의도적 딜레이를 주기 위한 상태?
        SYSTEM,      // 피니쉬블록을 가져오는 등 처리 하는 상태
        ITEM,        // 아이템 관리
        OUTOFMOVE,   // 무브가 소진 시.
        SHOWINGSHUFFLESLIDE,    //셔플 슬라이드

        SHUFFLE,   //셔플
        APPLYPOWERUP,        // 시작 시 파워업 적용
        APPLYBOOSTER,        // 시작 시 부스터 적용
        FAKESWAP,     // 유저턴 중 잘못 된 무브를 시도했을 때, 강제로 교환해봤다가 교환 못한다는 것을 보여주기 위한 과정
        WAITFORSTABLETOSTARTFINALE, // 파이널 시작 전 대기 상태

        PREFINALE,      // 파이널 시작 전 연출
        POSTFINALE,     // 파이널 이후 연출?
        FINALE,         // 무브 소진 시 특정 블럭을 터치하거나 없애서 코인 획득 하는 과정.
        END,            // 게임 종료 상태

        WAITFOREXTERNALSIGNAL, // 말그대로...외부신호 대기...

        COMBINE, // 콤보 조합 시.

        /// <summary>
        /// Repeats the board's obstacle run on every stable tick until RunObstacle reports that it
        /// is no longer looping.
        /// </summary>
        OBSTACELTURN,
        /// <summary>
        /// Runs the board's pre-user-turn obstacles, except after an item turn.
        /// </summary>
        PREUSERTURNOBSTACLETURN,
        /// <summary>
        /// Shown when no move can be hinted even after a shuffle; closing it fails the level.
        /// </summary>
        SHOWINGNOPOSSIBLEMOVESLIDE,
        SHOWINGQUITPOPUP,
        SHOWINGITEMSHOPPOPUP,
        /// <summary>
        /// Shows the combo count gathered during the move, then hands over to the booster state on
        /// the way back to the user turn.
        /// </summary>
        SHOWINGCOMBOTOASTEFFECT,
    }

    /// <summary>
    /// Serialized so the current state can be watched in the Unity inspector. It stays STANDBY
    /// after Init until StartLevel is called.
    /// </summary>
    [SerializeField]
    private E_EngineState _enumEngineState = E_EngineState.STANDBY;

    /// <summary>
    /// Copied from GameState by InitLevelData; it supplies the move count, powerup and bringdown
    /// maximum to InitGameState and the map to InitBoard.
    /// </summary>
    private GameLevelData _levelData;

    /// <summary>
    /// Cell picked by a tap and marked with the cursor. A later tap on a valid neighbour swaps with
    /// it, and a second tap on the same cell cancels or pops it.
    /// </summary>
    private BoardCell _selectedBoardCell;

    private Board _board;

    /// <summary>
    /// Pooled selector object, taken from the pool on the first InitCursor and reused for later
    /// levels.
    /// </summary>
    private PoolItemContainer _picCursor;
    private GameObject _goCursor;

    /// <summary>
    /// Created once in InitModules and cleared, not recreated, between levels.
    /// </summary>
    private HintModule _moduleHint;

    /// <summary>
    /// Allocated when GameState raises ITEM_SELECTED, and set back to null when the item is
    /// canceled.
    /// </summary>
    private GameItemBase _currentItem;

    /// <summary>
    /// Set when a popup is shown and cleared by that popup's completion callback. Popup states wait
    /// for it to drop as well as for a stable board.
    /// </summary>
    private bool _bPopupOpened = false;
    /// <summary>
    /// Makes InitModules do its work only on the first Init.
    /// </summary>
    private bool _bInited = false;

    /// <summary>
    /// Cell pressed at the start of the current gesture. Drags swap from it, and a release over the
    /// same cell counts as a tap.
    /// </summary>
    private BoardCell _bcHolding;

    #region (MONO_BEHAVIOUR)
    /// <summary>
    /// While no board exists, for example after Clear or ConsoleClear and before InitBoard, the
    /// whole tick is skipped.
    /// </summary>
    void FixedUpdate()
    {
        if (_board == null)
        {
            return;
        }

        // 보드는 update최우선으로 놓아 각 블록의 위치와 목표 위치를 갱신하고
        // stable을 구해야한다.
        GameBoardManager.Instance.UpdateMe(Time.fixedDeltaTime);

        // 스킬과 이펙트는 보드의 다음에 온다.
        // 보드의 stable 시까지 모든 스킬과 연출이 끝나야 한다.
        GameEffectManager.Instance.UpdateMe(Time.fixedDeltaTime);
        GameSkillManager.Instance.UpdateMe(Time.fixedDeltaTime);

        // Board.Update는 stable 연산 이후에 와야한다.
        _board.UpdateMe(Time.fixedDeltaTime);


        if (_moduleHint != null)
        {
            _moduleHint.UpdateMe(Time.fixedDeltaTime);
        }


        // The state handler runs after every manager has advanced this tick, so its IsBoardStable
        // check sees this tick's positions and skills. Most handlers only wait for stability and
        // then call the matching Complete method, which picks the next state.
        switch (_enumEngineState)
        {
            case E_EngineState.SHOWINGGRAVITY:
                UpdateStateShowingGravity(Time.fixedDeltaTime);
                break;
            case E_EngineState.SHOWINGSTARTSLIDE:
                UpdateStateShowingStartSlideComplete(Time.fixedDeltaTime);
                break;
            case E_EngineState.PREDROP:
                UpdateStatePreDrop(Time.fixedDeltaTime);
                break;
            case E_EngineState.TUTORIAL:
                UpdateStateTutorial(Time.fixedDeltaTime);
                break;
            case E_EngineState.APPLYBOOSTER:
                UpdateStateApplyBooster(Time.fixedDeltaTime);
                break;
            case E_EngineState.USERTURN:
                UpdateStateUserTurn(Time.fixedDeltaTime);
                break;
            case E_EngineState.POSTSWAP:
                UpdateStatePostSwap(Time.fixedDeltaTime);
                break;
            case E_EngineState.FAKESWAP:
                UpdateStateFakeSwap(Time.fixedDeltaTime);
                break;
            case E_EngineState.SHOWINGSHUFFLESLIDE:
                UpdateStateShowingShuffleSlide(Time.fixedDeltaTime);
                break;
            case E_EngineState.SHUFFLE:
                UpdateStateShuffle(Time.fixedDeltaTime);
                break;
            case E_EngineState.FINALE:
                UpdateStateFinale(Time.fixedDeltaTime);
                break;
            case E_EngineState.OUTOFMOVE:
                UpdateStateOutOfMove(Time.fixedDeltaTime);
                break;
            case E_EngineState.SYSTEM:
                UpdateStateSystem(Time.fixedDeltaTime);
                break;
            case E_EngineState.COMBINE:
                UpdateStateCombine(Time.fixedDeltaTime);
                break;
            case E_EngineState.OBSTACELTURN:
                UpdateStateObstacleTurn(Time.fixedDeltaTime);
                break;
            case E_EngineState.PREUSERTURNOBSTACLETURN:
                UpdateStatePreUserTurnObstacleTurn(Time.fixedDeltaTime);
                break;

            case E_EngineState.ITEM:
                UpdateStateItem(Time.fixedDeltaTime);
                break;
            case E_EngineState.SHOWINGQUITPOPUP:
                UpdateStateShowingQuitPopup(Time.fixedDeltaTime);
                break;
            case E_EngineState.WAITFORSTABLETOSTARTFINALE:
                UpdateStateWaitForStableToStartFinale(Time.fixedDeltaTime);
                break;
            case E_EngineState.PREFINALE:
                UpdateStatePreFinale(Time.fixedDeltaTime);
                break;
            case E_EngineState.SHOWINGNOPOSSIBLEMOVESLIDE:
                UpdateStateShowingNoPossibleMoveSlide(Time.fixedDeltaTime);
                break;
            case E_EngineState.POSTFINALE:
                UpdateStatePostFinale(Time.fixedDeltaTime);
                break;
            case E_EngineState.SHOWINGCOMBOTOASTEFFECT:
                UpdateStateShowingComboToastEffect(Time.fixedDeltaTime);
                break;
            case E_EngineState.SHOWINGITEMSHOPPOPUP:
                UpdateStateShowingItemShopPopup(Time.fixedDeltaTime);
                break;
        }
    }

    /// <summary>
    /// Input is read every rendered frame rather than every physics step, and only during the user
    /// turn or item turn.
    /// </summary>
    void Update()
    {
        if (_enumEngineState == E_EngineState.USERTURN || _enumEngineState == E_EngineState.ITEM)
        {
            OnUpdateInput();
        }
    }

    void LateUpdate()
    {

    }
    #endregion

    #region STATE_FROM
    /// <summary>
    /// First state of a level, entered from StartLevel. It queues the gravity display skill, and
    /// UpdateStateShowingGravity moves on once that skill and the board are stable.
    /// </summary>
    private void SetStateShowingGravity()
    {
        _enumEngineState = E_EngineState.SHOWINGGRAVITY;
        GameSkillManager.Instance.AddShowingGravitySkill(_board);
    }

    private void SetStateShowingGravityComplete()
    {
        SetStateShowingStartSlide();
    }

    /// <summary>
    /// The start slide is a popup, so the next step waits for its callback as well as stability.
    /// </summary>
    private void SetStateShowingStartSlide()
    {
        _enumEngineState = E_EngineState.SHOWINGSTARTSLIDE;
        CustomShowStartPopup();
    }

    private void SetStateShowingStartSlideComplete()
    {
        SetStatePreDrop();
    }

    /// <summary>
    /// Asks the board to check its pre-drop obstacles; the state ends once any movement this causes
    /// has settled.
    /// </summary>
    private void SetStatePreDrop()
    {
        _enumEngineState = E_EngineState.PREDROP;
        _board.CheckPreDrop();
    }

    private void SetStatePreDropComplete()
    {
        SetStateTutorial();
    }

    /// <summary>
    /// CustomShowTutorialPopup opens a popup only when GameState has a tutorial index above -1.
    /// Otherwise _bPopupOpened is false and the state ends on the next stable tick.
    /// </summary>
    private void SetStateTutorial()
    {
        _enumEngineState = E_EngineState.TUTORIAL;
        CustomShowTutorialPopup();
    }

    private void SetStateTutorialComplete()
    {
        SetStateApplyBooster();
    }

    /// <summary>
    /// Entered both before the first user turn and at the end of every move cycle from the combo
    /// toast state. Once boosters were applied and none remain, it goes straight on without waiting
    /// for a stable tick. Otherwise it queues the booster skill and UpdateStateApplyBooster waits
    /// for it.
    /// </summary>
    private void SetStateApplyBooster()
    {
        _enumEngineState = E_EngineState.APPLYBOOSTER;

        // 부스터를 더이상 적용하지 않고 튜토리얼용 컨텐츠가 모두 끝났을 때.
        if (GameState.Instance.boosterApplied && GameState.Instance.boosters.Count == 0)
        {
            // 그냥 바로 턴으로 넘김.
            SetStateApplyBoosterComplete();
            return;
        }

        GameSkillManager.Instance.AddApplyBoosterSkill(_board);
    }

    private void SetStateApplyBoosterComplete()
    {
        // isFirstUserturnStarted stays false until a user turn has actually begun, so the first
        // turn skips the soft shuffle check and later turns allow it.
        var softSuffleAllowed = GameState.Instance.isFirstUserturnStarted;
        SetStateUserTurn(softSuffleAllowed);
    }

    /// <summary>
    /// Decides each user turn in order: a cleared level goes to the finale, zero remaining moves go
    /// to the out-of-moves popup, and only otherwise is the board handed to the player.
    /// </summary>
    private void SetStateUserTurn(bool softsuffleallowed = true)
    {
        // 목표가 모두 완료되었을때는 파이널 시작
        if (CheckLevelClear())
        {
            SetStatePreFinale();
            return;
        }
        // Checked after the clear test, so a move that clears the level while using the last move
        // still reaches the finale rather than the out-of-moves popup.
        if (GameState.Instance.CurrentMove == 0)
        {
            SetStateOutOfMove();
            return;
        }

        // Setting USERTURN lets Update read input again; EnableUI re-enables the scene UI that
        // swaps, pops and items disabled.
        _enumEngineState = E_EngineState.USERTURN;
        EnableUI(true);

        if (_board != null)
        {
            _board.ResetObstacles();
        }


        // 최초 실행인지 확인 용.
        if (GameState.Instance.isFirstUserturnStarted == false)
        {
            GameState.Instance.isFirstUserturnStarted = true;
        }

        // IsItemTurn, set by a successful item, stays true through the following obstacle states
        // so pre-user-turn obstacles are skipped; it is only reset here.
        GameState.Instance.bringdownCollectedAtThisTurn = false;
        GameState.Instance.IsItemTurn = false;

        // 셔플이 필요할 때.
        var cansetopposals = _moduleHint.SetHint(_board);
        // SetHint returns false when it cannot set a hint, and that forces a shuffle even when
        // softsuffleallowed is false. Otherwise a shuffle happens only if it is allowed and
        // ShuffleUtil judges it necessary. In both shuffle cases the hint is marked dirty instead
        // of started.
        if (cansetopposals == false)
        {
            _moduleHint.SetDirty();
            SetStateShowingShuffleSlide();
        }
        else if (softsuffleallowed && ShuffleUtil.CheckSuffleNessesary(_board))
        {
            _moduleHint.SetDirty();
            SetStateShowingShuffleSlide();
        }
        else
        {
            _moduleHint.StartHint();
        }
    }

    /// <summary>
    /// Entered when two special blocks were swapped into a combination; the skill was already
    /// queued by CheckCombineSwap.
    /// </summary>
    private void SetStatCombine()
    {
        _enumEngineState = E_EngineState.COMBINE;
    }

    private void SetStateCombineComplete()
    {
        SetStatePostSwap();
    }


    /// <summary>
    /// Reached after a normal swap, a double-tap pop, or a finished combination. It waits for
    /// cascades to settle before the system step.
    /// </summary>
    private void SetStatePostSwap()
    {
        _enumEngineState = E_EngineState.POSTSWAP;
    }

    private void SetStatePostSwapComplete()
    {
        SetStateSystem();
    }

    /// <summary>
    /// A rejected swap uses no move. Once its swap-and-return animation settles, the turn restarts
    /// with soft shuffle disabled.
    /// </summary>
    private void SetStateFakeSwap()
    {
        _enumEngineState = E_EngineState.FAKESWAP;
    }

    private void SetStateFakeSwapComplete()
    {
        SetStateUserTurn(false);
    }

    /// <summary>
    /// The shuffle effect is a scene effect, and IsBoardStable includes the scene effect manager,
    /// so the shuffle itself waits for the effect to finish.
    /// </summary>
    private void SetStateShowingShuffleSlide()
    {
        _enumEngineState = E_EngineState.SHOWINGSHUFFLESLIDE;
        GameSceneEffectManager.Instance.AddShuffleEffect();
    }

    private void SetStateShowingShuffleSlideComplete()
    {
        SetStateShuffle();
    }

    /// <summary>
    /// When ShuffleUtil.Shuffle returns true, the state stays SHUFFLE and UpdateStateShuffle
    /// returns the turn once blocks settle. When it returns false, a hint check decides the
    /// outcome. If a move can still be hinted the turn resumes at once; otherwise the
    /// no-possible-move slide leads to failure.
    /// </summary>
    private void SetStateShuffle()
    {
        _enumEngineState = E_EngineState.SHUFFLE;

        bool movable_ = ShuffleUtil.Shuffle(_board);

        if (movable_ == false)
        {
            if (_moduleHint.SetHint(_board))
            {
                SetStateUserTurn(false);
            }
            else
            {
                // 이동 가능한 무브가 하나도 없을 때.. 여기서는 셔플 불가능...
                GameSoundManager.Instance.PlaySFX(E_SoundType.SLIDE_SHUFFLE);
                SetStateShowingNoPossibleMoveSlide();
            }
        }
    }

    private void SetStateShuffleComplete()
    {
        SetStateUserTurn(false);
    }

    private void SetStateWaitForStableToStartFinale()
    {
        _enumEngineState = E_EngineState.WAITFORSTABLETOSTARTFINALE;
    }

    private void SetStateWaitForStableToStartFinaleComplete()
    {
        SetStatePreFinale();
    }

    /// <summary>
    /// Entered from SetStateUserTurn when GameState reports the level cleared; shows the level
    /// complete slide before the finale skill.
    /// </summary>
    private void SetStatePreFinale()
    {
        _enumEngineState = E_EngineState.PREFINALE;
        CustomShowLevelCompleteSlide();
    }

    private void SetStatePreFinaleComplete()
    {
        SetStateFinale();
    }

    /// <summary>
    /// The finale skill keeps the state until skills and board are stable, then the reward popup
    /// follows.
    /// </summary>
    private void SetStateFinale()
    {
        _enumEngineState = E_EngineState.FINALE;

        GameSkillManager.Instance.AddFinaleSkill(_board);
    }

    private void SetStateFinaleComplete()
    {
        SetStatePostFinale();
    }

    /// <summary>
    /// After the reward popup closes and the board is stable, ClearGame ends the level.
    /// </summary>
    private void SetStatePostFinale()
    {
        _enumEngineState = E_EngineState.POSTFINALE;
        CustomShowLevelRewardPopup();
    }

    private void SetStatePostFinaleComplete()
    {
        ClearGame();
    }

    /// <summary>
    /// Runs the board's system step once; the obstacle turn follows after everything it started is
    /// stable.
    /// </summary>
    private void SetStateSystem()
    {
        _enumEngineState = E_EngineState.SYSTEM;
        _board.RunSystem();
    }

    private void SetStateSystemComplete()
    {
        SetStateObstacleTurn();
    }

    /// <summary>
    /// The obstacle pass runs once here. UpdateStateObstacleTurn runs it again on every stable tick
    /// until it returns false, so each pass through this state calls RunObstacle at least twice.
    /// </summary>
    private void SetStateObstacleTurn()
    {
        _enumEngineState = E_EngineState.OBSTACELTURN;

        _board.RunObstacle();
    }

    private void SetStateObstacleTurnComplete()
    {
        SetStatePreUserTurnObstacleTurn();
    }

    /// <summary>
    /// After an item turn nothing is run here, so the state completes on the next stable tick.
    /// </summary>
    private void SetStatePreUserTurnObstacleTurn()
    {
        _enumEngineState = E_EngineState.PREUSERTURNOBSTACLETURN;

        if (GameState.Instance.IsItemTurn == false)
        {
            _board.RunPreUserTurnObstacles();
        }


    }

    private void SetStatePreUserTurnObstacleTurnComplete()
    {
        SetStateShowingComboToastEffect();
    }

    /// <summary>
    /// Entered when a user turn would start with zero moves.
    /// </summary>
    private void SetStateOutOfMove()
    {
        _enumEngineState = E_EngineState.OUTOFMOVE;
        CustomShowOutOfMovePopup();
    }

    /// <summary>
    /// Fails only if the count is still zero or less when the popup closes. If moves rose above
    /// zero while it was open, play resumes without a soft shuffle.
    /// </summary>
    private void SetStateOutOfMoveComplete()
    {
        if (GameState.Instance.CurrentMove <= 0)
        {
            FailGameByOutOfMove();
        }
        else
        {
            SetStateUserTurn(false);
        }
    }

    /// <summary>
    /// The quit flag is cleared before the popup opens, so only a request made while this popup is
    /// shown is honoured.
    /// </summary>
    private void SetStateShowingQuitPopup()
    {
        _enumEngineState = E_EngineState.SHOWINGQUITPOPUP;
        GameState.Instance.isQuitRequested = false;
        CustomShowQuitPopup();
    }

    /// <summary>
    /// The flag is reset before failing, so it does not carry into a later quit popup.
    /// </summary>
    private void SetStateShowingQuitPopupComplete()
    {
        if (GameState.Instance.isQuitRequested == true)
        {
            GameState.Instance.isQuitRequested = false;

            FailGameByQuitRequested();
        }
        else
        {
            SetStateUserTurn(false);
        }
    }

    /// <summary>
    /// Resets the shop's got-item flag for this visit before showing the shop with the requested
    /// index.
    /// </summary>
    private void SetStateShowingItemShopPopup(int idx_)
    {
        _enumEngineState = E_EngineState.SHOWINGITEMSHOPPOPUP;
        GameState.Instance.hasGetItemFromThisShop = false;

        CustomShowItemShopPopup(idx_);
    }

    /// <summary>
    /// UI is re-enabled here because RequestOpenItemPopup disabled it before opening the shop.
    /// </summary>
    private void SetStateShowingItemShopPopupComplete()
    {
        IngameScene.Instance.EnableUI(true);
        SetStateUserTurn(false);
    }

    private void SetStateShowingNoPossibleMoveSlide()
    {
        _enumEngineState = E_EngineState.SHOWINGNOPOSSIBLEMOVESLIDE;
        CustomShowNoPossibleMoveSlide();
    }

    private void SetStateShowingNoPossibleMoveSlideComplete()
    {
        FailGameByNoMorePossibleMove();
    }

    /// <summary>
    /// Entered from OnItemSelected. While in ITEM, presses go to the item rather than starting a
    /// swap.
    /// </summary>
    private void SetStateItem()
    {
        _enumEngineState = E_EngineState.ITEM;
    }
    /// <summary>
    /// Starts the obstacle turn first, then reports the item finished to GameState and the item
    /// manager. The cycle then continues like a normal move, minus the pre-user-turn obstacles.
    /// </summary>
    private void SetStateItemComplete()
    {
        SetStateObstacleTurn();
        GameState.Instance.ItemExecuteComplete();
        GameItemManager.Instance.CompleteCurrentItem();
    }

    /// <summary>
    /// Passes on the combo count gathered since HandleSwap set isCountingCombo, then resets it.
    /// Example: if the last move used the final move, CurrentMove is 0, so allocBringdown is true.
    /// </summary>
    void SetStateShowingComboToastEffect()
    {
        _enumEngineState = E_EngineState.SHOWINGCOMBOTOASTEFFECT;
        var allocBringdown = false;

        // 레벨 클리어가 되었거나, 턴이 0이면 팝업의 말풍선이 나오지 않도록
        if (CheckLevelClear() || GameState.Instance.CurrentMove == 0)
        {
            allocBringdown = true;
        }

        GameSceneEffectManager.Instance.AddComboToastEffect(GameState.Instance.CurrentCombo, allocBringdown);
        GameState.Instance.CurrentCombo = 0;

        // 콤보 수 듣는 상태 해제.
        GameState.Instance.isCountingCombo = false;
    }

    /// <summary>
    /// Routing back through the booster state means every move cycle reaches SetStateUserTurn
    /// through SetStateApplyBoosterComplete.
    /// </summary>
    void SetStateShowingComboToastEffectComplete()
    {
        // 시작부스터 적용.
        SetStateApplyBooster();
    }


    #endregion

    #region STATE_UPDATE
    /// <summary>
    /// Each UpdateState method is polled on every FixedUpdate while its state is current. Calling
    /// the Complete method changes the state, so it runs once.
    /// </summary>
    private void UpdateStateShowingGravity(float delta_)
    {
        if (IsBoardStable())
        {
            SetStateShowingGravityComplete();
        }

    }
    /// <summary>
    /// Popup states need both the popup's completion callback, which clears _bPopupOpened, and a
    /// stable board.
    /// </summary>
    private void UpdateStateShowingStartSlideComplete(float delta_)
    {
        if (_bPopupOpened == false && IsBoardStable())
        {
            SetStateShowingStartSlideComplete();
        }
    }


    private void UpdateStatePreDrop(float delta_)
    {
        if (IsBoardStable())
        {
            SetStatePreDropComplete();
        }
    }

    private void UpdateStateTutorial(float delta_)
    {
        if (_bPopupOpened == false && IsBoardStable())
        {
            SetStateTutorialComplete();
        }
    }

    private void UpdateStateApplyBooster(float delta_)
    {
        if (IsBoardStable())
        {
            SetStateApplyBoosterComplete();
        }
    }
    private void UpdateStateUserTurn(float delta_)
    {

    }

    /// <summary>
    /// While CheckAndPopBonusBomb returns true the state stays COMBINE and is polled again after
    /// the next stable tick. The move proceeds only once no bonus bomb is left to pop.
    /// </summary>
    private void UpdateStateCombine(float delta_)
    {
        if (IsBoardStable())
        {
            // 보드가 stable이라도 보너스 폭탄이 있다면 다음 스텝으로 넘어가지 않는다.
            if (CheckAndPopBonusBomb() == false)
            {
                SetStateCombineComplete();
            }
        }
    }

    private void UpdateStatePostSwap(float delta_)
    {
        if (IsBoardStable())
        {
            SetStatePostSwapComplete();
        }
    }

    private void UpdateStateFakeSwap(float delta_)
    {
        if (IsBoardStable())
        {
            SetStateFakeSwapComplete();
        }
    }
    private void UpdateStateShowingShuffleSlide(float delta_)
    {
        if (IsBoardStable())
        {
            SetStateShowingShuffleSlideComplete();
        }
    }
    private void UpdateStateShuffle(float delta_)
    {
        if (IsBoardStable())
        {
            SetStateShuffleComplete();
        }
    }

    private void UpdateStateWaitForStableToStartFinale(float delta_)
    {
        if (IsBoardStable())
        {
            SetStateWaitForStableToStartFinaleComplete();
        }
    }

    private void UpdateStatePreFinale(float delta_)
    {
        if (_bPopupOpened == false && IsBoardStable())
        {
            SetStatePreFinaleComplete();
        }
    }

    private void UpdateStateFinale(float delta_)
    {
        if (IsBoardStable())
        {
            SetStateFinaleComplete();
        }
    }

    private void UpdateStatePostFinale(float delta_)
    {
        if (_bPopupOpened == false && IsBoardStable())
        {
            SetStatePostFinaleComplete();
        }
    }

    private void UpdateStateSystem(float delta_)
    {
        if (IsBoardStable())
        {
            SetStateSystemComplete();
        }
    }
    /// <summary>
    /// Requiring stability before each further run lets each round of chained obstacle destruction
    /// finish before the next check.
    /// </summary>
    private void UpdateStateObstacleTurn(float delta_)
    {
        if (IsBoardStable())
        {
            var isLooping = _board.RunObstacle();

            // 장애물턴이 계속 반복이 되고 있는지 체크하여 (장애물 블럭 연쇄 파괴)
            // 반복이 되고 있지 않다면 상태 변경
            if (isLooping == false)
            {
                SetStateObstacleTurnComplete();
            }
        }
    }
    private void UpdateStatePreUserTurnObstacleTurn(float delta_)
    {
        if (IsBoardStable())
        {
            SetStatePreUserTurnObstacleTurnComplete();
        }
    }

    private void UpdateStateOutOfMove(float delta_)
    {
        if (_bPopupOpened == false && IsBoardStable())
        {
            SetStateOutOfMoveComplete();
        }
    }

    private void UpdateStateShowingQuitPopup(float delta_)
    {
        if (_bPopupOpened == false && IsBoardStable())
        {
            SetStateShowingQuitPopupComplete();
        }
    }

    private void UpdateStateShowingItemShopPopup(float delta_)
    {
        if (_bPopupOpened == false && IsBoardStable())
        {
            SetStateShowingItemShopPopupComplete();
        }
    }

    private void UpdateStateShowingNoPossibleMoveSlide(float delta_)
    {
        if (_bPopupOpened == false && IsBoardStable())
        {
            SetStateShowingNoPossibleMoveSlideComplete();
        }
    }

    /// <summary>
    /// Waits for both the item to report IsDone and the board to settle.
    /// </summary>
    private void UpdateStateItem(float delta_)
    {
        if (_currentItem.IsDone && IsBoardStable())
        {
            SetStateItemComplete();
        }
    }

    private void UpdateStateShowingComboToastEffect(float delta_)
    {
        if (IsBoardStable())
        {
            SetStateShowingComboToastEffectComplete();
        }
    }

    /// <summary>
    /// END has no FixedUpdate case and is not an input state, so after it the engine only keeps
    /// ticking the managers.
    /// </summary>
    private void SetStateEnd()
    {
        _enumEngineState = E_EngineState.END;
    }
    #endregion

    #region INPUT
    /// <summary>
    /// Repeats the state check from Update, then chooses touch or mouse input by platform.
    /// </summary>
    private void OnUpdateInput()
    {
        if (_enumEngineState != E_EngineState.USERTURN && _enumEngineState != E_EngineState.ITEM)
        {
            return;
        }

        if (Application.isMobilePlatform == true)
        {
            OnUpdateInputMobile();
        }
        else
        {
            OnUpdateInputDesktop();
        }
    }

    /// <summary>
    /// Only the first touch is read. A Physics2D.Raycast with a zero direction tests only the point
    /// under the touch. The hit object's name must be two integers separated by 'x', for example
    /// "4x7" gives col 4 and row 7, or int.Parse throws.
    /// </summary>
    private void OnUpdateInputMobile()
    {
        if (Input.touchCount == 0)
        {
            return;
        }

        var touch = Input.GetTouch(0);
        var ray = Container.Instance.gameCamera.ScreenPointToRay(touch.position);
        var raycastHit = Physics2D.Raycast(ray.origin, new Vector2(0, 0));

        if (raycastHit.transform == null)
        {
            return;
        }

        var str_ = raycastHit.transform.gameObject.name;
        var stringParser = str_.Split('x');
        var col = int.Parse(stringParser[0]);
        var row = int.Parse(stringParser[1]);

        var element = _board.getBoardCellByPos(col, row);

        // Stationary and Canceled phases are ignored.
        switch (touch.phase)
        {
            case TouchPhase.Began:
                HandleMobileTouchBegan(element);
                break;
            case TouchPhase.Ended:
                HandleMobileTouchEnded(element);
                break;
            case TouchPhase.Moved:
                HandleMobileTouchMoved(element);
                break;
        }
    }

    /// <summary>
    /// Mouse button 0 stands in for the touch: a press is Began and a release is Ended. Every other
    /// frame over a cell counts as Moved, which does nothing unless a cell is held.
    /// </summary>
    private void OnUpdateInputDesktop()
    {
        var ray = Container.Instance.gameCamera.ScreenPointToRay(Input.mousePosition);
        var raycastHit = Physics2D.Raycast(ray.origin, new Vector2(0, 0));

        if (raycastHit.transform == null)
        {
            return;
        }

        var str_ = raycastHit.transform.gameObject.name;
        var stringParser = str_.Split('x');
        var col = int.Parse(stringParser[0]);
        var row = int.Parse(stringParser[1]);

        var element = _board.getBoardCellByPos(col, row);

        if (Input.GetMouseButtonDown(0))
        {
            HandleMobileTouchBegan(element);
        }
        else if (Input.GetMouseButtonUp(0))
        {
            HandleMobileTouchEnded(element);
        }
        else
        {
            HandleMobileTouchMoved(element);
        }
    }

    /// <summary>
    /// Only a cell with a user-swappable block and an occupiable tile can start a gesture. During
    /// the item turn the press goes to the item instead.
    /// </summary>
    private void HandleMobileTouchBegan(BoardCell target)
    {
        if (target == null)
        {
            return;
        }
        switch (_enumEngineState)
        {
            case E_EngineState.USERTURN:
                // 사용자가 일반 이동 가능한지 체크(장애물 등을 의식 x)
                if (target.IsUserSwappable() == false)
                {
                    return;
                }

                if (target.IsTileOccupiable() == false)
                {
                    return;
                }
                _bcHolding = target;
                break;
            case E_EngineState.ITEM:
                HandleInputItem(target);
                break;
        }
    }

    /// <summary>
    /// A release with nothing held clears the hold. A release over a cell other than the held one
    /// changes nothing here, because drags are handled in HandleMobileTouchMoved.
    /// </summary>
    private void HandleMobileTouchEnded(BoardCell target)
    {
        if (target == null || _bcHolding == null)
        {
            _bcHolding = null;
            return;
        }

        // Press and release on the same cell is a tap. The first tap selects the cell and stops
        // the hint. A second tap on it pops a double-tap block or just deselects. A tap elsewhere
        // tries a swap with the selection.
        if (_bcHolding == target)
        {
            if (_selectedBoardCell == null)
            {
                _selectedBoardCell = target;
                PlaceCursor(true);
                _moduleHint.StopHint();

                _bcHolding = null;
            }
            else
            {
                if (_selectedBoardCell == target)
                {
                    // blockbase.ActivatableByDoubleClick()를 참고하여 블록을 바로 파괴하는 블록류를 구분.
                    // 실수로 파괴 등을 방지하기위해 더블클릭 블록류는 싱글터치에서 파괴력 없음.
                    if (_selectedBoardCell.IsActivatableByDoubleClick() == true)
                    {
                        PopBlock(_selectedBoardCell);
                    }

                    CancelSelect();
                    return;
                }

                // An empty target is allowed if its tile can be occupied; a filled target must
                // also hold a user-swappable block.
                var isMovable = target.IsTileOccupiable();
                var isEmpty = target.block == null;
                var isTransformable = false;
                if (isEmpty == false)
                {
                    isTransformable = target.IsUserSwappable();
                }

                // 3번 조건 체크
                if (isMovable == false || (isEmpty == false && isTransformable == false))
                {
                    CancelSelect();
                    return;
                }

                // A tap on a cell that is not a valid swap position moves the selection there
                // instead of swapping.
                var canSwap = BoardUtil.CheckSwapPossiblePosition(_selectedBoardCell, target);
                if (canSwap == false)
                {
                    CancelSelect();
                    _selectedBoardCell = target;
                    PlaceCursor(true);
                    return;
                }


                HandleSwap(_selectedBoardCell, target);
            }
        }
    }

    /// <summary>
    /// Drags swap the held cell with its neighbour in the drag direction, without needing a
    /// selection.
    /// </summary>
    private void HandleMobileTouchMoved(BoardCell target)
    {
        // 선택한 블럭이 없을 때,
        if (target == null || _bcHolding == null)
        {
            return;
        }

        // 누른 보드셀이랑 이동, 한 보드셀이랑 같을 시. 리턴.
        if (_bcHolding == target)
        {
            return;
        }

        // Example: holding (2,3) and dragging over (5,4) gives dir (3,1). Because x is greater
        // than y, dir becomes (3,0). A drag to (4,5) gives equal absolute values and is ignored as
        // diagonal.
        var dir = new Vector2(target.Col - _bcHolding.Col, target.Row - _bcHolding.Row);
        var x_ = Mathf.Abs(dir.x);
        var y_ = Mathf.Abs(dir.y);

        // 선택한 타일에서 대각선방향으로 드래그 했을 경우, 리턴.
        if (x_ == y_)
        {
            return;
        }
        else if (x_ > y_)
        {
            dir.y = 0;
        }
        else
        {
            dir.x = 0;
        }

        // Normalize turns (3,0) into (1,0), so the target becomes the orthogonal neighbour of the
        // held cell, however far the finger has moved.
        dir.Normalize();

        // 터치한 블럭에서 상하좌우 방향에 있는 블럭으로 타겟 갱신.
        target = _board.getBoardCellByPos((int)dir.x + _bcHolding.Col, (int)dir.y + _bcHolding.Row);

        // 3번 조건 체크
        var isMovable = target.IsTileOccupiable();
        var isEmpty = target.block == null;
        var isUserBlock = false;
        if (isEmpty == false)
        {
            isUserBlock = target.IsUserSwappable();
        }

        if (isMovable == false || (isEmpty == false && isUserBlock == false))
        {
            return;
        }

        // swapArrowTable 체크
        var canSwap = BoardUtil.CheckSwapPossiblePosition(_bcHolding, target);
        if (canSwap == false)
        {
            return;
        }

        // HandleSwap ends with CancelSelect, which clears _bcHolding, so later Moved events of the
        // same drag return early.
        HandleSwap(_bcHolding, target);
    }

    /// <summary>
    /// Both tap swaps and drag swaps go through here. Combination swaps are checked first, then
    /// BoardUtil decides between a real swap that uses a move and a fake swap that does not.
    /// </summary>
    private void HandleSwap(BoardCell source, BoardCell target)
    {
        // 유저가 블럭을 움직인 시점, 무브를 사용하기 전에 콤보 수 듣기 시작.
        GameState.Instance.isCountingCombo = true;

        // 최우선으로 콤비네이션 교환 체크.
        if (CheckCombineSwap(source, target))
        {
            // CheckCombineSwap already queued the combination skill when it returned true, so
            // SwapCombine only changes state and spends the move.
            SwapCombine();
            CancelSelect();
        }
        else
        {
            if (BoardUtil.CheckSwapPossible(_board, source, target))
            {
                SwapBlock(source, target);
            }
            else
            {
                // A rejected swap is animated and undone through the FAKESWAP state.
                FakeSwapBlock(source, target);
            }

            CancelSelect();
        }
    }

    private void HandleInput(Vector3 point, bool isdrag)
    {
        var ray = Camera.main.ScreenPointToRay(point);
        var raycastHit = Physics2D.Raycast(ray.origin, new Vector2(0, 0));

        if (raycastHit.transform == null)
        {
            return;
        }

        var str_ = raycastHit.transform.gameObject.name;
        var stringParser = str_.Split('x');
        var col = int.Parse(stringParser[0]);
        var row = int.Parse(stringParser[1]);

        var element = _board.getBoardCellByPos(col, row);

        if (element == null
            || element.isUsing == false
            || element.IsTileOccupiable() == false)
        {
            return;
        }

        switch (_enumEngineState)
        {
            case E_EngineState.USERTURN:
                break;
            case E_EngineState.ITEM:
                break;
        }
    }

    /// <summary>
    /// Only a press made while no cell is selected reaches the item; OnItemSelected clears the
    /// selection, so the first press after choosing an item qualifies.
    /// </summary>
    private void HandleInputItem(BoardCell boardcell)
    {
        if (_selectedBoardCell == null)
        {
            HandleFirstBoardCellForItem(boardcell);
        }
        else
        {

        }
    }

    /// <summary>
    /// Presses are ignored while the item is running. TryExecute decides whether the item accepts
    /// the cell; on success the item turn begins, and UI and item mode are disabled until the cycle
    /// returns to the user turn.
    /// </summary>
    private void HandleFirstBoardCellForItem(BoardCell boardcell_)
    {
        if (_currentItem != null && _currentItem.IsRunning == true)
        {
            return;
        }

        if (_currentItem.TryExecute(_board, boardcell_))
        {
            GameState.Instance.IsItemTurn = true;
            EnableItemMode(false);
            EnableUI(false);
            _moduleHint.SetDirty();
        }
    }

    /// <summary>
    /// Without a board there is nothing to pop, and false lets the combine state finish.
    /// </summary>
    private bool CheckAndPopBonusBomb()
    {
        if (_board != null)
        {
            return _board.CheckAndPopBonusBomb();
        }

        return false;
    }

    /// <summary>
    /// Each end path first sets END, which stops state transitions and input, then hands the result
    /// to the scene.
    /// </summary>
    private void FailGameByQuitRequested()
    {
        SetStateEnd();

        CustomHandleQuitFailGame();
    }

    /// <summary>
    /// Out-of-moves failure calls the scene's board variant of the quit-fail handler, while the
    /// quit and no-possible-move paths share the other variant.
    /// </summary>
    private void FailGameByOutOfMove()
    {
        SetStateEnd();

        CustomHandleOutOfMoveFailGame();
    }

    private void FailGameByNoMorePossibleMove()
    {
        SetStateEnd();

        CustomHandleNoMorePossibleMoveFailGame();
    }

    private void ClearGame()
    {
        SetStateEnd();

        CustomHandleClearGame();
    }

    /// <summary>
    /// GameState decides clear conditions; both SetStateUserTurn and the combo toast state ask it.
    /// </summary>
    private bool CheckLevelClear()
    {
        return GameState.Instance.IsCleared();
    }

    /// <summary>
    /// Copies the starting move count to RemainMove; afterwards UseMove lowers both together.
    /// </summary>
    private void RecordCurrentMoveToGameState()
    {
        GameState.Instance.RemainMove = GameState.Instance.CurrentMove;
    }
    #endregion

    #region UI_INTERACTIONS
    /// <summary>
    /// Showing the cursor requires _selectedBoardCell to be set, because it is placed at that
    /// cell's display coordinates.
    /// </summary>
    private void PlaceCursor(bool active)
    {
        if (_goCursor != null)
        {
            _goCursor.SetActive(active);
        }

        if (active == false)
        {
            return;
        }

        _goCursor.transform.localPosition = new Vector3(_selectedBoardCell.displayX, _selectedBoardCell.displayY, 0);
    }

    /// <summary>
    /// Clears both the tap selection and the held cell, so no gesture carries over.
    /// </summary>
    private void CancelSelect()
    {
        _selectedBoardCell = null;
        PlaceCursor(false);
        _bcHolding = null;
    }

    private void EnableUI(bool active)
    {
        IngameScene.Instance.EnableUI(active);
    }
    private void EnableItemMode(bool enable)
    {
        IngameScene.Instance.EnableItemMode(enable);
    }
    #endregion

    #region SWAP
    /// <summary>
    /// 스페셜 블럭이 서로 교환되었다면 special block splash effect 호출
    /// 두 스페셜 블럭을 교환하는 것 인지 체크.
    /// </summary>
    /// <param name="first_"></param>
    /// <param name="second_"></param>
    /// <returns></returns>
    private bool CheckCombineSwap(BoardCell first_, BoardCell second_)
    {
        // Both cells need a block that is a SpecialBlockBase, is not of NORMAL type and is
        // user-swappable. Any other pair takes the normal swap path.
        if (first_.block == null || second_.block == null)
        {
            return false;
        }

        if (first_.block is SpecialBlockBase == false || second_.block is SpecialBlockBase == false)
        {
            return false;
        }

        if (first_.block.type == E_Blocktype.NORMAL || second_.block.type == E_Blocktype.NORMAL)
        {
            return false;
        }

        if (first_.IsUserSwappable() == false || second_.IsUserSwappable() == false)
        {
            return false;
        }


        // 두 블록다 레인보우.
        if (first_.block.type == E_Blocktype.RAINBOW && second_.block.type == E_Blocktype.RAINBOW)
        {
            GameSkillManager.Instance.AddDoubleWildCombinationSkill(_board, first_.block, second_.block);
            return true;
        }

        // 와일드 블럭 하나를 콤보조합으로 발동하는 경우
        if (first_.block.type == E_Blocktype.RAINBOW ||
            second_.block.type == E_Blocktype.RAINBOW)
        {
            GameSkillManager.Instance.AddWildCombinationSkill(_board, first_.block, second_.block);
            return true;
        }

        // The order of checks decides the combination: a rainbow comes before everything, a
        // boomerang before a bomb, and a bomb before a line block. For example, a boomerang
        // swapped with a bomb queues the two-by-two combination, not a bomb one.
        if (CheckCombineBoomerangBase(first_, second_))
        {
            return true;
        }

        if (CheckCombineBombBase(first_, second_))
        {
            return true;
        }

        // 두 블록다 4by1
        if (first_.block.type == E_Blocktype.VERTICAL || first_.block.type == E_Blocktype.HORIZONTAL)
        {
            if (second_.block.type == E_Blocktype.VERTICAL || second_.block.type == E_Blocktype.HORIZONTAL)
            {
                GameSkillManager.Instance.AddDoubleFourByOneCOmbinationSkill(_board, first_.block, second_.block);
                return true;
            }
        }

        // Two special blocks that match none of the checks above return false and are swapped or
        // rejected normally.
        return false;
    }

    /// <summary>
    /// Reached only when neither block is a rainbow or boomerang. A single bomb then pairs with
    /// whatever other special type remains.
    /// </summary>
    private bool CheckCombineBombBase(BoardCell first_, BoardCell second_)
    {
        if (first_.block.type != E_Blocktype.BOMB && second_.block.type != E_Blocktype.BOMB)
        {
            return false;
        }

        if (first_.block.type == E_Blocktype.BOMB && second_.block.type == E_Blocktype.BOMB)
        {
            // 두 블록다 3by3
            GameSkillManager.Instance.AddDoubleThreeByThreeCombinationSkill(_board, first_.block, second_.block);
            return true;
        }

        // 폭탄이 3by3, 다른 블럭이 4by1임이 확정일 때.
        GameSkillManager.Instance.AddThreeByThreePlusFourByOneCombinationSkill(_board, first_.block, second_.block);
        return true;
    }

    /// <summary>
    /// Two boomerangs queue the double combination; one boomerang with any non-rainbow special
    /// block queues the single one.
    /// </summary>
    private bool CheckCombineBoomerangBase(BoardCell first_, BoardCell second_)
    {
        if (first_.block.type != E_Blocktype.BOOMERANG && second_.block.type != E_Blocktype.BOOMERANG)
        {
            return false;
        }

        if (first_.block.type == E_Blocktype.BOOMERANG && second_.block.type == E_Blocktype.BOOMERANG)
        {
            GameSkillManager.Instance.AddDoubleTwoByTwoCombinationSkill(_board, first_.block, second_.block);
            return true;
        }

        GameSkillManager.Instance.AddTwoByTwoCombinationSkill(_board, first_.block, second_.block);
        return true;
    }

    /// <summary>
    /// No blocks are moved here; the queued combination skill does that work while the state waits
    /// in COMBINE.
    /// </summary>
    private void SwapCombine()
    {
        EnableUI(false);
        SetStatCombine();
        _moduleHint.SetDirty();

        UseMove();
    }

    /// <summary>
    /// The state becomes POSTSWAP before the blocks move, so input stops at once. The move sound
    /// plays here because a fake swap plays its own miss sound.
    /// </summary>
    private void SwapBlock(BoardCell first_, BoardCell second_)
    {
        EnableUI(false);
        SetStatePostSwap();

        BoardUtil.SwapBlockByUser(first_, second_);
        _moduleHint.SetDirty();

        UseMove();

        // FakeSwap은 움직임이 여기서 일어나지 않기에
        // 스왑가능후 사운드 삽입.
        GameSoundManager.Instance.PlaySFX(E_SoundType.BLOCK_MOVE);
    }

    private void FakeSwapBlock(BoardCell first_, BoardCell second_)
    {
        EnableUI(false);
        SetStateFakeSwap();

        BoardUtil.FakeSwap(first_, second_);

        GameSoundManager.Instance.PlaySFX(E_SoundType.BLOCK_MISS);
    }

    /// <summary>
    /// A double-tap pop counts as a move and follows the same POSTSWAP path as a swap.
    /// </summary>
    private void PopBlock(BoardCell first)
    {
        EnableUI(false);
        first.block.SetPopByUser();
        SetStatePostSwap();
        _moduleHint.SetDirty();

        UseMove();
    }

    /// <summary>
    /// All four managers must be stable at once; each state transition above waits on this.
    /// </summary>
    private bool IsBoardStable()
    {
        return GameBoardManager.Instance.IsStable()
               && GameSkillManager.Instance.IsStable()
               && GameEffectManager.Instance.IsStable()
               && GameSceneEffectManager.Instance.IsStable();
    }

    /// <summary>
    /// Each real move lowers CurrentMove and RemainMove by one. For example, a level starting with
    /// 20 moves has 19 in both after one swap.
    /// </summary>
    private void UseMove()
    {
        GameState.Instance.CurrentMove--;
        this.RecordRemainMove();
    }
    private void RecordRemainMove()
    {
        GameState.Instance.RemainMove--;
    }
    #endregion

    #region PUBLIC
    /// <summary>
    /// Must follow Init; it leaves STANDBY and starts the opening sequence.
    /// </summary>
    public void StartLevel()
    {
        GameState.Instance.IsLevelStarted = true;
        SetStateShowingGravity();
    }

    /// <summary>
    /// The quit popup can open only during an idle user turn with no other popup open.
    /// </summary>
    public void RequestOpenQuitPopup()
    {
        if (_enumEngineState != E_EngineState.USERTURN || _bPopupOpened == true)
        {
            return;
        }

        SetStateShowingQuitPopup();
    }
    /// <summary>
    /// Same guard as the quit popup; the scene UI is disabled until the shop state completes.
    /// </summary>
    public void RequestOpenItemPopup(int idx_)
    {
        if (_enumEngineState != E_EngineState.USERTURN || _bPopupOpened == true)
        {
            return;
        }

        IngameScene.Instance.EnableUI(false);

        SetStateShowingItemShopPopup(idx_);
    }

    /// <summary>
    /// 게임 시작을 위한 기본 초기화.
    /// </summary>
    /// <param name="scene_"></param>
    public void Init(IngameScene scene_)
    {
        // InitModules does its work only on the first call. Clear then removes the previous
        // level's board, hint, selection, manager contents and event handlers. Order matters:
        // level data comes before GameState, GameState before the board, and the board before the
        // cursor effects and board-based counts.
        InitModules();

        Clear();
        InitLevelData();
        InitGameState();
        InitGameMode();
        InitBoard();
        InitCursor();

        InitDynamivGameState();
        // Clear has already unsubscribed these handlers, and removing a handler that was never
        // added is a no-op in C#, so repeated Init calls do not stack them.
        InitExternalEvents();

        // STANDBY has no handler, so nothing advances until StartLevel.
        _enumEngineState = E_EngineState.STANDBY;
    }
    #endregion

    #region (PRIVATE)
    /// <summary>
    /// 변경이 없는 종속 객체 초기화.
    /// </summary>
    private void InitModules()
    {
        if (_bInited == true)
        {
            return;
        }
        _bInited = true;

        _moduleHint = new HintModule();

        GameBoardManager.Instance.Init();
        GameBoardDisplayManager.Instance.Init();
        // The display hierarchy and BOARD_CONTAINER both use child 0, and TOUCH_LAYER is its first
        // child, so this object must have that child layout before the first Init.
        GameBoardDisplayManager.Instance.SetDisplayHierachy(transform.GetChild(0).gameObject);

        BOARD_CONTAINER = transform.GetChild(0).gameObject;
        TOUCH_LAYER = transform.GetChild(0).GetChild(0).gameObject;

        GameEffectManager.Instance.Init();
        GameSkillManager.Instance.Init();
        GameItemManager.Instance.Init();
        IngameObjectPoolManager.Instance.Init();

        GameSoundManager.Instance.Init();
    }

    public void Destroy()
    {
    }

    /// <summary>
    /// 레벨 별로, 돌아가는 매니저 및 달라지는 리소스 Clear
    /// </summary>
    public void Clear()
    {
        // Clears level-specific state: the board is destroyed, the hint cleared, the selection
        // cancelled, the managers emptied and external events unsubscribed. Modules created by
        // InitModules are kept.
        if (_board != null)
        {
            _board.Destroy();
            _board = null;
        }

        if (_moduleHint != null)
        {
            _moduleHint.Clear();
        }

        CancelSelect();

        GameBoardManager.Instance.Clear();
        GameBoardDisplayManager.Instance.Clear();
        GameEffectManager.Instance.Clear();
        GameSkillManager.Instance.Clear();
        GameItemManager.Instance.Clear();

        ClearExternalEvents();
    }

    /// <summary>
    /// 레벨 재시작 자체는 안한다.
    /// 기획 스펙상 파이널에서 아이템을 사용할 수 도 있고,
    /// 레벨은 '레벨의 설정' 그대로 끝까지 가야하기에.
    /// 이건 무료재시작으로 레벨시작을 하라는 소리.
    /// </summary>
    public void Restart()
    {

    }

    private void InitLevelData()
    {
        _levelData = GameState.Instance.leveldata;
    }

    /// <summary>
    /// 게임 시작시 전역에 조정해 주어야 할 변수 정리.
    /// </summary>
    private void InitGameState()
    {
        // Resets the per-level flags and counters; the move count comes from the level data and is
        // copied to RemainMove at the end.
        GameState.Instance.IsLevelStarted = false;
        GameState.Instance.isFirstUserturnStarted = false;
        GameState.Instance.isFinaleStarted = false;
        GameState.Instance.IsItemTurn = false;

        GameState.Instance.CurrentMove = _levelData.move;

        GameState.Instance.powerup = _levelData.powerup;

        GameState.Instance.bringdownMax = _levelData.bringdown_max;
        GameState.Instance.bringdownCountOnBoard = 0;

        GameState.Instance.CurrentRewardCoin = 0;
        GameState.Instance.RewardedMoveCnt = 0;

        RecordCurrentMoveToGameState();
    }

    private void InitGameMode()
    {

    }

    /// <summary>
    /// 보드 초기 생성 및 셋팅
    /// </summary>
    private void InitBoard()
    {
        // SetMapData must come before Init so the board builds from this level's map.
        _board = new Board();
        _board.SetMapData(_levelData);
        _board.Init();

    }

    /// <summary>
    /// 게임 엔진 내 커서에 관련 있는 셋팅
    /// </summary>
    private void InitCursor()
    {
        // 커서 자리
        if (_picCursor == null)
        {
            // Taken from the pool only while _picCursor is null, so later levels reuse the same
            // selector.
            _picCursor = IngameObjectPoolManager.Instance.GetItem("SELECTOR");
            _goCursor = _picCursor.GetItem();
            _goCursor.transform.localScale = new Vector3(1, 1, 1);
            _goCursor.SetActive(false);
        }
        // The cursor and swap effects are attached to the display manager on every Init, while the
        // objects themselves are created only once.
        GameBoardDisplayManager.Instance.AddOuterEffect(_goCursor);

        // 스왑이팩트 자리
        if (SWAP_EFFECT_0 == null)
        {
            SWAP_EFFECT_0 = Instantiate(ResourceManager.Instance.GetByStr("SWAPEFFECT_GO"));
            SWAP_EFFECT_0.SetActive(false);
        }
        GameBoardDisplayManager.Instance.AddInnerEffect(SWAP_EFFECT_0);
        if (SWAP_EFFECT_1 == null)
        {
            SWAP_EFFECT_1 = Instantiate(ResourceManager.Instance.GetByStr("SWAPEFFECT_GO"));
            SWAP_EFFECT_1.SetActive(false);
        }
        GameBoardDisplayManager.Instance.AddInnerEffect(SWAP_EFFECT_1);
        // 스왑이팩트 자리 뒤로
        if (SWAP_EFFECT_BACK_0 == null)
        {
            SWAP_EFFECT_BACK_0 = Instantiate(ResourceManager.Instance.GetByStr("SWAPEFFECT_BACK"));
            SWAP_EFFECT_BACK_0.SetActive(false);
        }
        GameBoardDisplayManager.Instance.AddInnerEffect(SWAP_EFFECT_BACK_0);
        if (SWAP_EFFECT_BACK_1 == null)
        {
            SWAP_EFFECT_BACK_1 = Instantiate(ResourceManager.Instance.GetByStr("SWAPEFFECT_BACK"));
            SWAP_EFFECT_BACK_1.SetActive(false);
        }
        GameBoardDisplayManager.Instance.AddInnerEffect(SWAP_EFFECT_BACK_1);
    }

    /// <summary>
    /// 보드와 연관해서만 초기화가 가능한 데이터 초기화
    /// </summary>
   public void InitDynamivGameState()
    {
        // Passes the number of bubble blocks placed on the new board to GameState's collect
        // counts.
        var bubbles = _board.GetBlocksByType(E_Blocktype.BUBBLE);
        GameState.Instance.RefreshCollectBlockCount(E_Blocktype.BUBBLE,
                                                    -1,
                                                    bubbles.Count);

        // The carpet count passed is normal tiles minus carpeted tiles; for example, 50 normal
        // tiles with 12 carpets gives 38.
        var onlynormaltiles = _board.GetTilesByType(E_Tiletype.NORMAL);
        var carpets = _board.GetTileLayeredByType(E_TileLayeredType.CARPET);
        GameState.Instance.RefreshCollectTileLayeredCount(E_TileLayeredType.CARPET,
                                                         -1,
                                                         onlynormaltiles.Count - carpets.Count);
    }

    /// <summary>
    /// 다른 엔진들의 이벤트를 구독
    /// </summary>
    private void InitExternalEvents()
    {
        // These handlers let the scene start or cancel an item and pause touch through GameState
        // events.
        GameState.Instance.ITEM_SELECTED += OnItemSelected;
        GameState.Instance.ITEM_CANCELED += OnItemCanceled;
        GameState.Instance.OPTION_OPENED += OnOptionPanelOpened;
        GameState.Instance.OPTION_CLOSED += OnOptionPanelClosed;
    }

    /// <summary>
    /// 다른 엔진의 이벤트를 구독 해제
    /// </summary>
    private void ClearExternalEvents()
    {
        GameState.Instance.ITEM_SELECTED -= OnItemSelected;
        GameState.Instance.ITEM_CANCELED -= OnItemCanceled;
        GameState.Instance.OPTION_OPENED -= OnOptionPanelOpened;
        GameState.Instance.OPTION_CLOSED -= OnOptionPanelClosed;
    }

    /// <summary>
    /// state를 건들지 않고 외부요인으로 엔진을 무력화했을 때,
    /// </summary>
    private void OnOptionPanelOpened()
    {
        // Only board touch is switched off; the engine state and the tick are left unchanged.
        _board.SetTouchEnabled(false);
    }

    /// <summary>
    /// 재개
    /// </summary>
    private void OnOptionPanelClosed()
    {
        _board.SetTouchEnabled(true);
    }

    /// <summary>
    /// 아이템이 선택되었을 때, 단순히 입력이 주어지는 상태 만들기.
    /// </summary>
    private void OnItemSelected()
    {
        // Enters ITEM and allocates the chosen item, clearing any selection so the first press
        // goes to the item, and stops the hint.
        EnableItemMode(true);
        SetStateItem();

        _currentItem = GameItemManager.Instance.AllocHardCurrencyItem(GameState.Instance.CurrentItem, false);
        CancelSelect();
        _moduleHint.StopHint();
    }

    /// <summary>
    /// 아이템 사용 취소했을 때.
    /// </summary>
    private void OnItemCanceled()
    {
        // Leaves item mode, returns to a user turn without soft shuffle and drops the item.
        EnableItemMode(false);
        SetStateUserTurn(false);
        GameItemManager.Instance.CancelCurrentItem();
        _currentItem = null;

    }
    #endregion

    /// <summary>
    /// 무브가 0이 되면 실패 처리를 한다.
    /// </summary>
    private void CustomHandleOutOfMoveFailGame()
    {
        IngameScene.Instance.CustomHandleQuitFaileGameBoard();
    }

    private void CustomHandleNoMorePossibleMoveFailGame()
    {
        IngameScene.Instance.CustomHandleQuitFaileGame();
    }

    private void CustomHandleQuitFailGame()
    {
        IngameScene.Instance.CustomHandleQuitFaileGame();
    }

    private void CustomHandleClearGame()
    {
        // Returns to the lobby with CLEAR, or with FAIL when GameState marks a console test game.
        SceneParamData param_ = new SceneParamData();
        param_.state = SceneParamData.State.CLEAR;
        if (GameState.Instance.isConsoleTestGame)
        {
            param_.state = SceneParamData.State.FAIL;
        }
        SceneTransitionManager.Instance.ChangeScene(SceneType.E_LOBBY, param_);
    }

    #region POPUP
    /// <summary>
    /// 시작 슬라이드 팝업.
    /// </summary>
    private void CustomShowStartPopup()
    {
        // Each popup sets _bPopupOpened and passes a callback that clears it, which lets the
        // waiting popup state advance.
        _bPopupOpened = true;
        PopupManager.Instance.Show<PopupIngameStartSlide>(E_Resource.PopupIngameStartSlide).Set(CustomShowStartPopupCompleted);
    }

    private void CustomShowStartPopupCompleted()
    {
        _bPopupOpened = false;
    }

    private void CustomShowOutOfMovePopup()
    {
        _bPopupOpened = true;
        PopupManager.Instance.Show<PopupIngameOutOfMoves>(E_Resource.PopupIngameOutOfMoves).Set(CustomShowOutOfMovePopupCompleted);
    }

    private void CustomShowOutOfMovePopupCompleted()
    {
        _bPopupOpened = false;
    }

    /// <summary>
    /// 튜토리얼 팝업.
    /// </summary>
    private void CustomShowTutorialPopup()
    {
        // An index of -1 or less means no tutorial, and the flag is cleared so the tutorial state
        // does not wait.
        var idx_ = GameState.Instance.GetTutorialIndex();
        if ( idx_ > -1 )
        {
            _bPopupOpened = true;
            PopupManager.Instance.Show<PopupTutorial>(E_Resource.PopupTutorial).Set(idx_, CustomShowTutorialPopupCompleted);
        }
        else
        {
            _bPopupOpened = false;
        }
    }

    private void CustomShowTutorialPopupCompleted()
    {
        _bPopupOpened = false;
    }

    private void CustomShowQuitPopup()
    {
        _bPopupOpened = true;
        PopupManager.Instance.Show<PopupGameQuit>(E_Resource.PopupGameQuit).Set(CustomShowQuitPopupCompleted);
    }

    private void CustomShowQuitPopupCompleted()
    {
        _bPopupOpened = false;
    }

    private void CustomShowItemShopPopup(int idx_)
    {
        _bPopupOpened = true;
        PopupManager.Instance.Show<PopupItemShop>(E_Resource.PopupItemShop).Set(idx_, CustomShowItemShopPopupCompleted);
    }

    private void CustomShowItemShopPopupCompleted()
    {
        _bPopupOpened = false;
    }

    private void CustomShowLevelCompleteSlide()
    {
        _bPopupOpened = true;
        PopupManager.Instance.Show<PopupLevelCompleteSlide>(E_Resource.PopupLevelCompleteSlide).Set(CustomShowLevelCompleteSlideCompleted);
    }

    private void CustomShowLevelCompleteSlideCompleted()
    {
        _bPopupOpened = false;
    }

    private void CustomShowNoPossibleMoveSlide()
    {
        _bPopupOpened = true;
        PopupManager.Instance.Show<PopupNoPossibleMove>(E_Resource.PopupIngameNoPossibleMoves).Set(CustomShowNoPossibleMoveSlideCompleted);
    }

    private void CustomShowNoPossibleMoveSlideCompleted()
    {
        _bPopupOpened = false;
    }

    private void CustomShowLevelRewardPopup()
    {
        _bPopupOpened = true;
        PopupManager.Instance.Show<PopupLevelReward>(E_Resource.PopupLevelReward).Set(CustomShowLevelRewardComplete);
    }
    private void CustomShowLevelRewardComplete()
    {
        _bPopupOpened = false;
    }
    #endregion



    #region CONSOLE
    /// <summary>
    /// Shows the level complete slide without any callback, so _bPopupOpened is not changed.
    /// </summary>
    public void ConsoleTestCompleteSlide()
    {
        PopupManager.Instance.Show<PopupLevelCompleteSlide>(E_Resource.PopupLevelCompleteSlide);
    }

    /// <summary>
    /// 콘솔용 게임 청소.
    /// </summary>
    public void ConsoleClear()
    {
        // Same steps as Clear, except that the GameState event subscriptions are kept.
        if (_board != null)
        {
            _board.Destroy();
            _board = null;
        }

        if (_moduleHint != null)
        {
            _moduleHint.Clear();
        }

        CancelSelect();

        GameBoardManager.Instance.Clear();
        GameBoardDisplayManager.Instance.Clear();
        GameEffectManager.Instance.Clear();
        GameSkillManager.Instance.Clear();
        GameItemManager.Instance.Clear();
    }
    public void ConsoleShuffle()
    {
        ShuffleUtil.Shuffle(_board);
    }

    public void ConsoleColor()
    {
        // Runs the color bomb area check on the current board with fixed arguments.
        ColorBombUtil.Instance.ExamineArea(_board, new Vector2Int(0, 3), 8, 6, 1);
    }

    /// <summary>
    /// 게임 시작을 위한 기본 초기화.
    /// </summary>
    /// <param name="scene_"></param>
    public void ConsoleInit(IngameScene scene_)
    {
        // Rebuilds a level without InitModules, event subscription or board-based counts, and
        // without resetting the engine state.
        ConsoleClear();
        InitLevelData();
        InitGameState();
        InitGameMode();
        InitBoard();
        InitCursor();
    }

    /// <summary>
    /// 콘솔용 블럭 파괴.
    /// </summary>
    /// <param name="type"></param>
    public void ConsolePopTarget(E_Blocktype type)
    {
        // Pops every block of the given type that reports a poppable state, through the non-user
        // pop path, so no move is used.
        if (_board != null)
        {
            var blocks_ = _board.GetBlocksByType(type);
            foreach (var it in blocks_)
            {
                if (it.IsPoppableState() == true)
                {
                    it.SetPopByETC();
                }
            }
        }
    }
    #endregion
}
