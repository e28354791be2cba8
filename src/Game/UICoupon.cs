/*
 * Redeems a coupon code typed into an NGUI text input by sending it to the server's coupon/redeem
 * endpoint. _onAwake wires the close and submit buttons and the input's change and submit events,
 * and caps the input at INPUT_CHAR_LENGTH characters. Submitting first checks that the text is
 * exactly that length; if not, a localized error dialog is shown and no request is made. When the
 * request completes, a success dialog is shown and the window hides.
 */
#region using

using UnityEngine;
using DG.Tweening;

using Api;
using Evrera;
using Evrera.Net;
#endregion

namespace Game
{
    public class UICoupon : MonoWindow
    {
        ButtonForNGUI   _btnClose;
        ButtonForNGUI   _btnSubmit;
        UIInput         _inputCoupon;

        /// <summary>
        /// Both the input's character limit and _isValidData use this, so a code must be exactly
        /// ten characters to be sent.
        /// </summary>
        static readonly int INPUT_CHAR_LENGTH = 10;
        //-------------------------------------------------------------------------
        public UICoupon( )
        {
        }
        //-------------------------------------------------------------------------
        protected override void _onAwake()
        {
            base._onAwake ( );
            // Child paths are resolved relative to this window's transform.
            _btnClose                   = Finder.findChild<ButtonForNGUI>( this.transform, "foundation/btnClose" );
            _btnClose.onMouseClick      = _onClickClose;

            _btnSubmit                  = Finder.findChild<ButtonForNGUI>( this.transform, "btnSubmit" );
            _btnSubmit.onMouseClick     = _onClickSubmit;

            _inputCoupon                = Finder.findChild<UIInput>( this.transform, "CouponInput/InputCoupon" );
            _inputCoupon.onChange.Add(  new EventDelegate( _onChangeInput ) );
            _inputCoupon.onSubmit.Add(  new EventDelegate( _onSubmitInput ) );
            // With typing capped at ten characters, _isValidData effectively rejects only entries
            // that are too short.
            _inputCoupon.characterLimit = INPUT_CHAR_LENGTH;
        }

        //-------------------------------------------------------------------------
        public override void init()
        {
            base.init ( );
            _initialized = true;
        }

        //-------------------------------------------------------------------------
        void _onClickClose( MouseEvent2D evt )
        {
            hide( );
        }

        void _onClickSubmit( MouseEvent2D evt )
        {
            // Example: "ABC12" has 5 characters, so the error dialog appears and the method
            // returns before building any request.
            if ( _isValidData(_inputCoupon.value) == false )
            {
                WindowParam p   = new WindowParam( );
                p["msg"]        = Languages.instance.find( "ERR_975" );
                WindowsManager.instance.ShowMsgDialog( p );
                return;
            }
            Http http = new Http( );
            http[ "code" ] = _inputCoupon.value;
            // _onLoadSubmit is passed as the callback and runs when the response arrives.
            http.send( "coupon/redeem", "get", _onLoadSubmit );
        }

        void _onLoadSubmit( Response res )
        {
            // The success dialog is built without reading anything from res.
            WindowParam p   = new WindowParam( );
            p[ "msg" ]      = Languages.instance.find( "COUPON_SUCCESS" );
            p.aniType       = WindowAniType.THREAD_DROP;
            WindowsManager.instance.ShowMsgDialog( p );
            hide( );
        }

        bool _isValidData( string coupon )
        {
            return ( coupon.Length == INPUT_CHAR_LENGTH );
        }

        void _onChangeInput( )
        {
        }

        void _onSubmitInput( )
        {
            // Pressing enter in the field only drops its focus; redemption happens only through
            // the submit button.
            UIInput.current.RemoveFocus();
        }

        int _getInputIndex( )
        {
            string str = ( (MonoBehaviour)UIInput.current ).gameObject.name;
            // Takes the last character of the focused input's GameObject name as a digit, so
            // "Input3" gives 3; a name that does not end in a digit makes int.Parse throw a
            // FormatException.
            return int.Parse( str.Substring( str.Length-1 ) );
        }
    }
}
