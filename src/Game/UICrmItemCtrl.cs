/*
 * Lays out up to five reward entries on nine empty anchor objects, picking which anchors to fill
 * from a pattern keyed by the entry count. Entries are cloned from a hidden template the first
 * time an anchor is used and cached by anchor index. Each SetModes call hides all cached entries,
 * then reactivates and refills only those the new pattern needs.
 */
using System.Collections.Generic;
using UnityEngine;
using Evrera;

namespace Game
{
    public class UICrmItemCtrl : MonoObject
    {
        private UIGrid _gridItemPos;
        private UICrmItem _item;

        private SortedList<int, UICrmItem> _listItemObj = new SortedList<int, UICrmItem>();
        private List<GameObject> _posList = new List<GameObject>();

        /// <summary>
        /// Row n-1 lists the anchor indices used for n items; for example 3 items go to anchors 1,
        /// 3 and 5, and 5 items to 0, 2, 4, 6 and 8.
        /// </summary>
        private int[][] _arrPatt = new int[][]{
            new int[] { 4 },
            new int[] { 3, 5 },
            new int[] { 1, 3, 5 },
            new int[] { 1, 3, 5, 7 },
            new int[] { 0, 2, 4, 6, 8 },
        };

        /// <summary>
        /// Logs and returns null for a count of zero, a negative count or one above five.
        /// </summary>
        public int[] GetItemPatten(int nItemCnt)
        {
            if (nItemCnt > 0 && nItemCnt <= _arrPatt.Length)
                return _arrPatt[nItemCnt - 1];
            else
                MonoConsole.log("not found pattern");

            return null;
        }

        protected override void _onAwake()
        {
            base._onAwake();
            initInstances();
        }

        private void initInstances()
        {
            _item = Finder.findChild<UICrmItem>(transform, "item_form");
            _item.gameObject.SetActive(false);

            _gridItemPos = GetComponent<UIGrid>();
            _gridItemPos.enabled = true;

            _posList.Clear();
            // Nine anchors cover every index the patterns use, the highest being 8; Reposition
            // then lets the UIGrid spread them out.
            for (int i=0; i<9; i++)
            {
                GameObject go = new GameObject("pos_" + i.ToString("D3"));
                go.transform.SetParent(_gridItemPos.transform);

                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
                go.transform.localRotation = Quaternion.identity;
                _posList.Add(go);
            }
            _gridItemPos.Reposition();
        }

        private void allItemOff()
        {
            for (int i=0; i<_listItemObj.Count; i++)
            {
                _listItemObj.Values[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// A clone copies the template's inactive state; UICrmItem.SetModes activates it.
        /// </summary>
        private void setItem(int nIdx, Api.STGoodsList prod)
        {
            if (_listItemObj.ContainsKey(nIdx))
            {
                _listItemObj[nIdx].gameObject.SetActive(true);
                _listItemObj[nIdx].SetModes(prod);
            }
            else
            {
                GameObject go = UnityEngine.GameObject.Instantiate<GameObject>(_item.gameObject);
                Transform pos = _posList[nIdx].transform;

                go.transform.SetParent(pos);
                go.transform.localScale = Vector3.one;
                go.transform.localRotation = Quaternion.identity;
                go.transform.localPosition = Vector3.zero;

                UICrmItem m = go.GetComponent<UICrmItem>();
                m.SetModes(prod);

                _listItemObj.Add(nIdx, m);
            }
        }

        public void SetModes(Api.STGoodsList[] arrProd)
        {
            allItemOff();

            int[] arrPos = GetItemPatten(arrProd.Length);
            for (int i = 0; i < arrProd.Length; i++)
            {
                setItem(arrPos[i], arrProd[i]);
            }
        }
    }
}
