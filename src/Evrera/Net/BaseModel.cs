using System.Collections.Generic;

namespace Evrera.Net {
	/// <summary>
	/// Base of the game's models. Besides its own fields, a model carries a bag of values by key:
	/// a key never set reads as null, and setting a key adds or overwrites it.
	/// </summary>
	public class BaseModel : IModel {
		private Dictionary<string , object> _values;

		public object this[ string key ] {
			get {
				if ( null == _values || null == key || !_values.ContainsKey( key ) ) {
					return null;
				}
				return _values[ key ];
			}
			set {
				if ( null == _values ) {
					_values = new Dictionary<string , object>( );
				}
				_values[ key ] = value;
			}
		}

		/// <summary>
		/// The values of the bag, for the framework's own use (Http sends them).
		/// </summary>
		internal Dictionary<string , object> values {
			get {
				if ( null == _values ) {
					_values = new Dictionary<string , object>( );
				}
				return _values;
			}
		}

		/// <summary>
		/// Drops every value of the bag; the model's own fields stay as they are.
		/// </summary>
		public virtual void destroy( ) {
			if ( null != _values ) {
				_values.Clear( );
				_values = null;
			}
		}
	}
}
