/*
 * Purchase window for a character part with several timed options. init reads the part code, looks
 * up its metadata, resets the name and image and hides the template button, then requests the
 * part's products. The reply builds one button per product. Clicking one asks for confirmation,
 * and a yes sends the purchase request. Success hides the window, records purchased and any
 * ownParts in its params and shows a success message. Answering no hides the window.
 */
using Api;
using Character;
using Evrera;
using Evrera.Net;
using UnityEngine;

/// <summary>
/// 캐릭터 파츠 기간제 유료 아이템 구매 창.
/// 파츠사용기간(1주/1개월/영구) 에 따라 버튼 3개 중 선택가능하다.
/// 해당버튼 클릭 시 파츠를 사용할 수 있다.
/// </summary>
public class UIPartsPurchase : MonoWindow
{
	private ButtonForNGUI[] _arrBtns;
	private ButtonForNGUI _btnClose;
	private STProduct[] _products;
	private Transform _btnOrigin;
	private UITexture _texture;
	private STClientParts _stClientParts;
	private int _nPartsCode = -1;
	private UILabel _txtName;
	/// <summary>
	/// Remembers which product the confirmation dialog refers to until its close callback runs.
	/// </summary>
	private int _nIndex;
	
	public UIPartsPurchase() {
	}

	public override void init() {
		base.init();

		// The unboxing cast needs a boxed int under "partsCode". Any other type throws.
		_nPartsCode = (int)param["partsCode"];
		_stClientParts = AvatarSystem.instance.findClientPartMeta(_nPartsCode);

		_btnClose = Finder.findChild<ButtonForNGUI>(transform, "btnClose");
		_btnClose.onMouseClick = _onClickBtn;

		_txtName = Finder.findChild<UILabel>(transform, "txtName");
		_txtName.text = string.Empty;

		_texture = Finder.findChild<UITexture>(transform, "texture");
		_texture.mainTexture = null;

		// 구매버튼 원본.
		_btnOrigin = Finder.findChild(transform, "btnOrigin");
		_btnOrigin.gameObject.SetActive(false);

		_reqShopParts();
		_initialized = true;
	}

	/// <summary>
	/// 버튼을 생성한다.
	/// </summary>
	private void _generateItems() {
		_txtName.text = _stClientParts.name;
		// The image is loaded from the asset bundle path "characterparts/" plus the part code.
		_texture.mainTexture = AssetBundleManager.instance.loadFromFile<Texture2D>( "characterparts/" + _nPartsCode.ToString());

		_arrBtns = new ButtonForNGUI[_products.Length];
		for (var i = 0; i < _arrBtns.Length; i++) {
			_arrBtns[i] = Instantiate(_btnOrigin.gameObject).AddComponent<ButtonForNGUI>();
			_arrBtns[i].transform.parent = _btnOrigin.transform.parent;
			// Buttons are 180 units apart and centered on x = 0. For 3 products x is -180, 0, 180,
			// and for 2 products x is -90, 90. The y and z come from the template.
			_arrBtns[i].transform.localPosition = new Vector3(-(180 * ((_arrBtns.Length - 1) / 2f)) + (180 * i)
			                                                      , _btnOrigin.transform.localPosition.y
			                                                      , _btnOrigin.transform.localPosition.z);
			_arrBtns[i].transform.localScale = _btnOrigin.transform.localScale;
			_arrBtns[i].onMouseClick = _onClickBtn;
			_arrBtns[i].gameObject.SetActive(true);

			Finder.findChild<UILabel>(_arrBtns[i].transform, "txtAmount").text = _products[i].expireDay + "일 사용권";
			Finder.findChild<UILabel>(_arrBtns[i].transform, "txtPrice").text = _products[i].price.ToString();
			
			// purchaseMethod 2 shows the cash icon, and any other value shows the coin icon.
			if (_products[i].purchaseMethod == 2) {
				Finder.findChild<UISprite>(_arrBtns[i].transform, "spPurchaseMethod").spriteName = "ic_cash";
			} else {
				Finder.findChild<UISprite>(_arrBtns[i].transform, "spPurchaseMethod").spriteName = "ic_coin";
			}
		}
	}

	/// <summary>
	/// 파츠 구매 목록 요청.
	/// </summary>
	private void _reqShopParts() {
		Http http = new Http();
		http["partCode"] = _nPartsCode;
		http.send("shop/part", "get", _onLoadShopParts);
	}

	/// <summary>
	/// 파츠 구매 목록 설정.
	/// </summary>
	private void _onLoadShopParts(Response res) {
		_products = res.result.products;
		_generateItems();
	}

	/// <summary>
	/// 클릭처리.
	/// </summary>
	private void _onClickBtn(MouseEvent2D evt) {
		// Product buttons are matched by array position. Only the first three product buttons lead
		// to a purchase.
		if (evt.target == _btnClose) {
			hide();
		} else if (evt.target == _arrBtns[0]) {
			_askPurchase(0);
		} else if (evt.target == _arrBtns[1]) {
			_askPurchase(1);
		} else if (evt.target == _arrBtns[2]) {
			_askPurchase(2);
		}
	}

	private void _askPurchase(int nIndex) {
		_nIndex = nIndex;

		WindowParam param = new WindowParam();
		param.onClose = _onCloseAskPurchase;
		param["msg"] = Languages.instance.find("WOULD_YOU_BUY_PART", _stClientParts.name + "(" + _products[nIndex].expireDay + "일 사용권)");
		WindowsManager.instance.ShowMsgAskDialog(param);
	}

	/// <summary>
	/// 구매 여부 확인.
	/// </summary>
	private void _onCloseAskPurchase(BaseModel m) {
		// m["ok"] goes through Convert.ToBoolean. Anything other than true closes the purchase
		// window.
		if (System.Convert.ToBoolean(m["ok"])) {
			_reqPurchase(_products[_nIndex].productId);
		} else {
			hide();
		}
	}

	/// <summary>
	/// 구매 요청.
	/// </summary>
	private void _reqPurchase(string strPid) {
		Http http = new Http();
		http["productId"] = strPid;
		http.send("shop/purchase", "get", _onCompletePurchase);
	}

	/// <summary>
	/// 구매성공처리.
	/// </summary>
	private void _onCompletePurchase(Response res) {
		hide();
		// Results go into this window's param: purchased is always set, and ownParts only when the
		// response carries them.
		param["purchased"] = true;
		if (res.result != null && res.result.ownParts != null) {
			param["ownParts"] = res.result.ownParts;
		}
		WindowParam msgParam = new WindowParam();
		msgParam["msg"] = Languages.instance.find("BUY_SUCCESS");
		WindowsManager.instance.ShowMsgDialog(msgParam);
	}
}
