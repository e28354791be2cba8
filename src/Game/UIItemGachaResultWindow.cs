/*
 * Shows a prize result in the lobby. _onAwake resolves the children and hides the item group and
 * the fade effect. init then plays a sound, reads an STPrize from param, restores input, shows the
 * OK button, and fills the item sprite, name and amount from the item master row. OK just hides
 * the window.
 */
namespace Game
{
	using UnityEngine;
	using Evrera;
	using Evrera.Net;
	using JsonFx.Json;
	using Api;
	
	/// <summary>
	/// Lobby에서 뽑기 뽑고 나왔을때
	/// UI
	/// </summary>
	[AddComponentMenu("Game/UI/Lobby/Store/UIItemGachaResultWindow")]
	public class UIItemGachaResultWindow : MonoWindow
	{
		//-------------------------------------------
		// member variable
		//-------------------------------------------
		private STPrize				_prize;
		private ButtonForNGUI       _btnOK;
		private UILabel             _txtTitle;
		private Transform			_transItem;
		private UISprite			_sprItem;
		private UILabel				_txtPrizeName;
		private UILabel				_txtPrizeCount;
		/// <summary>
		/// Backgroud ball
		/// </summary>
		private UISprite			_sprBall;
		private UISprite			_sprEffectFade;
		public UIItemGachaResultWindow() : base ()
		{}
		
		protected override void _onAwake()
		{
			base._onAwake ();
			
			_btnOK                  = Finder.findChild<ButtonForNGUI> (transform, "btnOK");
			_btnOK.onMouseClick     = _onClickBtn;
			
			_txtTitle               = Finder.findChild<UILabel> (transform, "txtTitle");
			
			_transItem				= Finder.findChild<Transform>(transform, "item");
			_sprItem				= Finder.findChild<UISprite>(transform, "item/sprite");
			_txtPrizeName			= Finder.findChild<UILabel>(transform, "item/txtPrizeName");
			_txtPrizeCount			= Finder.findChild<UILabel>(transform, "item/countLabel");
			
			_transItem.gameObject.SetActive(false);
			
			_sprEffectFade			= Finder.findChild<UISprite>(transform, "EffectFade");
			_sprEffectFade.gameObject.SetActive(false);
		}
		
		public override void init ()
		{
			base.init ();
			SoundManager.instance.play("se_0", 0f, 1, 1f, -1f);
			
			_initialized            = true;
			
			// Without a prize in param, _prize keeps its previous value, and if that is null
			// DisplayItem shows nothing.
			if(param["prize"] != null)
			{
				_prize              = param["prize"] as STPrize;
			}
			
			// Device input and all buttons are disabled globally here, then re-enabled by
			// DelayedPlayAniDisplayItem, which runs straight away, so both flags are true again
			// when init returns.
			DeviceInputManager.instance.enable	= false;
			ButtonForNGUI.globalEnable	= false;
			
			_btnOK.gameObject.SetActive(false);
			
			DelayedPlayAniDisplayItem();
		}
		
		private void DelayedPlayAniDisplayItem ()
		{
			_transItem.gameObject.SetActive(true);
			
			DeviceInputManager.instance.enable = true;
			ButtonForNGUI.globalEnable = true;
			
			_btnOK.gameObject.SetActive(true);
			
			DisplayItem (_prize);
		}
		
		/// <summary>
		/// Displaies the item.
		/// </summary>
		/// <param name="prize">STPrize</param>
		private void DisplayItem(STPrize prize)
		{
			if(prize != null)
			{
				// The master row is looked up by goodsType, and its imgcode names the sprite.
				MCsvItem master = ProductInspector.instance.findItemRow(prize.goodsType);
				
				MonoConsole.log("DisplayItem : "+ master.imgcode);
				_sprItem.spriteName 		= master.imgcode;
				_txtPrizeName.text			= Languages.instance.findItemName(prize.goodsType);
				// The amount is prefixed with x; for example, amount 5 gives "x5".
				_txtPrizeCount.text			= "x" + prize.amount;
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
