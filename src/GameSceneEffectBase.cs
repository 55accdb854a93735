/*
 * Base for scene effects: each instance creates its own container object at 1.4 scale, subclasses
 * implement Play/UpdateMe and raise isDone, and Destroy unparents and destroys that container.
 */
using UnityEngine;

public abstract class GameSceneEffectBase
{
    protected GameObject _goContainer;
    public bool isDone;

    public abstract void Play();

    public abstract void UpdateMe(float delta_);

    public GameSceneEffectBase()
    {
        _goContainer = new GameObject();
        _goContainer.transform.localScale = new Vector3(1.4f, 1.4f);
    }

    public virtual void Destroy()
    {
        _goContainer.transform.SetParent(null);
        MonoBehaviour.Destroy(_goContainer);
    }

    public virtual void SetParent(Transform parent_)
    {
        _goContainer.transform.SetParent(parent_, false);
    }
}
