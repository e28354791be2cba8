/*
 * Shop cell for gift products: the buy button opens a friend picker instead of a confirmation
 * dialog, and choosing a friend sends a gift purchase request to the server. The icon comes from
 * the item table by goods type, and a success notification is shown when the response callback
 * runs.
 */
using Api;
using Evrera;
using Evrera.Net;

namespace Game.Shop
{
	public class UIShopGridItemGift : UIShopGridItem
	{
		protected override void _disPlayIcon()
		{
			MCsvItem mCsvItem = ProductInspector.instance.findItemRow(_product.goodsType);
			_spIcon.spriteName = mCsvItem.imgcode;
			_sprPurchaseMathod.spriteName = ProductInspector.instance.GetSpriteNameByPurchaseMethod(_product.purchaseMethod, string.Empty);
		}

		protected override void _onClickBtnBuy(MouseEvent2D evt)
		{
			WindowParam winParam = new WindowParam();
			winParam.aniType = WindowAniType.POP;
			winParam.onClose = new WindowParam.__onClose(_onCloseFriendWindow);
			winParam["product"] = _product;
			WindowsManager.instance.show<UIShopGiftFriend>("ui/ui_shopGiftFriend", winParam);
		}

		void _onCloseFriendWindow(BaseModel m)
		{
			// A request is sent only when the picker returns a true ok together with a friend mid.
			if (System.Convert.ToBoolean(m["ok"]) && m["mid"] != null)
			{
				string sMid = m["mid"].ToString();
				_reqGiftToFriend(_product.productId, sMid);
			}
		}

		void _reqGiftToFriend(string sProductID, string sMid)
		{
			var http = new Http();
			http["productId"] = sProductID;
			http["friendMid"] = sMid;

			http.send("shop/purchase/gift", "get", _onLoadGiftToFriend);
		}

		void _onLoadGiftToFriend(Response res)
		{
            WindowParam winParam = new WindowParam();
            winParam["msg"] = Languages.instance.find("GIFT_SEND_SUCCESS");
            WindowsManager.instance.notify<UINotification>("ui/ui_notifyWindow", winParam);
        }
    }
}
