using UnityEngine;
using Evrera;

namespace Game {
	/// <summary>
	/// Base of the item slots that show one product of the product table: showItem takes the
	/// product id and keeps its row for the subclass.
	/// </summary>
	public class ItemViewerBase : MonoBehaviour {
		protected MCsvProduct _csvProduct;
		protected string _productId;

		public virtual void Awake() {
		}

		public virtual void showItem( string PID ) {
			_productId = PID;
			_csvProduct = ProductInspector.instance.findProductInfo( PID );
		}
	}
}
