using UnityEngine;
using Evrera;

namespace Game {
	/// <summary>
	/// Buy button of the item windows: shows the product's price and the icon of the currency it
	/// is bought with.
	/// </summary>
	public class BuyProductViewer : ItemViewerBase {
		UILabel _txtPrice;
		UISprite _spPriceIcon;

		public override void Awake() {
			base.Awake();

			_txtPrice = Finder.findChild<UILabel>(transform, "txtPrice");
			_spPriceIcon = Finder.findChild<UISprite>(transform, "spPriceIcon");
		}

		/// <summary>
		/// An unknown product leaves the button as the prefab drew it.
		/// </summary>
		public override void showItem( string PID ) {
			base.showItem( PID );

			if ( null == _csvProduct ) {
				return;
			}

			if ( null != _txtPrice ) {
				_txtPrice.text = _csvProduct.price.ToString( );
			}

			if ( null != _spPriceIcon ) {
				_spPriceIcon.spriteName = ProductInspector.instance.GetSpriteNameByPurchaseMethod( _csvProduct.purchaseMethod, _csvProduct.currency );
			}
		}
	}
}
