/*
 * Shows the result of a character gacha spin. init reads the spun characters and gacha kind from
 * the window parameters, wires the buttons and Spine callbacks, then SetUI starts the reveal
 * animation. While the reveal plays, the skip button is shown and the result camera and buttons
 * are hidden. When the animation completes or is skipped, SetEnableGroup swaps them back.
 * SetCharacter fills the first character's card and skill text after a short delay. The one-more
 * button checks funds and requests another spin, and _onLoadSpin stores the server's data before
 * running SetUI again.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Evrera;
using Evrera.Net;
using Api;
using DG.Tweening;
using Spine.Unity;

namespace Game
{
	public class UICharacterSpinResult : MonoWindow
	{
		private GameObject[] _characters;
		private UILabel _txtItemCnt;
		private bool _isPremiumGacha = false;
		/// <summary>
		/// Characters from the latest spin. The first set comes from the window parameters and each
		/// one-more response replaces it; only index 0 is put on the card.
		/// </summary>
		private STUserCharacter[] _arrUserChar;

		private GameObject _objSpine;
		private GameObject _gachaStar;
		private GameObject _objEffNormal;

		private STProduct _product;
		UILabel _labelStatus_0;

		ButtonForNGUI _btnClose;
		ButtonForNGUI _btnOneMore;
		ButtonForNGUI _btnSkip;

		UISprite _spPayIcon;
		UILabel _labelPayCnt;

		UICamera _resultCamera;

		GameObject _rwdReplaced;
		/// <summary>
		/// When true, the one-more button stays hidden whatever state the reveal is in.
		/// </summary>
		bool _isTutorial = false;

		public UICharacterSpinResult() : base()
		{
		}

		public override void init()
		{
			base.init();

			_btnClose = Finder.findChild<ButtonForNGUI>(transform, "ResultCamera/btnClose");
			_btnClose.onMouseClick = (MouseEvent2D evt) => {
				hide();
			};

			_btnSkip = Finder.findChild<ButtonForNGUI>(transform, "btnSkip");
			_btnSkip.onMouseClick = (MouseEvent2D evt) => {
				onClickSpineAnim();
			};

			// The `as` cast yields null for a value that is not an STUserCharacter array, and
			// SetCharacter then skips card setup.
			_arrUserChar = param["characters"] as STUserCharacter[];

			_resultCamera = Finder.findChild<UICamera>(transform, "ResultCamera");

			_objSpine = Finder.findChild(transform, "Gacha/spineGacha").gameObject;
			// The star effect is parented under the normal effect point and given an identity
			// local transform so it sits exactly on that point. The point stays hidden until the
			// reveal ends.
			_gachaStar = GameObject.Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("ui/pref_gachaStars")) as GameObject;
			_objEffNormal = Finder.findChild(transform, "ResultCamera/EffectPointNormal").gameObject;
			_gachaStar.transform.parent = _objEffNormal.transform;
			_gachaStar.transform.localPosition = Vector3.zero;
			_gachaStar.transform.localRotation = Quaternion.identity;
			_gachaStar.transform.localScale = Vector3.one;
			_labelStatus_0 = Finder.findChild<UILabel>(transform, "Gacha/ContainerCharacterInfo/ContainerWindow/labelStatus_0");
			_objEffNormal.SetActive(false);

			// 원모어
			_btnOneMore = Finder.findChild<ButtonForNGUI>(transform, "ResultCamera/btnOneMore");
			_btnOneMore.onMouseClick = (MouseEvent2D evt) => {
				onClickOnemore();
			};

			// The tutorial key is optional; without it _isTutorial keeps its false default.
			if (null != param && null != param["tutorial"]) {
				_isTutorial = Convert.ToBoolean(param["tutorial"]);
			}
			_btnOneMore.gameObject.SetActive(!_isTutorial);

			// This entry is required, and the direct cast expects a boxed bool.
			_isPremiumGacha = (bool)param["isPremiumGacha"];
			if (_isPremiumGacha) {
				_product = ProductInspector.instance.GetCharacterShopProductInfo(CharacterShopProductType.CharacterShop_PremiumGacha);
			} else {
				_product = ProductInspector.instance.GetCharacterShopProductInfo(CharacterShopProductType.CharacterShop_NormalGacha);
			}

			_spPayIcon = Finder.findChild<UISprite>(_btnOneMore.transform, "pay/icon");
			_labelPayCnt = Finder.findChild<UILabel>(_btnOneMore.transform, "pay/cnt");

			// Both Spine callbacks are registered once here and serve every later replay from
			// SetUI. Complete ends the reveal, and animation events play sounds.
			SkeletonAnimation s = _objSpine.GetComponent<SkeletonAnimation>();
			s.state.Complete += delegate (Spine.TrackEntry trackEntry) {
				onComplete();
			};
			s.state.Event += HandleEvent;


			_rwdReplaced = _resultCamera.transform.Find("RewardReplaced").gameObject;
			SetUI();
		}

		private void HandleEvent(Spine.TrackEntry entry, Spine.Event e)
		{
			// The event name is used directly as the sound key, and unnamed events play nothing.
			if (!string.IsNullOrEmpty(e.Data.Name))
			{
				SoundManager.instance.play(e.Data.Name);
			}
		}

		void onComplete()
		{
			Debug.Log("Anim onComplete");

			SetEnableGroup(false);
		}


		/// <summary>
		/// Skip: queues an empty animation with a 1 second mix on track 0, then restarts
		/// "animation" 4.6 seconds in. It switches to the result view at once instead of waiting
		/// for Complete.
		/// </summary>
		void onClickSpineAnim() 
		{
			SkeletonAnimation s = _objSpine.GetComponent<SkeletonAnimation>();
			s.state.SetEmptyAnimation(0, 1f);
			s.state.SetAnimation(0, "animation", false).trackTime = 4.6f;

			SetEnableGroup(false);
		}

		/// <summary>
		/// true means the reveal is playing and only the skip button shows. false shows the result
		/// camera, effect and buttons and plays se_33.
		/// </summary>
		void SetEnableGroup(bool isSpineActive) {
			_objEffNormal.SetActive(!isSpineActive);
			_btnClose.gameObject.SetActive(!isSpineActive);
			// In the tutorial this evaluates to SetActive(false), so one-more never appears.
			if (_isTutorial) {
				_btnOneMore.gameObject.SetActive(!_isTutorial);
			} else {
				_btnOneMore.gameObject.SetActive(!isSpineActive);
			}
			if (!isSpineActive) {
				SoundManager.instance.play("se_33");
			}

			_resultCamera.gameObject.SetActive(!isSpineActive);

			_btnSkip.gameObject.SetActive(isSpineActive);
		}

		/// <summary>
		/// Runs from init and after each one-more response. It restarts the non-looping reveal on
		/// track 0, refreshes the price display and schedules the card update.
		/// </summary>
		void SetUI() {
			if (_objSpine != null) {
				SkeletonAnimation s = _objSpine.GetComponent<SkeletonAnimation>();
				s.state.SetAnimation(0, "animation", false);

				SetEnableGroup(true);
			}

			SetOneMoreButton();
			StartCoroutine(SetCharacter());
		}

		/// <summary>
		/// An owned coupon for the current gacha kind takes priority: its item-table icon and owned
		/// amount are shown. Otherwise the product's purchase-method icon and discounted price are
		/// shown. With neither, the labels keep their old values.
		/// </summary>
		void SetOneMoreButton() {
			if (_isPremiumGacha) {
				STGoodsList couponItem = Player.instance.GetOwnCoupon(CouponItemType.Coupon_PremiumGacha);
				if (null == couponItem) {
					STProduct product = ProductInspector.instance.GetCharacterShopProductInfo(CharacterShopProductType.CharacterShop_PremiumGacha);
					if (null != product) {
						_spPayIcon.spriteName = ProductInspector.instance.GetSpriteNameByPurchaseMethod(product.purchaseMethod);
						_labelPayCnt.text = product.discountedPrice.ToString();
					}
				} else {
					MCsvItem mCsv = ProductInspector.instance.findItemRow(couponItem.goodsType);
					_spPayIcon.spriteName = mCsv.imgcode;
					_labelPayCnt.text = couponItem.amount.ToString();
				}
			} else {
				STGoodsList couponItem = Player.instance.GetOwnCoupon(CouponItemType.Coupon_NormalGacha);
				if (null == couponItem) {
					STProduct product = ProductInspector.instance.GetCharacterShopProductInfo(CharacterShopProductType.CharacterShop_NormalGacha);
					if (null != product) {
						if (null != _spPayIcon) {
							_spPayIcon.spriteName = ProductInspector.instance.GetSpriteNameByPurchaseMethod(product.purchaseMethod);
						}
						if (null != _labelPayCnt) {
							_labelPayCnt.text = product.discountedPrice.ToString();
						}
					}
				} else {
					MCsvItem mCsv = ProductInspector.instance.findItemRow(couponItem.goodsType);
					if (null != _spPayIcon) {
						_spPayIcon.spriteName = mCsv.imgcode;
					}
					if (null != _labelPayCnt) {
						_labelPayCnt.text = couponItem.amount.ToString();
					}
				}
			}
		}

		IEnumerator SetCharacter() {
			// The card is filled 0.1 seconds after the reveal starts.
			yield return new WaitForSeconds(0.1f);

			if (null != _arrUserChar) {
				_generateCharacters(_arrUserChar);
			}
		}

		private void _gachaImpossibleMsg()
		{
			WindowParam param = new WindowParam();
			param["msg"] = Languages.instance.find("GACHA_IMPOSSIBLE");
			param.aniType = WindowAniType.THREAD_DROP;
			WindowsManager.instance.ShowMsgDialog(param);
		}

		/// <summary>
		/// A normal spin is blocked with NOT_ENOUGH_COIN when no goods of the product's type are
		/// owned and coins are below product.price. A premium spin is blocked with ERR_909 when the
		/// owned amount is negative and total diamonds are under 30.
		/// </summary>
		public void onClickOnemore()
		{
			if (_isPremiumGacha) {
				if (Player.instance.getOwnGoodsAmount(_product.goodsType) < 0) {
					if (Player.instance.m.totalDiamond < 30) {
						WindowsManager.instance.ShowMsgDialog(Languages.instance.find("ERR_909"), null, WindowAniType.POP);
						return;
					} else if (!(30 <= Player.instance.m.totalDiamond)) {
						WindowsManager.instance.ShowMsgDialog(Languages.instance.find("ERR_907"), null, WindowAniType.POP);
						return;
					}
				}
			} else {
				if (Player.instance.getOwnGoodsAmount(_product.goodsType) <= 0 && Player.instance.m.totalCoin < _product.price) {
					WindowParam param = new WindowParam();
					string content = Languages.instance.find("NOT_ENOUGH_COIN");
					param["msg"] = content;

					WindowsManager.instance.ShowMsgDialog(param);
					return;
				}
			}

			// The request carries only the premium flag, and _onLoadSpin handles the reply.
			Http http = new Http();
			http.addParam(new STCharacterSpin() { premiumSpin = _isPremiumGacha });
			http.send("character/spin", "get", _onLoadSpin);

		}

		/// <summary>
		/// Dialog close handler: when the result model's "ok" is true, it opens the shop on its
		/// coin state with attachEmergency set to "use".
		/// </summary>
		private void _onCloseLackCoin(BaseModel m)
		{
			if (Convert.ToBoolean(m["ok"]) == true) {
				WindowParam param = new WindowParam();
				param = new WindowParam();
				param.aniType = WindowAniType.THREAD_DROP;
				param["state"] = "coin";
				param["attachEmergency"] = "use";

				WindowsManager.instance.show<UIShop2018>("ui/ui_shop_2018", param, true, false);
			}
		}

		/// <summary>
		/// Overwrites the player's owned goods and character level data with the server's values
		/// before the new characters are shown, so the price display built in SetUI reflects the
		/// spend.
		/// </summary>
		private void _onLoadSpin(Response res)
		{
			Player.instance.ownGoods = res.result.ownGoods;
			Player.instance.SetCharacterSkillFactor(res.result.characterSkillFactor);
			Player.instance.SetCharNextLevelRequires(res.result.characterNextLevelRequires);
			Player.instance.SetCharNextLevelCoinRequires(res.result.nextLevelCoinRequires);
			_arrUserChar = res.result.spinCharacters;

			SetUI();
		}

		/// <summary>
		/// Allocates one slot per character but fills only the card for characters[0], so at least
		/// one character is expected.
		/// </summary>
		private void _generateCharacters(STUserCharacter[] characters)
		{
			_characters = new GameObject[characters.Length];

			Item origin = Finder.findChild<Item>(transform, "ResultCamera/itemOrigin");
			origin.character = characters[0];

			string characterStr = characters[0].character.ToString();
			EnumCharacter characterEnum = CharacterInspector.instance.convertToEnum(characterStr);
			STSkillData szSkill = CharacterInspector.instance.findSkillData(characterEnum);
			// The skill description is a format string, and the level factor fills {0}; a factor
			// of 1.5 renders as "1.5".
			string textStatus0 = Languages.instance.findSkillDesc( szSkill.code );
			float szFactor = CharacterInspector.instance.getSkillLevelFactor(characterEnum);
			if (_labelStatus_0 != null) {
				_labelStatus_0.text = string.Format(textStatus0, szFactor);
			}

			_initialized = true;

			// A negative level shows the RewardReplaced object; zero or higher hides it.
			if (0 > characters[0].level) {
				_rwdReplaced.gameObject.SetActive(true);
			} else {
				_rwdReplaced.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Activates each object one frame apart and tweens it over 0.2 seconds to a point on an
		/// ellipse, keeping its z. The angle is i times 45 degrees, x is 250·sin and y is 375·cos.
		/// For example, i=0 goes to (0, 375) and i=2 goes to (250, about 0).
		/// </summary>
		private IEnumerator _routineTween()
		{
			for (int i = 0; i < _characters.Length; i++) {
				_characters[i].gameObject.SetActive(true);

				_characters[i].transform.DOLocalMove(new Vector3(Convert.ToSingle(250d * System.Math.Sin(i * 2 * System.Math.PI / 8)),
					1.5f * Convert.ToSingle(250d * System.Math.Cos(i * 2 * System.Math.PI / 8)),
					_characters[i].transform.localPosition.z), 0.2f);
				
				yield return null;
			}
		}

		/// <summary>
		/// Card component for one spun character; assigning character redraws it.
		/// </summary>
		private class Item : MonoBehaviour
		{
			private UITexture _texture;
			private UILabel _txtName;
			private UISprite _spCardBg;
			private UISprite _spStar;
			private UILabel _txtCnt;
			private STUserCharacter _charInfo;
			private GameObject _objSpine;
			private UIGrid _grid;

			private List<GameObject> _listStar = new List<GameObject>();

			public Item()
			{
			}

			public void OnAwake()
			{

			}

			public STUserCharacter character
			{
				set
				{
					_charInfo = value;

					// _texture is null only before the first assignment, so child lookups run once
					// and are cached.
					if (null == _texture)
					{
						_texture = Finder.findChild<UITexture>(transform, "texture");
						_txtName = Finder.findChild<UILabel>(transform, "txt");
						_spCardBg = Finder.findChild<UISprite>(transform, "bgCharacter");
						_spStar = Finder.findChild<UISprite>(transform, "grid/spStar");
						_txtCnt = Finder.findChild<UILabel>(transform, "cnt");
						_grid = Finder.findChild<UIGrid>(transform, "grid");

						_texture.gameObject.SetActive(false);
						_txtName.text = string.Empty;

						_spStar.gameObject.SetActive(false);
					}

					_texture.gameObject.SetActive(false);
					_txtName.text = CharacterInspector.instance.findCharacter(_charInfo.character).name;
					if (null != _txtCnt)
					{
						// "N0" formats the amount with group separators and no decimals; 1200
						// becomes "x1,200" under an English culture.
						_txtCnt.text = "x" + _charInfo.amount.ToString("N0");
					}

					int grade = CharacterInspector.instance.findCharacterMeta(_charInfo.character.ToString()).grade;
					if (null != _spCardBg) _spCardBg.spriteName = CharacterInspector.instance.findGradeBG(grade);


					_objSpine = Finder.findChild(transform, "spine").gameObject;

					Character.AvatarSystem.instance.SetOrderinlayer(_objSpine, 350);
					if (null != _objSpine)
					{
						// Reskins the card's Spine avatar to this character and plays its "win"
						// animation.
						Character.AvatarSystem.instance.change(_objSpine, _charInfo.character.ToString());
						Character.AvatarSystem.instance.play(_objSpine, "win");
					}


					// Stars at index grade and above are hidden; grade 3 keeps stars 0 to 2. The
					// grid then repositions to close the gaps.
					for (int i = grade; i < _listStar.Count; i++)
					{
						_listStar[i].gameObject.SetActive(false);
					}

					if (null != _grid) _grid.Reposition();
				}
			}
		}
	}
}
