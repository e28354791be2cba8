using System;
using UnityEngine;
using Evrera;

namespace Game {
	/// <summary>
	/// Purchase question: the message, the price of param["purchasePrice"] with the icon of the
	/// currency of param["purchaseMethod"], and OK and Cancel. The answer goes back in
	/// param["ok"].
	/// </summary>
	public class UIBuyWindow : Dialogue2ButtonWindow {
		private UILabel _txtPrice;
		private UISprite _spPriceIcon;

		protected override void _onAwake( ) {
			base._onAwake( );

			_txtPrice = Finder.findChild< UILabel >( transform , "price/txtPrice" );
			_spPriceIcon = Finder.findChild< UISprite >( transform , "price/spIcon" );
		}

		public override void init( ) {
			base.init( );

			if ( null != param[ "purchasePrice" ] ) {
				_txtPrice.text = Convert.ToInt32( param[ "purchasePrice" ] ).ToString( "N0" );
			}

			if ( null != param[ "purchaseMethod" ] ) {
				_spPriceIcon.spriteName = ProductInspector.instance.GetSpriteNameByPurchaseMethod( Convert.ToInt32( param[ "purchaseMethod" ] ) );
			}
		}
	}
}
