/*
 * Holds window options: a close callback that receives a model, an animation type, and two
 * cancel-key flags that both default to true.
 */
using JsonFx.Json;
using Evrera.Net;

namespace Evrera {
	public class WindowParam : BaseModel {
		public delegate void		__onClose( BaseModel m );
		public __onClose			onClose;
		public WindowAniType		aniType;
		public bool					autoCloseViaCancelKey		= true;
		public bool					enableCloseViaCancelKey		= true;
	}
}
