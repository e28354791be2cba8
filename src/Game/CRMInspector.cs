using Evrera;
using Api;

namespace Game
{
	/// <summary>
	/// Offers the limited bundle that the server attaches to a game result: the bundle window
	/// (UICrm) opens with it.
	/// </summary>
	public class CRMInspector : BaseSingleton<CRMInspector>
	{
		private const string WINDOW = "ui/ui_crm";

		public void Show( STProduct product )
		{
			if ( null == product )
			{
				return;
			}

			WindowParam param = new WindowParam( );
			param[ "product" ] = product;
			WindowsManager.instance.show<UICrm>( WINDOW, param, false, false );
		}
	}
}
