/*
 * Shows one reward entry as an item icon and an x-prefixed amount, finding its child widgets
 * lazily on first use.
 */
using UnityEngine;
using Evrera;

namespace Game
{
    public class UICrmItem : MonoObject
    {
        private UISprite _spIcon;
        private UILabel _txtCnt;

        private UISprite _spBG;
        protected override void _onAwake()
        {
            base._onAwake();
        }

        #region CRM 용
        /// <summary>
        /// Activates the entry if hidden, since clones of the inactive template start inactive; D0
        /// adds no padding, so an amount of 5 shows as x5.
        /// </summary>
        public void SetModes(Api.STGoodsList prod)
        {
            if (!gameObject.activeSelf)
                gameObject.SetActive(true);

            if (null == _spIcon)
                _spIcon = Finder.findChild<UISprite>(transform, "spitem");

            if (null == _spBG)
                _spBG = Finder.findChild<UISprite>(transform, "spitembg");


            if (null == _txtCnt)
                _txtCnt = Finder.findChild<UILabel>(transform, "txt");

            _spIcon.spriteName = ProductInspector.instance.ItemIcon(prod.goodsType);
            _txtCnt.text = "x" + prod.amount.ToString("D0");
        }
        #endregion
    }
}
