/*
 * Abstract NGUI grid-item button: setting param stores the model and immediately runs the
 * subclass's _onSetModel hook, and subclasses supply display.
 */
using UnityEngine;

namespace Evrera {
	public abstract class GridItemBase2 : ButtonForNGUI {
		public			__callback					callFromGridItem;
		public			int							modelIndex;
		
		private			Evrera.Net.BaseModel		_param;
		private			float						_diffY;
		
		public delegate void __callback(Evrera.Net.BaseModel m);
		
		public Evrera.Net.BaseModel param { get { return _param; } set { _param = value; _onSetModel();} }
		
		protected abstract	void	_onSetModel();
		
		public		abstract	void	display();
		
	}
}
