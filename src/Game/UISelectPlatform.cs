/*
 * Presents login-platform buttons and saves the chosen login type in LocalCache. initInstances
 * finds one button per grid child, named btn0, btn1 and so on, and tags each with its index for
 * _onClickButton. Google and Game Center logins go through PMManager, then store the type from the
 * returned message and hide. Facebook chains several steps: PMManager login, Facebook SDK login, a
 * friend-list fetch, and a POST to social/facebook/put, and only then closes the window. Any other
 * index saves GUEST.
 */
#region using

using System;
using UnityEngine;
using DG.Tweening;
using Api;
using Evrera;
using Evrera.Net;
using SelleDor.Unity;
using UnityEngine.Events;
using Facebook.Unity;
using Http = Evrera.Net.Http;
#endregion

namespace Game
{
    public class UISelectPlatform : MonoWindow
    {
        public delegate void SPEvent( LoginType type );

        private UIGrid          _grid;
        private ButtonForNGUI[] _bts;
        
        public UISelectPlatform()
        {
        }

        protected override void _onAwake()
        {
            base._onAwake();
            initInstances();
        }
        
        private void initInstances()
        {
            _grid           = Finder.findChild<UIGrid>( this.transform, "Container_0/grid" );
            
            // The array is sized to the grid's child count, and each child is expected to be named
            // "btn" followed by its position.
            _bts            = new ButtonForNGUI[ _grid.transform.childCount ];
            for( int i = 0;  i < _grid.transform.childCount;  i++ )
            {
                _bts[i]         = Finder.findChild <ButtonForNGUI>( _grid.transform, "btn" + i.ToString() );
                // The stored index lets _onClickBtn map a click back to a case in _onClickButton.
                _bts[i].index   = i;
                _bts[i].onMouseClick = _onClickBtn;
            }

            // Indices 0 and 1 are accessed directly, so the grid must have at least two children.
            _bts[0].gameObject.SetActive( true );
            _bts[1].gameObject.SetActive( false ); // NONT USED iOS GAMECENTER LOGIN

            _initialized = true;
        }

        private void _onClickBtn( MouseEvent2D evt )
        {
            if(evt.target != null)
                _onClickButton( evt.target.index );
        }

        /// <summary>
        /// Maps the returned message to a LoginType by exact, case-sensitive comparison with the
        /// enum names; "FACEBOOK" gives FACEBOOK, while "facebook" or any unknown text gives NONE.
        /// </summary>
        private void setLoginMsg(string strMsg)
        {
            MonoConsole.log(strMsg);

            if ( strMsg.Equals( LoginType.GOOGLE.ToString() ) )
            {
                setLoginType( LoginType.GOOGLE );
            }
            else if ( strMsg.Equals( LoginType.GAMECENTER.ToString() ) )
            {
                setLoginType( LoginType.GAMECENTER );
            }
            else if ( strMsg.Equals( LoginType.FACEBOOK.ToString() ) )
            {
                setLoginType( LoginType.FACEBOOK );
            }
            else if ( strMsg.Equals( LoginType.GUEST.ToString() ) )
            {
                setLoginType( LoginType.GUEST );
            }
            else
            {
                setLoginType( LoginType.NONE );
            }
        }

        private void _onClickButton( int nIdx )
        {
            MonoConsole.log("onClickButton " + nIdx.ToString() );

            // Index 0 means Google, 1 means Game Center, 2 means Facebook, and any other index
            // means guest.
            switch ( nIdx )
            {
                case 0: // Andriod
                case 1: // iOS
                    {
                        // On success, the login type comes from the returned message and the
                        // window hides. On failure, NONE is saved and the window stays open.
                        BaseSingleton<PMManager>.Instance.Login(new PPEventHandler(( msg) =>
                        {
                            setLoginMsg(msg);
                            hide();

                        }, ( msg) =>
                        {
                            setLoginType( LoginType.NONE );
                        }), nIdx == 0 ? LoginType.GOOGLE : LoginType.GAMECENTER);
                    }
                    break;
                    
                case 2: //  FB LOGIN
                {
                    // The Facebook path does not hide here; hiding happens in _onCompleteConnectFB
                    // once the server replies.
                    BaseSingleton<PMManager>.Instance.Login( new PPEventHandler( ( msg) =>
                    {
                        setLoginMsg(msg);
                        // The type from PMManager's message is already saved before the Facebook
                        // SDK login starts.
                        BaseSingleton<FBManager>.Instance.LoginFB( _onLoginResult );
                    },
                    ( msg) =>
                    {
                        setLoginType( LoginType.NONE );
                    }),
                        LoginType.FACEBOOK );            
                }
                    break;
                    
                default: // Guest
                {
                    setLoginType( LoginType.GUEST );
                    hide();
                }
                    break;
            }
        }

        private void _onLoginResult( ILoginResult res )
        {
            if( string.IsNullOrEmpty( res.Error ) == false )
            {
                MonoConsole.log( "facebook login err : " + res.Error );
                return;
            }

            Player.instance.m.facebookId = res.AccessToken.UserId;
            BaseSingleton<FBManager>.Instance.GetMyFriendList( new FBEvent( _onGetFBFriends ) );
        }

        private void _onGetFBFriends( BaseModel m ) // Model( id, picUrl, friend )
        {
            Http http               = new Http();
            http[ "facebookId" ]    = m[ "id" ];
            http[ "facebookPicUrl"] = m[ "picUrl" ];
            http[ "facebookFriendIds" ] = m[ "friend" ];
            http.send( "social/facebook/put", "post", _onCompleteConnectFB );
        }

        private void _onCompleteConnectFB( Response res )
        {
            // Only code 200 with msg "SUCCESS" saves FACEBOOK. A 200 with any other message leaves
            // the saved type and ids unchanged. Any other code resets the type to NONE and clears
            // the picture URL and facebookId.
            if ( res.code == 200 )
            {
                if ( res.msg == "SUCCESS" )
                {
                    setLoginType(LoginType.FACEBOOK);
                    // fb login reward
                    if ( res.result.facebookLinkRewards != null)
                    {
                        // A non-null reward opens the reward popup with those items; a null reward
                        // means the account was already linked.
                        WindowParam p     = new WindowParam( );
                        p[ "msg" ] = Languages.instance.find( "FB_LOGIN_REWARD" );
                        p[ "item" ] = res.result.facebookLinkRewards;
                        WindowsManager.instance.dialogue<UIFBRewadPop>( "ui/ui_fbRewadPopup", p, true );
                    }
                    else
                    {
                        // ALREADY REGIST !!
                        WindowsManager.instance.ShowMsgDialog( Languages.instance.find( "FACEBOOK_ALREADY" ) );
                    }
                }
            }
            else
            {
                setLoginType( LoginType.NONE );
                Player.instance.pictureUrl = string.Empty;
                Player.instance.m.facebookId = string.Empty;
            }

            // Reached on every outcome of the server call, so the window always closes here.
            hide();
        }

        void setLoginType(LoginType loginType)
        {
            // Every change is written to LocalCache and saved right away.
            LocalCache.instance.m.loginType = loginType;
            LocalCache.instance.save();
        }

        public override void hide()
        {
            base.hide();
        }
    }
}
