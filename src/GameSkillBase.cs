/*
 * Base for board skills: keeps the board and the started and finished flags that the skill manager
 * polls each frame.
 */
using UnityEngine;

public abstract class GameSkillBase
{
	// E_SkillType
	protected E_SkillType 	_enumType;
    protected Board _board;
    public bool isIgnited;
    public bool isDone;

    public abstract void Destroy();
    public abstract void Ignite();
    public abstract void UpdateMe(float delta_);

    public GameSkillBase(Board board_)
    {
        _board = board_;
    }
}
