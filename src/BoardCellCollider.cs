/*
 * Gives a board cell a touch target: the constructor adds a 100 by 100 BoxCollider2D on a new
 * object under the touch layer. SetBoardCell must follow, naming the object after the cell's
 * column and row and placing it at the cell's display position. Destroy removes both the collider
 * and its object.
 */
using UnityEngine;

public class BoardCellCollider
{
  private BoardCell _boardcell = null;
  private GameObject _container = null;
  private BoxCollider2D _bc2Collider = null;

  public BoardCellCollider()
  {
    // 위치만 잡아주자
    _container = new GameObject();
    _container.transform.SetParent(GameEngine.TOUCH_LAYER.transform);

    _bc2Collider = (BoxCollider2D)_container.AddComponent(typeof(BoxCollider2D));
    _bc2Collider.size = new Vector2(100f, 100f);
  }
  
  public void Destroy () {

    _bc2Collider.transform.SetParent(null);
    Object.Destroy(_bc2Collider);

    _container.transform.SetParent(null);
    Object.Destroy(_container);
  }

  public void SetBoardCell(BoardCell boardcell_)
  {
    _container.name = boardcell_.Col + "x" + boardcell_.Row;
    _container.transform.localPosition = new Vector3(boardcell_.displayX, boardcell_.displayY, 0f);
  }

  public void SetEnable(bool value_)
  {
    if (_bc2Collider != null) {
      _bc2Collider.enabled = value_;
    }
  }

  public Vector3 GetWorldPosition () {
    return _bc2Collider.transform.position;
  }
}
