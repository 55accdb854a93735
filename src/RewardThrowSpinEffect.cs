/*
 * Flies a pooled coin from a start point to just below the reward container and credits its amount
 * to the reward coin total when it lands. The constructor takes a "POPUP_COIN" item from the pool,
 * parents its skin under the container and fixes the destination. Play loops a spinning animation
 * and tweens the container along a curved path. Destroy returns the item to the pool.
 */
using UnityEngine;
using DG.Tweening;
using DorteRia;
using Spine.Unity;

public class RewardThrowSpinEffect : GameSceneEffectBase
{
    protected PoolItemContainer _poolItem;
    protected GameObject _goSkin;
    protected SkeletonAnimation _skeletonSkin;


    private Vector3[] _vecPath;
    private Vector3 _v3Dest;
    private float _fScale;
    private float _delay;
    private int _intAmount;


    public RewardThrowSpinEffect(Vector3 start_, float delay_, int amount_) : base()
    {
        _delay = delay_;
        _intAmount = amount_;
        _goContainer.transform.localScale = 0.75f * Utils.v3One;

        _poolItem = SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("POPUP_COIN");
        _goSkin = _poolItem.GetItem();

        _goSkin.layer = LayerMask.NameToLayer("Default");

        _goSkin.transform.SetParent(_goContainer.transform);
        _goSkin.transform.localScale = Utils.v3One;

        _goContainer.transform.position = start_;

        // The target is 10 units below the reward container, read once at construction.
        _v3Dest = SingletonForGameObject<IngameScene>.Instance.UIIngame.UIClearCondition.rewardContainer.transform.position - 10.0f * Utils.v3Up;
    }
    public override void Destroy()
    {
        SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
        base.Destroy();
    }

    public override void Play()
    {
        isDone = false;

        _skeletonSkin = _goSkin.GetComponent<SkeletonAnimation>();

        AnimationPlayer.PlaySpine(_skeletonSkin, "TURN", true);
      

        // The array is created once and reused if Play runs again.
        if (_vecPath == null)
        {
            _vecPath = new Vector3[3];
        }

        Vector3 start = _goContainer.transform.position;

        // The peak sits 40–60% of the way across, e.g. start x 0 and destination x 100 give 40–60;
        // its y is an absolute 200–299, not relative to the start.
        float middleX = start.x + (_v3Dest.x - start.x) * UnityEngine.Random.Range(0.4f, 0.6f);
        float middleY = UnityEngine.Random.Range(200, 300);

        // All three points share z -200, so the coin flies on one fixed plane.
        _vecPath[0] = new Vector3(start.x, start.y, -200);
        _goContainer.transform.position = _vecPath[0];

        _vecPath[1] = new Vector3(middleX, middleY, -200);
        _vecPath[2] = new Vector3(_v3Dest.x, _v3Dest.y, -200);

        // The flight waits for the delay, then takes 1.1 seconds, starting slow and speeding up
        // toward the target.
        _goContainer.transform.DOPath(_vecPath, 1.1f, PathType.CatmullRom, PathMode.Sidescroller2D, 10).SetEase(Ease.InCubic)
            .SetDelay(_delay).OnComplete(OnThrowComplete);
    }

    void OnStartComplete()
    {
    }

    void OnThrowComplete()
    {
        isDone = true;

        // The coins are credited only when the path tween completes.
        SingletonForGameObject<GameState>.Instance.CurrentRewardCoin += _intAmount;

    }

    public override void UpdateMe(float delta_)
    {

    }
}
