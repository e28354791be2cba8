/*
 * Couple variant of the luxury-shop confirmation. It shows how many of the ring the player owns
 * and a description naming the partner from the param. The couple button blocks touch, attaches a
 * particle effect to itself, and half a second later sends social/couple/request with the
 * partner's mid and the goods type. A message dialog follows; closing it writes ok = true into the
 * param so UILuxuryShop resyncs and closes.
 */
using Api;
using Evrera;
using Evrera.Net;
using System;
using UnityEngine;

namespace Game {
	public class UILuxuryShopCouple : UILuxuryShopBaseConfirm {
		// widgets
		ButtonForNGUI _btnCouple;

		UILabel _txtAmount;
		UILabel _txtCaution;

		STGameFriend _partnerGameFriend;

		protected override void _onAwake() {
			base._onAwake();
			_objBuy.SetActive(false);
			_objCouple.SetActive(true);

			_txtTitle.text = Languages.instance.find("LUXURY_SHOP_COUPLE_TITLE");
			_txtCaution = Finder.findChild<UILabel>(_objCouple.transform, "txtCaution");
			_txtCaution.text = Languages.instance.find("LUXURY_SHOP_COUPLE_DESC_CAUTION");
			_btnCouple = Finder.findChild<ButtonForNGUI>(_objCouple.transform, "btnCouple");
			_btnCouple.onMouseClick = _onCoupleBtn;
			_btnCouple.soundCode = "se_AFG2656";
			_txtAmount = Finder.findChild<UILabel>(_objCouple.transform, "itemAmount/txt");
		}

		#region callback
		private void _onCoupleBtn(MouseEvent2D evt) {
			// Touch stays disabled until _reqCoupleRequest runs, so the button cannot be pressed
			// again during the effect.
			TouchConfig.enable = false;
			var askEffect = UnityEngine.Object.Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ui/pref_Couple_askEffect"));
			var particleSystem = askEffect.GetComponent<UnityEngine.ParticleSystem>();
			// Puts the effect on the ParticleOnWindow sorting layer before parenting it under the
			// button.
			LayerManager.ChangeSortingLayer(particleSystem, LayerManager.SortingLayers.ParticleOnWindow, 0);
			particleSystem.transform.parent = _btnCouple.transform;
			particleSystem.transform.localScale = Vector3.one;
			particleSystem.transform.localPosition = Vector3.zero;
			// Invoke looks the method up by its name string, so renaming _reqCoupleRequest breaks
			// this call without a compile error.
			Invoke("_reqCoupleRequest", 0.5f);
		}

		private void _reqCoupleRequest() {
			TouchConfig.enable = true;
			var http = new Http();
			http["partnerMid"] = _partnerGameFriend.mid;
			http["goodsTypeId"] = _product.goodsType;
			http.send("social/couple/request", "get", _onLoadRequest);	
		}

		private void _onLoadRequest(Response m) {
			var param = new WindowParam();
			param["msg"] = Languages.instance.find("COUPLE_REQUEST_MSG");
			param.aniType = WindowAniType.POP;
			param.onClose = _onCloseConfim;
			WindowsManager.instance.ShowMsgDialog(param);
		}

		private void _onCloseConfim(BaseModel m) {
			param["ok"] = true;
			hide();
		}
		#endregion
		#region View
		#region Init
		public override void init() {
			base.init();
			// Without a partner, the description and owned amount keep their prefab text.
			if (param["partnerGameFriend"] == null) {
				return;
			}
			_partnerGameFriend = param["partnerGameFriend"] as STGameFriend;
			_txtDetailDesc.color = Color.white;
			_txtDetailDesc.text = string.Format(Languages.instance.find("LUXURY_SHOP_COUPLE_DESC"), _partnerGameFriend.displayName);
			_txtAmount.text = Player.instance.getOwnGoodsAmount(_product.goodsType).ToString();
		}
		#endregion
		#endregion
	}
}
