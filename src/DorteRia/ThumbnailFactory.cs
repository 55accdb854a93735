/*
 * Builds UI thumbnails of furniture prefabs fitted into a 178 by 116 box and caches them by
 * episode, furniture and variant. On a cache miss, SetFurnitureThumbnail instantiates the prefab,
 * and SetType or SetIconType shows only the chosen A/B/C variant while measuring the visible rect
 * bounds through CalculateBounds. The copy is then scaled and offset under the given parent.
 * DisableFurniture hides or destroys a cached thumbnail, and ClearDic empties the caches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DorteRia
{
    public class ThumbnailFactory : MonoBehaviour
    {
        /// <summary>
        /// Key factors: episode 3, furniture 7, type 2 give 3000 + 70 + 2 = 3072; keys stay
        /// distinct while furniture ids are 0-99 and types 0-9.
        /// </summary>
        readonly int KEY_FACTOR_EPISODE = 1000;
        readonly int KEY_FACTOR_FURNITURE = 10;

        readonly int MAX_WIDTH = 178;
        readonly int MAX_HEIGHT = 116;

        /// <summary>
        /// _thumbnailDic holds the live instance per key; _boundsDic keeps each thumbnail's
        /// measured bounds under the same key.
        /// </summary>
        private Dictionary<int, GameObject> _thumbnailDic = new Dictionary<int, GameObject>();
        private Dictionary<int, Bounds> _boundsDic = new Dictionary<int, Bounds>();

        public GameObject SetFurnitureThumbnail(int episodeID_, int furnitureID_, int type_, Transform parent_)
        {
            // 오브젝트 캐싱 키
            int key = (KEY_FACTOR_EPISODE * episodeID_) + (KEY_FACTOR_FURNITURE * furnitureID_) + type_;

            int keyForBounds = (KEY_FACTOR_EPISODE * episodeID_) + (KEY_FACTOR_FURNITURE * furnitureID_);

            GameObject target;

            // A cached thumbnail is only reactivated; it keeps its earlier parent, position and
            // scale.
            if (_thumbnailDic.ContainsKey(key))
            {
                target = _thumbnailDic[key];
                target.SetActive(true);
            }
            else
            {
                // Builds the resource name, e.g. Furniture_3_7, and maps it onto E_Resource to
                // fetch the prefab.
                string furnitureName = "Furniture_" + episodeID_ + "_" + furnitureID_;
                E_Resource resourceName;
                Utility.TryConvertEnumToEnum<E_Resource>(furnitureName, out resourceName);
                GameObject origin = ResourceManager.Instance.Get(resourceName);
                var targetTransfrom = origin.GetComponent<Transform>();

                target = GameObject.Instantiate(origin, origin.transform.position, Utils.defaultRotation);
                _thumbnailDic[key] = target;

                var tempTransform = target.GetComponent<Transform>();

                // 롱클릭 비활성화
                target.GetComponent<LongClickButton>().enabled = false;

                Bounds bounds;

                // Prefabs whose first child is named ICON_CHECKER are measured by their icon only;
                // others by all visible parts.
                if (string.Equals(tempTransform.GetChild(0).name, "ICON_CHECKER"))
                {
                    bounds = SetIconType(tempTransform, type_);
                }
                else
                    bounds = SetType(tempTransform, type_);

                _boundsDic[key] = bounds;

                // Assigning parent keeps the world transform, so localPosition and localScale are
                // set afterwards.
                tempTransform.parent = parent_.transform;

                float scaleW = MAX_WIDTH / bounds.size.x;
                float scaleH = MAX_HEIGHT / bounds.size.y;
                // Takes the smaller ratio so both sides fit: bounds of 356 x 58 give 0.5 and 2, so
                // the scale is 0.5.
                float scale = scaleW > scaleH ? scaleH : scaleW;

                // The scaled offset from the bounds centre to the prefab origin puts the centre of
                // the visible content at the parent's origin.
                Vector3 boundsFactor = targetTransfrom.position - bounds.center;

                tempTransform.localPosition = scale * boundsFactor;
                tempTransform.localScale = scale * Utils.v3One;
            }

            // The animator is stopped on every call, for new and cached thumbnails alike.
            AnimationPlayer.StopMecanim(target.GetComponent<Animator>());

            return target;
        }

        private Bounds SetType(Transform transform_, int type_)
        {
            string tempName = GetName(type_);
            int i;
            int n = transform_.childCount;
            Bounds bounds;
            Bounds tempBounds = new Bounds();
            // The first measured part replaces the default Bounds instead of being encapsulated
            // into it, so the world origin is not pulled into the result.
            bool IsInit = false;

            for (i = 0; i < n; i++)
            {
                var temp = transform_.GetChild(i);
                var tempRect = temp.GetComponent<RectTransform>();
                // Children named A, B or C are variants: only the one matching type_ is shown and
                // measured, the rest hidden; a type outside 1-3 hides all of them.
                if (temp.name.Equals("A") || temp.name.Equals("B") || temp.name.Equals("C"))
                {
                    if (tempName.Equals(temp.name))
                    {
                        temp.gameObject.SetActive(true);

                        bounds = CalculateBounds(temp.gameObject.GetComponent<RectTransform>());
                        if (!IsInit)
                        {
                            tempBounds = bounds; IsInit = true;
                        }
                        else
                            tempBounds.Encapsulate(bounds);
                    }
                    else
                        temp.gameObject.SetActive(false);
                }
                else
                {
                    temp.gameObject.SetActive(true);

                    // Other children are always shown and measured by rect size times local scale,
                    // centred on their world position.
                    bounds = new Bounds(temp.position, Vector3.Scale(new Vector3(tempRect.rect.width, tempRect.rect.height, 0f), tempRect.localScale));
                    if (!IsInit)
                    {
                        tempBounds = bounds; IsInit = true;
                    }
                    else
                        tempBounds.Encapsulate(bounds);
                }
            }
            return tempBounds;
        }

        private Bounds SetIconType(Transform transform_, int type_)
        {
            string tempName = GetName(type_);
            int i;
            int n = transform_.childCount;
            int j;
            int m = 0;
            // Stays an empty Bounds at the origin if the chosen variant has no ICON as its first
            // child.
            Bounds bounds = new Bounds();
            for (i = 0; i < n; i++)
            {
                var temp = transform_.GetChild(i);

                if (temp.name.Equals("A") || temp.name.Equals("B") || temp.name.Equals("C"))
                {
                    if (tempName.Equals(temp.name))
                    {
                        temp.gameObject.SetActive(true);
                        m = temp.transform.childCount;
                        for (j = 0; j < m; j++)
                        {
                            Transform childTran = temp.transform.GetChild(j);
                            // Only a first child named ICON in the chosen variant is shown and
                            // measured; every other child is hidden.
                            if (j == 0 && childTran.name.Equals("ICON"))
                            {
                                bounds = CalculateBounds(childTran.gameObject.GetComponent<RectTransform>());
                                childTran.gameObject.SetActive(true);
                            }
                            else
                            {
                                childTran.gameObject.SetActive(false);
                                continue;
                            }
                        }
                    }
                    else
                        temp.gameObject.SetActive(false);
                }
                else
                    temp.gameObject.SetActive(false);
            }
            return bounds;
        }

        private Bounds CalculateBounds(RectTransform transform_, float uiScaleFactor = 1)
        {
            // Starts as a zero-size box at this transform's position, so that point is always
            // inside the result.
            Bounds bounds = new Bounds(transform_.position, Utils.v3Zero);

            int i;
            int n = transform_.childCount;
            for (i = 0; i < n; i = i + 1)
            {
                // 하위 자식 RectTransform을 모두 계산해서 bounds에 합산한다
                var temp = transform_.GetChild(i).GetComponent<RectTransform>();
                // Each direct child must carry a RectTransform; its box is centred on its position
                // regardless of pivot, and deeper children are not counted.
                var temp2 = new Bounds(temp.position, Vector3.Scale(new Vector3(temp.rect.width, temp.rect.height, 0f), temp.localScale));
                bounds.Encapsulate(temp2);
            }
            return bounds;
        }


        /// <summary>
        /// Maps types 1, 2 and 3 to the variant child names A, B and C.
        /// </summary>
        private string GetName(int type_)
        {
            switch (type_)
            {
                case 1:
                    return "A";
                case 2:
                    return "B";
                case 3:
                    return "C";
                default:
                    return string.Empty;
            }
        }

        public void DisableFurniture(int episodeID_, int furnitureID_, int type_, bool destroy_)
        {
            int key = (KEY_FACTOR_EPISODE * episodeID_) + (KEY_FACTOR_FURNITURE * furnitureID_) + type_;

            GameObject target;
            if (_thumbnailDic.ContainsKey(key))
            {
                target = _thumbnailDic[key];
            }
            else
            {
                return;
            }

            // Destroying also removes the cache entry, so the next SetFurnitureThumbnail builds it
            // again; hiding keeps it for reuse.
            if(true == destroy_)
            {
                Destroy(target);
                _thumbnailDic.Remove(key);
            }
            else
                target.SetActive(false);
        }

        public void DestroyFurniture(GameObject furniture_)
        {
            // Destroys the given object without touching either cache.
            Destroy(furniture_);
        }

        public void ClearDic()
        {
            // Only the references are dropped; existing thumbnail objects are not destroyed.
            _thumbnailDic.Clear();
            _boundsDic.Clear();
        }
    }
}
