/*
 * Shows the move count, level number and combo count from the game state and updates them on its
 * move and combo events. Init reads the current values and subscribes, and Clear unsubscribes and
 * shows '?' placeholders. The first time the moves reach exactly 5 in a level not yet cleared, it
 * adds the five-moves-left slate effect and plays the slate sound 0.6 seconds later.
 */
using UnityEngine;
using UnityEngine.UI;
using DorteRia;

public class UILevelMoves : MonoBehaviour
{
    public int intCurrentMoves;
    public int intCurrentLevel;

    public Text textLevel;
    public Text textMove;
    private bool _bEventRegistered;

    public int intCurrentCombo;
    public Text textCombo;
    private bool isFirstFive = true;

    public void Init()
    {
        RegisterRelatedEvents(true);

        intCurrentMoves = SingletonForGameObject<GameState>.Instance.CurrentMove;
        intCurrentLevel = SingletonForGameObject<GameState>.Instance.CurrentLevel;

        textMove.text = intCurrentMoves.ToString();
        textLevel.text = "Scene #" + intCurrentLevel.ToString();

        textCombo.text = "0";
        // Reset on each Init so the slate can show once per level.
        isFirstFive = true;
        textCombo.gameObject.SetActive(false);
    }

    public void Clear()
    {
        RegisterRelatedEvents(false);

        textMove.text = "?";
        textLevel.text = "?";
    }

    public void SetEnable(bool enable)
    {

    }

    public void SetEnableItemMode(bool enable)
    {

    }

    /// <summary>
    /// The flag makes a repeat call with the same value do nothing. A second Init therefore does
    /// not subscribe the handlers twice, and a Clear without Init removes nothing.
    /// </summary>
    private void RegisterRelatedEvents(bool enabled_)
    {
        if (_bEventRegistered == enabled_)
        {
            return;
        }

        _bEventRegistered = enabled_;
        if (_bEventRegistered)
        {
            SingletonForGameObject<GameState>.Instance.MOVE_CHANGED += OnChangeMove;
            SingletonForGameObject<GameState>.Instance.COMBO_CHANGED += OnChangeCombo;
        }
        else
        {
            SingletonForGameObject<GameState>.Instance.MOVE_CHANGED -= OnChangeMove;
            SingletonForGameObject<GameState>.Instance.COMBO_CHANGED -= OnChangeCombo;
        }
    }

    private void OnChangeMove()
    {
        intCurrentMoves = SingletonForGameObject<GameState>.Instance.CurrentMove;
        textMove.text = intCurrentMoves.ToString();
        if (intCurrentMoves == 5 && isFirstFive && !SingletonForGameObject<GameState>.Instance.IsCleared())
        {
            isFirstFive = false;
            SingletonForGameObject<GameSceneEffectManager>.Instance.AddFiveMovesLeftSlateEffect();
            // Invoke finds the method by its name string, so PlaySlateSound must keep that name.
            Invoke("PlaySlateSound", 0.6f);

        }
    }

    private void OnChangeLevel()
    {
        intCurrentLevel = SingletonForGameObject<GameState>.Instance.CurrentLevel;
        textLevel.text = "Scene #" + intCurrentLevel.ToString();        
    }

    private void PlaySlateSound()
    {
        SoundManager.Instance.sfx.Play(E_SFX.st_sfx_common_slate_crak);

    }
    private void OnChangeCombo()
    {
        intCurrentCombo = SingletonForGameObject<GameState>.Instance.CurrentCombo;
        // The combo text updates here but stays hidden, since only Init changes its visibility.
        textCombo.text = intCurrentCombo.ToString();
    }
}
