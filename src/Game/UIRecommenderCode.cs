/*
 * Lets the player type a code and send it to the server. init finds the close and OK buttons and
 * the input box, wires their click handlers, fills the labels from the language table, and then
 * marks the window initialized. Pressing OK sends the typed text as the code parameter of a GET to
 * social/recommend/code. The reply callback closes the window whatever the reply holds.
 */
using UnityEngine;
using Evrera;
using Evrera.Net;

namespace Game
{
	public class UIRecommenderCode : MonoWindow
	{
		#region components
		private ButtonForNGUI _btnClose;
		private ButtonForNGUI _btnOk;
		private UIInput _input;
		#endregion


		#region MonoWindow implementation

		public override void init ()
		{
			base.init ();
			_btnClose = Finder.findChild<ButtonForNGUI>( transform , "btnClose" );
			_btnOk = Finder.findChild<ButtonForNGUI>( transform , "btnOk" );
			_btnOk.SetText("txt", Languages.instance.find("BTN_OK"));
			_input = Finder.findChild<UIInput>( transform , "inputBox" );

			_btnClose.onMouseClick = _onClickClose;
			_btnOk.onMouseClick = _onClickOk;
			// Each label is found by its path under this window's transform, so these paths must
			// match the window's child hierarchy.
			_localize ();
			_initialized = true;
		}
		void _localize() {
			UILabel title = Finder.findChild<UILabel>(transform,"titleBG/Label_Title");
			title.text = Languages.instance.find("RECOMMENDER_CODE_TITLE");

			UILabel recommenderIDLabel = Finder.findChild<UILabel>(transform,"text/recommenderIDLabel");
			recommenderIDLabel.text = Languages.instance.find("RECOMMENDER_CODE_RECOMMENDERID_LABEL");

			UILabel checkIDLabel = Finder.findChild<UILabel>(transform,"text/checkIDLabel");
			checkIDLabel.text = Languages.instance.find("RECOMMENDER_CODE_CHECK_ID_LABEL");

			UILabel explanTip = Finder.findChild<UILabel>(transform,"text/explanTip");
			explanTip.text = Languages.instance.find("RECOMMENDER_CODE_TIP");

			UILabel explanTip2 = Finder.findChild<UILabel>(transform,"text/explanTip2");
			explanTip2.text = Languages.instance.find("RECOMMENDER_CODE_TIP_2");

			UILabel putInIDLabel = Finder.findChild<UILabel>(transform,"inputBox/putinIDLabel");
			putInIDLabel.text = Languages.instance.find("RECOMMENDER_INPUT_PLACEHOLDER");
		
		}
		#endregion

		#region delegate functions
		void _onClickClose(MouseEvent2D evt) {
			hide();
		}
		void _onClickOk(MouseEvent2D evt) {
			Http http = new Http();
			// The input value is sent as typed, with no trimming or length check done here.
			http["code"] = _input.value;
			http.send( "social/recommend/code" , "get" , _onLoadSocialRecommendCode );
		}
		/// <summary>
		/// The response body is not read; any completed request simply hides the window.
		/// </summary>
		void _onLoadSocialRecommendCode( Api.Response res ) {
			hide ();
		}
		#endregion
	}
}
