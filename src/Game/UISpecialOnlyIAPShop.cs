/*
 * Shop window for a single limited-sale product. _onAwake wires the close, subscription-help and
 * buy buttons, hides the subscription block while the app is in review, and hides the sold-out
 * marker. init takes the first entry of the player's limited sales and shows its price and
 * currency icon. It logs an error and stops when the list is null or empty, and logs a warning
 * when it has more than one entry. Currency is dollars on iOS and won elsewhere. A purchase
 * result's first unavailable flag swaps the buy button for the sold-out marker.
 */
using UnityEngine;
using Evrera;
using Evrera.Net;
using Api;

namespace Game
{
	public class UISpecialOnlyIAPShop : MonoWindow
	{
		#region private variables

		enum CurrencyType{
			Won
			, Dollar
		}

		ButtonForNGUI _btnClose;
		GameObject _objSubscription;
		ButtonForNGUI _btnSubscriptionDetail;

		ButtonForNGUI _btnBuy;
		GameObject _objSoldOut;
		UISprite _spBuyIcon;
		UILabel _txtBuyPrice;

		STProduct _product;


		/// <summary>
		/// Recomputed from the OS on every read, so price text and icon always agree.
		/// </summary>
		CurrencyType currencyType {
			get {
				if ( GameConfig.os == OSType.IOS ) {
					return CurrencyType.Dollar;
				}
				return CurrencyType.Won;
			}
		}

		#endregion


		#region lifecycle

		protected override void _onAwake ()
		{
			base._onAwake ();
			_btnClose = Finder.findChild<ButtonForNGUI>( transform , "Container_1/btnClose" );
			_btnClose.onMouseClick = _onCloseBtn;
			
			_objSubscription       = transform.Find("Container_1/subscription").gameObject;
			
			_btnSubscriptionDetail    = Finder.findChild<ButtonForNGUI>( _objSubscription        , "btnQuestion" );
			_btnSubscriptionDetail.onMouseClick = _onClickSub;
			_objSubscription.SetActive ( !Player.instance.appInReview );

			_btnBuy = Finder.findChild<ButtonForNGUI>( transform , "Container_1/btnBuy" );
			_spBuyIcon = Finder.findChild<UISprite>  ( _btnBuy.transform , "Sprite" );
			_txtBuyPrice = Finder.findChild<UILabel>( _btnBuy.transform , "txtPrice" );
			_btnBuy.onMouseClick = _onBuyBtn;

			_objSoldOut = transform.Find("Container_1/btnSoldOut").gameObject;
			_objSoldOut.SetActive ( false );

		}

		void _onCloseBtn(MouseEvent2D evt) {
			hide ();
		}

		void _onClickSub(MouseEvent2D evt) {
			WindowParam param = new WindowParam ();
			param ["url"] = "http://help.example/4.html";
			// Opens the subscription help page in a web view window.
			WindowsManager.instance.show<UIWebView> ("ui/ui_webView", param, true, true);
		}
		
		void _onBuyBtn(MouseEvent2D evt) {
			
			// In the editor, a message dialog is shown and the handler returns.
			if ( GameConfig.os == OSType.EDITOR ) {
				
				WindowParam param = new WindowParam ();
				param ["msg"] = "not work at unity editor" ;
				WindowsManager.instance.ShowMsgDialog(param);
				return;
			}
		}
		
		void _onCompletePurchase( STPurchaseResults[] results ) {
			
			// Logs the joined results before showing the success dialog.
			MonoConsole.highlight ( CList.join(results) );
			
			WindowParam param = new WindowParam();
			param["msg"] = Languages.instance.find( "BUY_SUCCESS" );
			param.aniType = WindowAniType.THREAD_DROP;
			WindowsManager.instance.ShowMsgDialog(param);
			
			// The success dialog appears even for null or empty results; only the sold-out swap
			// needs an entry.
			if ( results == null || results.Length == 0 ) {
				return;
			}

			_objSoldOut.SetActive ( results[0].unavailable );
			_btnBuy.gameObject.SetActive ( !results[0].unavailable );
		}
		
		void _onFailPurchase(string err, int code) {
			WindowParam param = new WindowParam();
			// Release builds show the localized failure text; other phases show the raw error
			// string.
			param["msg"] = ( GameConfig.phase == PhaseType.RELEASE ) ? Languages.instance.find( "FAIL_PURCHASE" ) : err;
			WindowsManager.instance.ShowMsgDialog(param);
		}
		
		private void _onSetProductsComplete() {
			// Both outcomes only hide the mini loading indicator.
			PreLoader.instance.miniLoading ( false );
		}
		
		private void _onSetProductsFail() {
			PreLoader.instance.miniLoading ( false );
		}

		#endregion

		#region MonoWindow implementation
		public override void init () {
			base.init ();
			if ( Player.instance.limitedSales == null || Player.instance.limitedSales.Length == 0 ) {
				MonoConsole.error ( "limitedSales cannot be null or length zero" );
				return;
			}

			if ( Player.instance.limitedSales.Length != 1 ) {
				MonoConsole.warnning ( "currency version limitedSales must be only one" );
			}

			// Only the first entry is used; any extra entries are ignored after the warning.
			_product = Player.instance.limitedSales[0];


			_txtBuyPrice.text = _getCurrencyPrice ();
			_initCurrencySpriteIcon ();

			_initialized = true;
		}

		#endregion

		string _getCurrencyPrice () {
			if ( currencyType == CurrencyType.Won ) {
				// The won price is cast to int, dropping any fraction, before grouping with
				// commas; dollars use the default ToString.
				return GlobalUtils.numberWithCommas( (int)_product.salePriceWon );
			}
			return _product.salePriceDollar.ToString ();
		}

		void _initCurrencySpriteIcon () {
			_spBuyIcon.spriteName = _getCurrencySpriteName ();
			// Anchor offsets differ per currency sprite so each icon fits the button; both keep a
			// right offset of -5.
			if ( currencyType == CurrencyType.Won ) {
				_spBuyIcon.leftAnchor.absolute 		= -45;
				_spBuyIcon.rightAnchor.absolute = -5;
				_spBuyIcon.bottomAnchor.absolute 	= 0;
				_spBuyIcon.topAnchor.absolute      = 1;
			} else {
				_spBuyIcon.leftAnchor.absolute 		= -37;
				_spBuyIcon.rightAnchor.absolute = -5;
				_spBuyIcon.bottomAnchor.absolute 	= -4;
				_spBuyIcon.topAnchor.absolute      = 4;

			}
		}

		string _getCurrencySpriteName() {
			if ( currencyType == CurrencyType.Won ) {
				return "txt_won";
			}
			return "txt_dollar";

		}
	}
}
