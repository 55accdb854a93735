/*
 * Runs countdown timers keyed by integer ID and keeps them counting while the app is in the
 * background. A coroutine subtracts the check interval from each unfinished timer on every tick,
 * but only while the app has focus. On losing focus, the current UTC time and every active timer
 * are written through LocalDataManager, and the tick coroutine is stopped. On regaining focus, the
 * saved list replaces the active table, and the elapsed wall-clock seconds are subtracted in one
 * step. Released timers go back into a pool for reuse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace DorteRia
{
    /// <summary>
    /// isReady becomes true only after the first focus-in restore finishes, so callers that
    /// register timers at startup wait for it.
    /// </summary>
    public class TimerManager : SingletonForGameObject<TimerManager>
    {
        /// <summary>
        /// TimerItem객체를 관리하는 풀객체
        /// </summary>
        private List<TimerItem> _listTimerItemPool = null;
        /// <summary>
        /// 사용 중인 TimerItem객체를 관리하는 객체
        /// </summary>
        private Dictionary<int, TimerItem> _dicTimerItemUse = null;
        /// <summary>
        /// 포커스 변경시 사용중인 TimerItem객체를 로컬에 저장하기 위해서 만들어둔 리스트
        /// </summary>
        private SerializableList<TimerItem> _listTimerItemSaved = null;

        protected override void DorteRiaAwake()
        {
            base.DorteRiaAwake();
            _dicTimerItemUse = new Dictionary<int, TimerItem>();
            _listTimerItemPool = new List<TimerItem>();
            _listTimerItemSaved = new SerializableList<TimerItem>();

            // Startup runs the same restore as a later focus-in, so timers saved in an earlier
            // session come back.
            StartCoroutine(OnFocusInCoroutine());
            // Starting as focused means an initial focus or unpause event is ignored by the
            // equality check in OnApplicationExecute, so the restore does not run twice.
            _bFocus = true;
        }

        /// <summary>
        /// 남은 시간 체크 주기
        /// </summary>
        private float _nInterval = 1f;

        /// <summary>
        /// Used both as the wait length and the amount subtracted, so a new value takes effect from
        /// the next tick.
        /// </summary>
        public void SetInterval(float nInterval_)
        {
            _nInterval = nInterval_;
        }

        /// <summary>
        /// 포커스가 됐을 때 체크하기 위해서 객체를 사용중이고 아직 다 기다리지 않았을 때 시간을 체크하는 함수
        /// </summary>
        /// <returns></returns>
        private IEnumerator CheckRemainSecondCoroutine()
        {
            while (true)
            {
                // Without focus the loop keeps running but subtracts nothing. Background time is
                // covered by the saved timestamp instead.
                if (_bFocus == true)
                {
                    Dictionary<int, TimerItem>.Enumerator tenumDict = _dicTimerItemUse.GetEnumerator();

                    // 시간 감소
                    while (tenumDict.MoveNext() == true)
                    {
                        TimerItem tTimerItem = tenumDict.Current.Value;
                        // Timers at or below zero are not ticked further, but a single step can
                        // leave them slightly negative.
                        if (tTimerItem != null && tTimerItem.IsComplete() == false)
                        {
                            tTimerItem.Decrease(_nInterval);
                        }
                    }
                }
                // The wait uses the interval current at that moment, so a change made by
                // SetInterval applies after the present wait.
                yield return YieldInstructionCache.WaitForSeconds(_nInterval);
            }
        }

        public bool isReady { get { return _bReady; } }

        private bool _bReady = false;

        /// <summary>
        /// 타이머 등록 함수
        /// </summary>
        /// <param name="nID_"></param>
        /// <param name="nRemainSeconds_"></param>
        public void Regist(int nID_, float nRemainSeconds_)
        {
            // Negative IDs are rejected because -1 marks pooled, released items.
            if (nID_ < 0)
            {
                Debug.LogError("nID_ 파라미터를 음수로 세팅할 수 없습니다.");
                return;
            }

            // A duplicate ID is logged and ignored; the existing timer keeps its remaining time.
            if (IsUse(nID_) == true)
            {
                Debug.LogError(nID_ + "는 이미 사용하고 있는 id입니다. 다른 id를 설정해주세요.");
                return;
            }

            // 사용중인게 하나도 없을 때 체크 코루틴을 시작시킴.
            if (_dicTimerItemUse.Count == 0)
            {
                // The tick coroutine runs only while at least one timer is registered. The first
                // registration starts it, and ReleaseAtPool stops it when the table empties.
                StartSafety();
            }

            // The item may be a reused pool entry, so both fields are overwritten before it is
            // added.
            TimerItem tItem = GetTimerItem();
            tItem.id = nID_;
            tItem.remainSeconds = nRemainSeconds_;
            _dicTimerItemUse.Add(tItem.id, tItem);
        }

        /// <summary>
        /// 해당 아이디가 사용중인지 체크하는 함수
        /// </summary>
        /// <param name="nID_"></param>
        /// <returns></returns>
        public bool IsUse(int nID_)
        {
            return _dicTimerItemUse.ContainsKey(nID_);
        }

        /// <summary>
        /// 해당 아이디를 수정하는 함수
        /// </summary>
        /// <param name="nID_"></param>
        /// <param name="nRemainSeconds_"></param>
        public void Modify(int nID_, float nRemainSeconds_)
        {
            // Unknown IDs are silently ignored; no timer is created.
            if (IsUse(nID_) == true)
            {
                _dicTimerItemUse[nID_].remainSeconds = nRemainSeconds_;
            }
        }

        /// <summary>
        /// 해당 아이디를 삭제하는 함수
        /// </summary>
        /// <param name="nID_"></param>
        public void Unregist(int nID_)
        {
            if (IsUse(nID_) == true)
            {
                ReleaseAtPool(nID_);
            }
        }

        /// <summary>
        /// 해당 타이머의 남은 시간을 반환하는 함수
        /// </summary>
        /// <param name="nID_"></param>
        /// <returns></returns>
        public float GetRemainSeconds(int nID_)
        {
            // Unknown IDs return 0, the same value as an expired timer.
            if (_dicTimerItemUse.ContainsKey(nID_) == true)
            {
                return _dicTimerItemUse[nID_].remainSeconds;
            }
            return 0;
        }

        /// <summary>
        /// 풀에서 TimerItem 객체를 반환받는 함수
        /// </summary>
        /// <returns></returns>
        private TimerItem GetTimerItem()
        {
            TimerItem tItem = null;
            if (_listTimerItemPool.Count > 0)
            {
                // Reuses the oldest released item from the front of the pool; a new one is made
                // only when the pool is empty.
                tItem = _listTimerItemPool[0];
                _listTimerItemPool.RemoveAt(0);
            }
            else
            {
                tItem = new TimerItem();
            }

            return tItem;
        }

        // ------------------------------------------------------------- LIFE CYCLE
        private void OnApplicationFocus(bool bFocus_)
        {
            OnApplicationExecute(bFocus_);
        }

        private void OnApplicationPause(bool bPause_)
        {
            // Pausing is treated as losing focus, so either event can trigger the save and
            // restore.
            OnApplicationExecute(!bPause_);
        }

        private void OnApplicationExecute(bool bFocus_)
        {
            // Focus and pause events often arrive in pairs, and this check makes the second one a
            // no-op.
            if (_bFocus == bFocus_)
            {
                return;
            }

            _bFocus = bFocus_;

            if (bFocus_ == true)
            {
                StartCoroutine(OnFocusInCoroutine());
            }
            else
            {
                OnFocusOut();
            }
        }

        private IEnumerator OnFocusInCoroutine()
        {
            // Blocks until LocalDataManager reports ready, since both the timestamp and the timer
            // list are read from it.
            yield return StartCoroutine(WaitForLocalDataManager());

            DateTime tLastSaved;
            if (LocalDataManager.Instance.Open<DateTime>(out tLastSaved) == true)
            {
                var tNowDate = DateTime.UtcNow;
                // Wall-clock difference in UTC between the last focus-out and now, for example 90
                // s spent in the background.
                var tDiffDate = tNowDate - tLastSaved;

                float nDiffTime = Convert.ToSingle(tDiffDate.TotalSeconds);

                SerializableList<TimerItem> tListTimerItem = null;
                if (LocalDataManager.Instance.Open<SerializableList<TimerItem>>(out tListTimerItem) == true)
                {
                    // The saved list is deleted once read, so the same elapsed time is not applied
                    // a second time on a later restore.
                    LocalDataManager.Instance.Delete<SerializableList<TimerItem>>();

                    int count = tListTimerItem.Count;

                    // The saved list replaces whatever is active; on duplicate IDs, the first
                    // entry wins.
                    _dicTimerItemUse.Clear();

                    for (int nIndex = 0; nIndex < count; ++nIndex)
                    {
                        if (_dicTimerItemUse.ContainsKey(tListTimerItem[nIndex].id) == false)
                        {
                            _dicTimerItemUse.Add(tListTimerItem[nIndex].id, tListTimerItem[nIndex]);
                        }
                    }

                    // The coroutine restarts only if some timer was restored; otherwise nothing is
                    // ticking.
                    if (StartTimer() == true)
                    {
                        Dictionary<int, TimerItem>.Enumerator tenumDict = _dicTimerItemUse.GetEnumerator();

                        while (tenumDict.MoveNext() == true)
                        {
                            TimerItem tTimerItem = tenumDict.Current.Value;
                            if (tTimerItem != null && tTimerItem.IsComplete() == false)
                            {
                                // The whole background span is subtracted at once, so a timer can
                                // end far below zero; for example, 30 s left minus 90 s gives -60.
                                // LifeManager reads that overrun to grant several lives.
                                tTimerItem.Decrease(nDiffTime);
                            }
                        }
                    }
                }
            }

            // Set even when nothing was saved, so waiters continue on a first launch.
            _bReady = true;
        }

        private void OnFocusOut()
        {
            // If storage is not ready, nothing is saved, and the tick coroutine keeps running
            // while unfocused.
            if (LocalDataManager.Instance.isReady == false)
            {
                return;
            }

            LocalDataManager.Instance.Write<DateTime>(DateTime.UtcNow);

            // The same list object is reused for each save, so it is cleared first.
            _listTimerItemSaved.Clear();

            Dictionary<int, TimerItem>.Enumerator tenumDict = _dicTimerItemUse.GetEnumerator();
            while (tenumDict.MoveNext() == true)
            {
                TimerItem tTimerItem = tenumDict.Current.Value;
                if (tTimerItem != null)
                {
                    _listTimerItemSaved.Add(tTimerItem);
                }
            }
            LocalDataManager.Instance.Write<SerializableList<TimerItem>>(_listTimerItemSaved);
            // Ticking stops until focus returns, when the saved time difference accounts for the
            // gap.
            StopTimer();
        }

        private Coroutine _coroutineTimer = null;

        /// <summary>
        /// Stopping first keeps at most one tick coroutine alive, since only the handle stored here
        /// can be stopped.
        /// </summary>
        private void StartSafety()
        {
            StopTimer();
            _coroutineTimer = StartCoroutine(CheckRemainSecondCoroutine());
        }

        private bool _bFocus = false;

        private IEnumerator WaitForLocalDataManager()
        {
            while (true)
            {
                if (LocalDataManager.Instance.isReady == true)
                {
                    break;
                }

                yield return null;
            }
        }

        private void ReleaseAtPool(int nID_)
        {
            if (_dicTimerItemUse.ContainsKey(nID_) == true)
            {
                // The ID is reset to -1 before the item enters the pool, which is why Regist
                // rejects negative IDs.
                _dicTimerItemUse[nID_].id = -1;
                _listTimerItemPool.Add(_dicTimerItemUse[nID_]);
                _dicTimerItemUse.Remove(nID_);

                if (_dicTimerItemUse.Count == 0)
                {
                    StopTimer();
                }
            }
        }

        /// <summary>
        /// Returns whether any timer is active, so the caller knows whether to apply the elapsed
        /// time.
        /// </summary>
        private bool StartTimer()
        {
            int nUseCount = _dicTimerItemUse.Count;

            if (nUseCount > 0)
            {
                StartSafety();
            }

            return (nUseCount > 0);
        }

        private void StopTimer()
        {
            if (_coroutineTimer != null)
            {
                StopCoroutine(_coroutineTimer);
                _coroutineTimer = null;
            }
        }
    }

    /// <summary>
    /// 로컬에 시리얼라이즈를 하고 싶어서 만든 클래스
    /// </summary>
    [Serializable]
    public class SerializableList<T> : List<T>
    {

    }

    /// <summary>
    /// 타이머에 등록되는 아이템의 정보를 가지는 클래스
    /// </summary>
    [Serializable]
    public class TimerItem
    {
        public int id;
        public float remainSeconds;

        /// <summary>
        /// No lower bound, so the value can go below zero.
        /// </summary>
        public void Decrease(float nDiff_)
        {
            remainSeconds = remainSeconds - nDiff_;
        }

        public bool IsComplete()
        {
            return remainSeconds <= 0;
        }
    }
}
