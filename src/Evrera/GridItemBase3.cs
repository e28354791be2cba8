/*
 * Abstract button base for an item bound to a BaseModel: assigning param stores the model and
 * immediately calls the subclass hook _onSetModel, while subclasses define display.
 */
using UnityEngine;
using DG.Tweening;
using Evrera.Net;

namespace Evrera
{
	public abstract class GridItemBase3 : ButtonForNGUI
	{
		public delegate void __callback(BaseModel m);
		
		public __callback callFromGridItem;
		
		public int modelIndex;
		
		private BaseModel _param = default(BaseModel);
		
		private float _diffY = 0;
		
		public BaseModel param
		{
			get{ return _param;}
			set
			{
				_param = value;
				_onSetModel();
			}
		}

		protected abstract void _onSetModel();
		
		public abstract void display();
	}
}
