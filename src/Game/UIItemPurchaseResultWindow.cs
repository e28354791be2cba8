/*
 * Shows a purchase result in the lobby. init takes an STPurchaseResults from param, or builds one
 * from goodsType and amount, and may take the STProduct passed as store. DisplayItem then shows
 * either an animated character avatar or an item sprite, along with the name, the formatted amount
 * and an optional title. The avatar branch needs the store product, because the character code is
 * read from it.
 */
namespace Game
{
	using System;
	using UnityEngine;
	using Evrera;
	using Evrera.Net;
	using JsonFx.Json;
	using Api;
	
	/// <summary>
	/// Lobby에서 결제 처리 하고 나왔을때
	/// UI
	/// </summary>
	[AddComponentMenu("Game/UI/Lobby/Store/UIItemPurchaseResultWindow")]
	public class UIItemPurchaseResultWindow : MonoWindow
	{
		//-------------------------------------------
		// member variable
		//-------------------------------------------
		private STPurchaseResults		_purchase;
		private ButtonForNGUI       	_btnOK;
		private UILabel             	_txtTitle;
		private Transform				_transItem;
		private UISprite				_sprItem;
		private UILabel					_txtPrizeName;
		private UILabel					_txtPrizeCount;
		private UISprite				_sprEffectFade;
		private GameObject				_spine;
		
		private STProduct				_prod;
		public UIItemPurchaseResultWindow() : base ()
		{}
		
		protected override void _onAwake()
		{
			base._onAwake ();
			
			_btnOK                  = Finder.findChild<ButtonForNGUI> (transform, "btnOK");
			// The OK button label is localized once, on awake.
			_btnOK.SetText("Label", Languages.instance.find("BTN_OK"));
			_btnOK.onMouseClick     = _onClickBtn;
			
			_txtTitle               = Finder.findChild<UILabel> (transform, "foundation/frame/spWindowTitle/spBg/Label_Title");
			
			_transItem				= Finder.findChild<Transform>(transform, "item");
			_sprItem				= Finder.findChild<UISprite>(transform, "item/sprite");
			_txtPrizeName			= Finder.findChild<UILabel>(transform, "item/txtPrizeName");
			_txtPrizeCount			= Finder.findChild<UILabel>(transform, "item/countLabel");
			
			_transItem.gameObject.SetActive(false);
			
			_sprEffectFade			= Finder.findChild<UISprite>(transform, "EffectFade");
			_sprEffectFade.gameObject.SetActive(false);
			
			// _spine is the avatar object under item, and DisplayItem toggles it against the item
			// sprite.
			_spine					= Finder.findChild(transform, "item/Item_Char").gameObject;
		}
		
		public override void init ()
		{
			base.init ();
			SoundManager.instance.play("se_0", 0f, 1, 1f, -1f);
			
			_initialized            = true;
			
			// param carries either a ready result or a goodsType and amount pair; for example,
			// amount "3" becomes 3 through Convert.ToInt32. With neither, _purchase keeps its
			// previous value.
			if(param["purchase"] != null)
			{
				_purchase              = param["purchase"] as STPurchaseResults;
			}
			else if(param["goodsType"] != null && param["amount"] != null)
			{
				_purchase			= new STPurchaseResults();
				_purchase.amount	= Convert.ToInt32(param["amount"]);
				_purchase.goodsType	= param["goodsType"].ToString();
			}
			
			
			if(param["store"] != null)
			{
				_prod				= param["store"] as STProduct;
			}
			
			_transItem.gameObject.SetActive(true);
			_sprEffectFade.gameObject.SetActive(true);
			
			DisplayItem (_purchase);
		}
		
		
		/// <summary>
		/// Displaies the item.
		/// </summary>
		/// <param name="prize">STPurchaseResults</param>
		private void DisplayItem(STPurchaseResults prize)
		{
			if(prize != null)
			{
				// 캐릭터인 경우
				if(prize.goodsType == "CH1001")
				{
					// The CH1001 goods code hides the sprite, switches the avatar to the store
					// product's character, loops its win animation, and takes the name from the
					// character table.
					_sprItem.gameObject.SetActive(false);
					_spine.gameObject.SetActive(true);
					
					string code			= CharacterInspector.instance.GetCharCode(_prod.character); 
					Character.AvatarSystem.instance.change(_spine.gameObject, code, true);
					Character.AvatarSystem.instance.play(_spine, "win", true, 1f);
					
					_txtPrizeName.text		= Languages.instance.findCharacterName(code);
				}
				// 캐릭터가 아닌 경우
				else
				{
					_sprItem.gameObject.SetActive(true);
					_spine.gameObject.SetActive(false);
					// Any other goods code shows the sprite named by the item master row and
					// records the ad_watch retention event.
					MCsvItem master				= ProductInspector.instance.findItemRow(prize.goodsType);
					
					_sprItem.spriteName 		= master.imgcode;
					_txtPrizeName.text			= Languages.instance.findItemName(prize.goodsType);
					BaseSingleton<ADBrixManager>.Instance.Retention(ADBrixManager.eRetentions.ad_watch);
				}
				
				// In both branches the amount is formatted by GlobalUtils.prettyPrizeAmount.
				_txtPrizeCount.text				= GlobalUtils.prettyPrizeAmount(prize.amount);
				
				if(param["title"] != null)
				{
					// A title in param replaces the window title; otherwise the prefab's text
					// stays.
					_txtTitle.text				= param["title"].ToString();
				}
			}
		}
		
		//-------------------------------------------
		// Event
		//-------------------------------------------
		private void _onClickBtn(MouseEvent2D evt)
		{
			hide();
		}
	}
}
