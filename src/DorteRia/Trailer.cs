/*
 * Builds and drives the furniture screen for the focused episode. Initialize loads user and spec
 * data, sorts and hides the position anchors, then places an instance of each owned furniture and
 * a pooled SelectIcon for each locked one. Tapping an icon expands it and hides the others; buying
 * hands the ID to Lobby, and the public ShowTempFurniture, ConfirmSelect, CancelSelect and
 * CancelChange carry the preview through while sharing _currentFurniture, _nCurrentFurnitureID,
 * _nCurrentType and the mode flags. ShowCompleteEffect fades the content out and in, reveals the
 * furniture one by one and reports the episode clear to Lobby.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DorteRia
{
    public class Trailer : MonoBehaviour
    {
        /// <summary>
        /// After sorting in SetPositionObject, index order - 1 hosts the icon of a furniture row
        /// with that order, and index 1 also hosts the tutorial cursor.
        /// </summary>
        [SerializeField] public List<GameObject> iconPosList;      // Icon Pos 컨테이너
        /// <summary>
        /// After sorting, index furnitureID - 1 hosts that furniture's instance and its confirm
        /// particle.
        /// </summary>
        [SerializeField] public List<GameObject> furniturePosList; // Furniture Pos 컨테이너
        [SerializeField] public CanvasGroup contentCanvasGroup;    // UTrailer를 구성하는 컨텐츠 그룹
        [SerializeField] public Canvas canvasTrailer;
        [SerializeField] public Button btnReleaseIcon;

        [SerializeField] public Text tfName;
        /// <summary>
        /// Instantiated whenever GetSelectIcon finds no reusable pooled icon.
        /// </summary>
        [SerializeField] public SelectIcon prefabIcon;

        private BasicUserData _bsUserData;
        private EpisodeFurniture _efSpecData;
        private TrailerUserEpisodeSpec _efUserData;
        /// <summary>
        /// The episode passed to Initialize; it is checked only by the tutorial conditions, while
        /// data and resources use _currentEpisodeID.
        /// </summary>
        private int _episodeID;

        /// <summary>
        /// Cache key = 1000 * episode + 10 * furniture, so episode 3 furniture 5 gives 3050; keys
        /// stay distinct while furniture IDs are below 100.
        /// </summary>
        private readonly int KEY_FACTOR_EPISODE = 1000;
        private readonly int KEY_FACTOR_FURNITURE = 10;
        private Dictionary<int, GameObject> _furnitureDic;
        /// <summary>
        /// Local position of the source prefab, reapplied each time a cached instance is parented
        /// under its anchor.
        /// </summary>
        private Dictionary<int, Vector3> _targetVectorDic;

        /// <summary>
        /// Icons returned by OnBuyIcon or OnResetPool; GetSelectIcon draws from the front of this
        /// list.
        /// </summary>
        private List<SelectIcon> _iconPoolList;
        /// <summary>
        /// Icons currently placed; its indices are what _currentSelectedIconIdx refers to.
        /// </summary>
        private List<SelectIcon> _iconActiveList;

        private int _currentEpisodeID;
        private GameObject _currentFurniture;

        /// <summary>
        /// Index into _iconActiveList of the expanded icon, set to -1 after a release, cancel or
        /// buy.
        /// </summary>
        private int _currentSelectedIconIdx;
        private int _nCurrentFurnitureID;
        private int _nCurrentType;
        /// <summary>
        /// True while one icon is expanded and the release button is shown; OnBtnReleaseIcon does
        /// nothing while it is false.
        /// </summary>
        private bool _isExpandMode;
        /// <summary>
        /// True after the first ShowTempFurniture of a preview, so later calls only switch the type
        /// of the same instance.
        /// </summary>
        private bool _isSelectMode;

        private GameObject _effectForPaintype;
        private GameObject _effectforNormaltype;
        private GameObject _currentParticle;

        /// <summary>
        /// World position of the anchor used by the latest first ShowTempFurniture call.
        /// </summary>
        private Vector3 _lastFurniturePosition = Utils.v3Zero;

        /* Tutorial 관련 */
        private bool _needCursorTutorial;
        private GameObject _tutorialCursor;

        /* CompleteEffect */
        private Action _OnComplete;

        /// <summary>
        /// The order matters: SetInitialVariables creates the lists and fetches data that every
        /// later step reads, and SetPositionObject sorts the anchors before furniture and icons are
        /// placed by index.
        /// </summary>
        public void Initialize(int episodeID_)
        {
            _episodeID = episodeID_;

            SetInitialVariables();
            SetCamera();
            SetPositionObject();

            SetUserFurniture();
            SetUserIcon();

            btnReleaseIcon.onClick.AddListener(OnBtnReleaseIcon);

            // A player who has not passed the start gets the hidden, shrunken layout that
            // ShowStartTrailer later reveals.
            if (!_efUserData.hasPassedStart)
            {
                SetBeginnerTrailer();
            }
            else
            {
                contentCanvasGroup.alpha = 1f;

                /* 첫 에피소드이고 오픈된 가구가 하나도 없을 경우 */
                if (_episodeID == 1 && _efUserData.nPossessionFurFlag == 0)
                {
                    _needCursorTutorial = true;
                    ShowCursorTutorial(2);
                }
            }
        }

        /// <summary>
        /// Destroy(icon) here resolves to Object.Destroy on the SelectIcon component, so it removes
        /// that component rather than its GameObject. Icons are walked from the end while each one
        /// unregisters its listeners.
        /// </summary>
        public void Destroy()
        {
            _bsUserData = null;
            _efSpecData = null;
            _efUserData = null;
            _currentFurniture = null;

            int size = _iconActiveList.Count;
            for (int i = size - 1; i >= 0; i--)
            {
                _iconActiveList[i].Destroy();
                Destroy(_iconActiveList[i]);
            }

            _iconActiveList.Clear();
            _iconActiveList = null;

            size = _iconPoolList.Count;
            for (int i = size - 1; i >= 0; i--)
            {
                _iconPoolList[i].Destroy();
                Destroy(_iconPoolList[i]);
            }

            _iconPoolList.Clear();
            _iconPoolList = null;

            _furnitureDic.Clear();
            _targetVectorDic.Clear();

            btnReleaseIcon.onClick.RemoveListener(OnBtnReleaseIcon);
        }

        private void SetInitialVariables()
        {
            _iconPoolList = new List<SelectIcon>();
            _iconActiveList = new List<SelectIcon>();

            _bsUserData = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData;
            // The data episode comes from UserData.FOCUSED_EPISODE, not from the Initialize
            // argument.
            _currentEpisodeID = UserData.FOCUSED_EPISODE; ;

            _efSpecData = SingletonForGameObject<DataManager>.Instance.GetSpecData().furnitureSpecData.GetEpisodeFurniture(_currentEpisodeID);
            _efUserData = SingletonForGameObject<DataManager>.Instance.GetUserData().trailerUserData.GetEpisodeTrailer(_currentEpisodeID);

            _isExpandMode = false;
            _isSelectMode = false;

            // The release button is hidden until an icon is expanded.
            btnReleaseIcon.gameObject.SetActive(_isExpandMode);

            _furnitureDic = new Dictionary<int, GameObject>();
            _targetVectorDic = new Dictionary<int, Vector3>();

            tfName.text = _bsUserData.name;
        }

        private void SetCamera()
        {
            canvasTrailer.worldCamera = SingletonForGameObject<Container>.Instance.lobbyCamera;
        }

        private void SetPositionObject()
        {
            if (furniturePosList.Count > 0)
            {
                // Sorts by the second underscore-separated token as strings, so "Pos_10" sorts
                // before "Pos_2"; every anchor name needs an underscore, and equal-width numbers
                // keep numeric order.
                furniturePosList.Sort((GameObject a, GameObject b) =>
                {
                    return a.name.Split(new char[] { '_' })[1].CompareTo(b.name.Split(new char[] { '_' })[1]);
                });
            }
            if (iconPosList.Count > 0)
            {
                iconPosList.Sort((GameObject a, GameObject b) =>
                {
                    return a.name.Split(new char[] { '_' })[1].CompareTo(b.name.Split(new char[] { '_' })[1]);
                });
            }

            // Every anchor starts hidden; later steps activate only those that hold furniture or
            // icons.
            int posLength = furniturePosList.Count;
            for (int i = 0; i < posLength; i++)
            {
                furniturePosList[i].SetActive(false);
            }

            posLength = iconPosList.Count;
            for (int i = 0; i < posLength; i++)
            {
                iconPosList[i].SetActive(false);
            }
        }

        /// <summary>
        /// For each opened furniture ID, activates anchor furnitureID - 1, looks up the prefab
        /// through the E_Resource name "Furniture_{episode}_{id}", clones it and keeps the prefab's
        /// local position. _currentFurniture is used as scratch because SetType reads it, and it is
        /// nulled afterwards.
        /// </summary>
        private void SetUserFurniture()
        {
            List<int> furnitureList = _efUserData.GetOpenedFurnitureList();

            int size = furnitureList.Count;
            for (int i = 0; i < size; i++)
            {
                int furnitureID = furnitureList[i];
                int typeID = _efUserData.GetCurrentType(furnitureID);

                GameObject furniturePos = furniturePosList[furnitureID - 1];
                furniturePos.gameObject.SetActive(true);

                string furnitureName = Utility.UseStringBuilder("Furniture_{0}_{1}", _currentEpisodeID, furnitureID);
                Utility.TryConvertEnumToEnum(furnitureName, out E_Resource furnitureEnum);
                GameObject furniture = SingletonForGameObject<ResourceManager>.Instance.Get(furnitureEnum);
                var vector = furniture.transform.localPosition;

                _currentFurniture = GameObject.Instantiate<GameObject>(furniture);
                _currentFurniture.transform.SetParent(furniturePos.transform);
                _currentFurniture.transform.localPosition = vector;

                // A long press on owned furniture opens change mode with its current type.
                _currentFurniture.gameObject.GetComponent<LongClickButton>().SetLongClickButton(SetFurnitureChangeMode, furnitureID, typeID);

                // For example, episode 1 furniture 4 is stored under 1040.
                int key = (KEY_FACTOR_EPISODE * _currentEpisodeID) + (KEY_FACTOR_FURNITURE * furnitureID);
                _furnitureDic[key] = _currentFurniture;
                _targetVectorDic[key] = vector;
                SetType(typeID);
            }
            _currentFurniture = null;
        }

        /// <summary>
        /// Collapses the icon view by hiding every icon anchor before Lobby takes over the change.
        /// </summary>
        private void SetFurnitureChangeMode(int furnitureID_, int furnitureType_)
        {
            _isExpandMode = false;
            btnReleaseIcon.gameObject.SetActive(_isExpandMode);
            int size = iconPosList.Count;
            for (int i = 0; i < size; i++)
            {
                GameObject iconPos = iconPosList[i];
                iconPos.SetActive(false);
            }

            SingletonForGameObject<Lobby>.Instance.OnChangeFurniture(furnitureID_, furnitureType_);
        }

        /// <summary>
        /// Places one icon per row of the spec display list for locked furniture, at anchor order -
        /// 1. Passing OnBtnReleaseIcon as the release callback makes a failed purchase collapse the
        /// expanded view after the lock animation.
        /// </summary>
        private void SetUserIcon()
        {
            List<Table_furnitureRow> lockedFurnitureList = _efSpecData.GetIconDisplayList(_efUserData.GetLockedFurnitureList());

            int size = lockedFurnitureList.Count;
            for (int i = 0; i < size; i++)
            {
                GameObject iconPos = iconPosList[lockedFurnitureList[i].order - 1];

                SelectIcon icon = GetSelectIcon();
                icon.gameObject.SetActive(true);

                icon.trans.SetParent(iconPos.transform);
                icon.trans.localPosition = Vector3.zero;

                icon.SetData(lockedFurnitureList[i], OnClickForInfo, OnClickForBuy, OnBtnReleaseIcon);

                iconPos.SetActive(true);
            }
        }

        /// <summary>
        /// Hides the icons and sets the scale to 0.9 times the scale that ShowStartTrailer tweens
        /// back to; the hasPassedStart check repeats the caller's condition.
        /// </summary>
        private void SetBeginnerTrailer()
        {
            if (_efUserData.hasPassedStart)
            {
                return;
            }

            SetIconActiveTemporary(false);

            transform.localScale = 0.9f * (Utils.v3One - Utils.v3Depth);
            contentCanvasGroup.alpha = 0f;
        }

        /// <summary>
        /// After a 1 second delay, fades and scales in over 2 seconds. The sound is invoked by name
        /// at 1 second so it starts with the tweens, and OnShowComplete shows the icons.
        /// </summary>
        public void ShowStartTrailer()
        {
            contentCanvasGroup.DOFade(1f, 2f).SetDelay(1f);
            transform.DOScale(1f * (Utils.v3One - Utils.v3Depth), 2f).SetDelay(1f).OnComplete(OnShowComplete);
            Invoke("PlaySound", 1f);
        }

        private void PlaySound()
        {
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.ppr_sfx_ingame_star_appear);
        }

        private void OnShowComplete()
        {
            SetIconActiveTemporary(true);

            /* 첫 에피소드이고 오픈된 가구가 하나도 없을 경우 */
            if (_episodeID == 1 && _efUserData.nPossessionFurFlag == 0)
            {
                _needCursorTutorial = true;
                ShowCursorTutorial(2);
            }
        }

        /// <summary>
        /// The cursor is created once under anchor idx_ - 1 (idx 2 gives iconPosList[1]) with a
        /// fixed offset; later calls only reactivate it, so their idx_ has no effect.
        /// </summary>
        private void ShowCursorTutorial(int idx_)
        {
            if (_tutorialCursor == null)
            {
                _tutorialCursor = GameObject.Instantiate(SingletonForGameObject<ResourceManager>.Instance.Get(E_Resource.TutorialHandCursor), Utils.v3Zero, Utils.defaultRotation);
                _tutorialCursor.transform.SetParent(iconPosList[idx_ - 1].transform);
                _tutorialCursor.transform.localPosition = new Vector3(150f, -134f, 0f);
            }

            _tutorialCursor.SetActive(true);
        }

        /// <summary>
        /// Hides the cursor and destroys it only when hasFinish_ is true; the field still refers to
        /// it after destruction.
        /// </summary>
        private void HideCursorTutorial(bool hasFinish_ = false)
        {
            if (_tutorialCursor == null)
            {
                return;
            }

            _tutorialCursor.SetActive(false);
            if (hasFinish_)
            {
                Destroy(_tutorialCursor);
            }
        }

        /// <summary>
        /// An icon is reused only when the first pooled entry is not already active and its isUse
        /// is false; otherwise a new prefab instance is created, marked in use and added to the
        /// active list.
        /// </summary>
        private SelectIcon GetSelectIcon()
        {
            SelectIcon selectIcon;

            if (_iconPoolList.Count > 0)
            {
                selectIcon = _iconPoolList[0];
                if (_iconActiveList.Contains(selectIcon) == false)
                {
                    _iconActiveList.Add(selectIcon);
                    _iconPoolList.RemoveAt(0);

                    if (selectIcon.isUse == false)
                    {
                        selectIcon.isUse = true;
                        return selectIcon;
                    }
                }
            }

            selectIcon = GameObject.Instantiate(prefabIcon, Utils.v3Zero, Utils.defaultRotation);
            selectIcon.isUse = true;
            _iconActiveList.Add(selectIcon);

            return selectIcon;
        }

        /// <summary>
        /// Expands the icon whose furnitureIdx matches and hides every other icon's anchor; with
        /// duplicate IDs the last match sets the selected index.
        /// </summary>
        public void OnClickForInfo(int furnitureIdx_)
        {
            HideCursorTutorial(); // 사용자 행동후 tutorial 창 사라짐

            int length = _iconActiveList.Count;
            for (int i = 0; i < length; i++)
            {
                if (_iconActiveList[i].furnitureIdx == furnitureIdx_)
                {
                    _iconActiveList[i].ShowExpandedIcon(true);
                    _currentSelectedIconIdx = i;
                }
                else
                {
                    _iconActiveList[i].trans.parent.gameObject.SetActive(false);
                }
            }

            _isExpandMode = true;
            btnReleaseIcon.gameObject.SetActive(_isExpandMode);
        }

        /// <summary>
        /// Hides every icon anchor and the release button before Lobby handles the purchase.
        /// </summary>
        public void OnClickForBuy(int furnitureIdx_)
        {
            _isExpandMode = false;
            btnReleaseIcon.gameObject.SetActive(_isExpandMode);
            int size = iconPosList.Count;
            for (int i = 0; i < size; i++)
            {
                GameObject iconPos = iconPosList[i];
                iconPos.SetActive(false);
            }

            SingletonForGameObject<Lobby>.Instance.OnBuyFurniture(furnitureIdx_);
        }

        /// <summary>
        /// Moves the expanded icon back to the pool; the bounds check makes a call with no
        /// selection (-1) do nothing.
        /// </summary>
        public void OnBuyIcon()
        {
            if (_currentSelectedIconIdx >= 0 && _iconActiveList.Count > _currentSelectedIconIdx)
            {
                var icon = _iconActiveList[_currentSelectedIconIdx];
                _iconPoolList.Add(icon);
                _iconActiveList.Remove(icon);
                icon.isUse = false;
                _currentSelectedIconIdx = -1;
            }
        }

        /// <summary>
        /// Restores all icon anchors. The selected icon plays the shrink clip and the others return
        /// to idle at a random frame.
        /// </summary>
        public void OnBtnReleaseIcon()
        {
            if (!_isExpandMode)
            {
                /* 버튼이 visible off 상태에서 제일 여러곳에서 중첩 호출되어서 임시로 수정 */
                return;
            }

            _isExpandMode = false;
            _isSelectMode = false;
            btnReleaseIcon.gameObject.SetActive(_isExpandMode);

            int length = _iconActiveList.Count;
            for (int i = 0; i < length; i++)
            {
                _iconActiveList[i].trans.parent.gameObject.SetActive(true);
                if (i == _currentSelectedIconIdx)
                {
                    _iconActiveList[i].ShrinkIcon();
                }
                else
                {
                    _iconActiveList[i].ShowExpandedIcon(false);
                }
            }

            _currentSelectedIconIdx = -1;

            if (_needCursorTutorial)
            {
                ShowCursorTutorial(2);
            }
        }

        /// <summary>
        /// The first call of a preview activates anchor furnitureID_ - 1, reuses the cached
        /// instance or clones a new one and caches it, records the anchor's world position and
        /// plays FT_APPEAR. Later calls only apply the type and play FT_CHANGE on the same
        /// instance. PAINT furniture gets no clip in either case.
        /// </summary>
        public void ShowTempFurniture(int furnitureID_, int typeID_)
        {
            _nCurrentType = typeID_;
            _nCurrentFurnitureID = furnitureID_;

            int key = (KEY_FACTOR_EPISODE * _currentEpisodeID) + (KEY_FACTOR_FURNITURE * furnitureID_);
            if (!_isSelectMode)
            {
                _isSelectMode = true;

                GameObject furniturePos = furniturePosList[furnitureID_ - 1];
                furniturePos.gameObject.SetActive(true);

                Vector3 vector;
                if (!_furnitureDic.ContainsKey(key))
                {
                    string furnitureName = Utility.UseStringBuilder("Furniture_{0}_{1}", _currentEpisodeID, furnitureID_);
                    Utility.TryConvertEnumToEnum(furnitureName, out E_Resource furnitureEnum);
                    GameObject furniture = SingletonForGameObject<ResourceManager>.Instance.Get(furnitureEnum);

                    vector = furniture.transform.localPosition;
                    _currentFurniture = GameObject.Instantiate<GameObject>(furniture);

                    _furnitureDic[key] = _currentFurniture;
                    _targetVectorDic[key] = vector;
                }
                else
                {
                    _currentFurniture = _furnitureDic[key];
                    _currentFurniture.SetActive(true);

                    vector = _targetVectorDic[key];
                }

                _currentFurniture.transform.SetParent(furniturePos.transform);
                _currentFurniture.transform.localPosition = vector;
                // Read back through GetLastFurnitureGlobalPosition.
                _lastFurniturePosition = furniturePos.transform.position;
                SetType(typeID_);
                if (_efSpecData.GetFurnitureIconType(furnitureID_) != SelectIconType.PAINT)
                {
                    _currentFurniture.GetComponent<Animator>().Play("FT_APPEAR");
                }
            }
            else
            {
                SetType(typeID_);
                if (_efSpecData.GetFurnitureIconType(furnitureID_) != SelectIconType.PAINT)
                {
                    _currentFurniture.GetComponent<Animator>().Play("FT_CHANGE");
                }
            }
        }

        /// <summary>
        /// Maps type 1, 2 and 3 to children "A", "B" and "C"; any other ID matches none, so every
        /// variant is hidden. For example, type 2 shows B and hides A and C, and children with
        /// other names are always shown. When the first child is "ICON_CHECKER", each variant's own
        /// first child is hidden. This needs _currentFurniture set and holding at least one child.
        /// </summary>
        private void SetType(int id)
        {
            string typeChange = string.Empty;
            switch (id)
            {
                case 1:
                    typeChange = "A";
                    break;
                case 2:
                    typeChange = "B";
                    break;
                case 3:
                    typeChange = "C";
                    break;
                default:
                    typeChange = string.Empty;
                    break;
            }

            bool isChecker = string.Equals(_currentFurniture.transform.GetChild(0).name, "ICON_CHECKER");

            int size = _currentFurniture.transform.childCount;
            for (int i = 0; i < size; i++)
            {
                Transform child = _currentFurniture.transform.GetChild(i);
                if (child.name.Equals("A") ||
                child.name.Equals("B") ||
                child.name.Equals("C"))
                {
                    if (isChecker)
                    {
                        child.transform.GetChild(0).gameObject.SetActive(false);
                    }

                    if (typeChange.Equals(child.name))
                    {
                        child.gameObject.SetActive(true);
                    }
                    else
                    {
                        child.gameObject.SetActive(false);
                    }
                }
                else
                {
                    child.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Applies the owned type again through ShowTempFurniture, so an owned piece previewed in
        /// another type is restored and left visible. The mode, selection and preview fields are
        /// then reset.
        /// </summary>
        public void CancelChange()
        {
            int ownedTypeOfFurniture = _efUserData.GetCurrentType(_nCurrentFurnitureID);
            ShowTempFurniture(_nCurrentFurnitureID, ownedTypeOfFurniture);

            _isExpandMode = false;
            _isSelectMode = false;
            btnReleaseIcon.gameObject.SetActive(_isExpandMode);

            int length = _iconActiveList.Count;
            for (int i = 0; i < length; i++)
            {
                _iconActiveList[i].trans.parent.gameObject.SetActive(true);
                if (i == _currentSelectedIconIdx)
                {
                    _iconActiveList[i].ShowExpandedIcon(false);
                }
                else
                {
                    _iconActiveList[i].ShowExpandedIcon(false);
                }
            }

            _currentSelectedIconIdx = -1;
            _currentFurniture = null;
            _nCurrentFurnitureID = 0;
            _nCurrentType = 0;
        }

        /// <summary>
        /// Hides the preview instance; it stays in _furnitureDic, so a later preview of the same
        /// furniture reactivates it instead of cloning.
        /// </summary>
        public void CancelSelect()
        {
            _isExpandMode = false;
            _isSelectMode = false;
            btnReleaseIcon.gameObject.SetActive(_isExpandMode);

            int length = _iconActiveList.Count;
            for (int i = 0; i < length; i++)
            {
                _iconActiveList[i].trans.parent.gameObject.SetActive(true);
                if (i == _currentSelectedIconIdx)
                {
                    _iconActiveList[i].ShowExpandedIcon(false);
                }
                else
                {
                    _iconActiveList[i].ShowExpandedIcon(false);
                }
            }

            _currentSelectedIconIdx = -1;

            if (_currentFurniture)
            {
                _currentFurniture.SetActive(false);
                _currentFurniture = null;
            }

            if (_needCursorTutorial)
            {
                ShowCursorTutorial(2);
            }
        }

            /// <summary>
            /// Needs a preceding ShowTempFurniture, since it reads _currentFurniture and
            /// _nCurrentFurnitureID. Saving the opened furniture before the pool reset lets
            /// SetUserIcon rebuild the icons from the updated locked list, which drops the bought
            /// item's icon.
            /// </summary>
            public void ConfirmSelect()
        {
            _needCursorTutorial = false;

            _efUserData.UpdateOnFurnitureOpen(_nCurrentFurnitureID, _nCurrentType);
            OnResetPool();
            SetUserIcon();

            _currentFurniture.GetComponent<LongClickButton>().SetLongClickButton(SetFurnitureChangeMode, _nCurrentFurnitureID, _nCurrentType);

            _isExpandMode = false;
            _isSelectMode = false;
            btnReleaseIcon.gameObject.SetActive(_isExpandMode);

            // Non-paint furniture replays its appear clip and uses the normal-type particle; paint
            // furniture uses the paint-type particle. Each particle object is created once and
            // reused.
            var isPaintType = SingletonForGameObject<DataManager>.Instance.GetSpecData().furnitureSpecData.CheckPaintType(_currentEpisodeID, _nCurrentFurnitureID);
            if (isPaintType == false)
            {
                AnimationPlayer.PlayMecanim(_currentFurniture.GetComponent<Animator>(), "FT_APPEAR");

                if (_effectforNormaltype == null)
                {
                    _effectforNormaltype = GameObject.Instantiate(SingletonForGameObject<ResourceManager>.Instance.Get(E_Resource.eff_furniture_select2), Utils.v3Zero, Utils.defaultRotation);
                }
                _currentParticle = _effectforNormaltype;
            }
            else
            {
                if (_effectForPaintype == null)
                {
                    _effectForPaintype = GameObject.Instantiate(SingletonForGameObject<ResourceManager>.Instance.Get(E_Resource.eff_furniture_select), Utils.v3Zero, Utils.defaultRotation);
                }
                _currentParticle = _effectForPaintype;
            }


            // The particle moves under the bought furniture's anchor; Simulate(0, true, true)
            // resets it so Play starts from the beginning.
            _currentParticle.transform.SetParent(furniturePosList[_nCurrentFurnitureID - 1].transform);
            _currentParticle.transform.localPosition = Utils.v3Zero;
            _currentParticle.SetActive(true);
            _currentParticle.GetComponent<ParticleSystem>().Simulate(0f, true, true);
            _currentParticle.GetComponent<ParticleSystem>().Play();
            _currentParticle.GetComponent<ParticleSystem>().enableEmission = true;

            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_meta_design_confirm);
            _currentFurniture = null;
            _nCurrentFurnitureID = 0;
            _nCurrentType = 0;
        }

        private void onParticleComplete()
        {

        }

        /// <summary>
        /// Showing icons also restarts their idle clip at a random frame.
        /// </summary>
        public void SetIconActiveTemporary(bool isShow_)
        {
            int length = _iconActiveList.Count;
            for (int i = 0; i < length; i++)
            {
                _iconActiveList[i].gameObject.SetActive(isShow_);

                if (isShow_)
                {
                    _iconActiveList[i].PlayAniFromRandomFrame();
                }
            }
        }

        /// <summary>
        /// Returns every active icon to the pool, hidden and collapsed, with isUse false so
        /// GetSelectIcon can reuse it.
        /// </summary>
        public void OnResetPool()
        {
            int size = _iconActiveList.Count;
            for (int i = 0; i < size; i++)
            {
                _iconActiveList[i].isUse = false;
                _iconActiveList[i].ShowExpandedIcon(false);
                _iconActiveList[i].gameObject.SetActive(false);

                _iconPoolList.Add(_iconActiveList[i]);
            }

            _iconActiveList.Clear();
        }

        /// <summary>
        /// Fades the content out over 1.2 seconds, then OnFadeOutComplete continues the sequence.
        /// </summary>
        public void ShowCompleteEffect(Action OnComplete_)
        {
            _OnComplete = OnComplete_;

            contentCanvasGroup.DOFade(0f, 1.2f).OnComplete(OnFadeOutComplete);
        }

        /// <summary>
        /// Hides the first child of each anchor before calling the stored callback, which must not
        /// be null, and then fades in over 0.7 seconds.
        /// </summary>
        private void OnFadeOutComplete()
        {
            for (int i = 0, len = furniturePosList.Count; i < len; i++)
            {
                if (furniturePosList[i].transform.childCount > 0)
                {
                    GameObject obj = furniturePosList[i].transform.GetChild(0).gameObject;
                    obj.SetActive(false);
                }
            }

            _OnComplete();

            contentCanvasGroup.DOFade(1f, 0.7f).OnComplete(OnFadeInComplete);
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_level_mission_clear);
        }

        private void OnFadeInComplete()
        {
            StartCoroutine("ShowFurnitureInOrder");
        }

        /// <summary>
        /// After 0.7 seconds, shows each anchor's furniture with an appear effect and sound. The
        /// wait after item i is 0.08 + 0.02 * count - 0.02 * i, so with 5 anchors the gaps shrink
        /// from 0.18 to 0.10 seconds. Anchors without children add no wait.
        /// </summary>
        IEnumerator ShowFurnitureInOrder()
        {
            yield return YieldInstructionCache.WaitForSeconds(0.7f);

            int len = furniturePosList.Count;
            float timeOffset = len * 0.02f;

            for (int i = 0; i < len; i++)
            {
                if (furniturePosList[i].transform.childCount > 0)
                {
                    GameObject obj = furniturePosList[i].transform.GetChild(0).gameObject;

                    if (obj == null)
                    {
                        continue;
                    }

                    obj.SetActive(true);
                    // Anchor i holds furniture i + 1, matching the furnitureID - 1 indexing used
                    // when placing.
                    if (!SingletonForGameObject<DataManager>.Instance.GetSpecData().furnitureSpecData.CheckPaintType(_currentEpisodeID, i + 1))
                    {
                        obj.GetComponent<Animator>().Play("FT_APPEAR");
                    }

                    SingletonForGameObject<CommonEffectManager>.Instance.AddObjectAppear(obj.transform.parent.transform.position);
                    SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_sfx_lobby_highlight);

                    yield return YieldInstructionCache.WaitForSeconds(0.08f + timeOffset - 0.02f * i);
                }
            }

            yield return YieldInstructionCache.WaitForSeconds(1f);

            // One second after the last reveal, Lobby is told the episode is cleared.
            SingletonForGameObject<Lobby>.Instance.OnEpisodeClear();
        }

        /// <summary>
        /// Starts as Utils.v3Zero and changes only on the first ShowTempFurniture of a preview.
        /// </summary>
        public Vector3 GetLastFurnitureGlobalPosition()
        {
            return _lastFurniturePosition;
        }
    }
}
