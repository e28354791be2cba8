/*
 * Shows a scrolling list of other games fetched from PMManager. init requests the list, and
 * onResponse clones a template grid object for each entry. It wires both the entry's thumbnail
 * button and its "DOWNLOAD" button to open the entry's Android link, then hides the template and
 * repositions the grid. Each ItemMoreGames loads its thumbnail through a coroutine. The window is
 * marked initialized only when the response callback runs.
 */
#region using
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Evrera;
#endregion

namespace Game
{
    public class UIMoreGamez : MonoWindow
    {
        /// <summary>
        /// Holds the items in response order, so entry i of res.content_list corresponds to element
        /// i here; onResponse and onClick both index into it.
        /// </summary>
        List<ItemMoreGames> _listGames = new List<ItemMoreGames>();

        /// <summary>
        /// constructor
        /// </summary>
        public UIMoreGamez()
        {
        }
        
        /// <summary>
        /// _onAwake()
        /// </summary>
        protected override void _onAwake()
        {
            base._onAwake();
            ButtonForNGUI btnClose = Finder.findChild<ButtonForNGUI>( this.transform, "ContainPanel/TitlePanel/btnClose" );
            btnClose.onMouseClick = (MouseEvent2D evt) =>
            {
                hide( );
            };
        }

        /// <summary>
        /// init()
        /// </summary>
        public override void init()
        {
            base.init();
            // The request is asynchronous, and _initialized stays false until onResponse runs.
            BaseSingleton<PMManager>.Instance.GetMoreGames(this.onResponse);
        }

        /// <summary>
        /// onResponse()
        /// </summary>
        /// <param name="res"></param>
        private void onResponse(PMManager.PMMoregames res)
        {
            // If the response has no content list, no items are built, but the window is still
            // marked initialized below.
            if (res.content_list != null)
            {
                UIGrid gridContent = Finder.findChild<UIGrid>(this.transform, "ScrollView/grid");
                // The template is found by an absolute scene path rather than relative to this
                // window. It is cloned once per entry and deactivated after the loop.
                GameObject gridObject = Finder.find("ui/ui_moregamez/ScrollView/grid/gridObject");

                for (int i = 0; i < res.content_list.Length; i++)
                {
                    // Instantiating the Transform clones the whole template GameObject, and
                    // .gameObject gives back that clone.
                    GameObject objGridObject = GameObject.Instantiate<Transform>(gridObject.transform).gameObject;
                    // SetParent keeps the clone's world transform, so scale, position and rotation
                    // are reset next to place it in the grid's local space before Reposition
                    // arranges it.
                    objGridObject.transform.SetParent(gridContent.transform);
                    objGridObject.transform.localScale = Vector3.one;
                    objGridObject.transform.localPosition = Vector3.zero;
                    objGridObject.transform.localRotation = Quaternion.identity;
                    
                    ButtonForNGUI btnLink = Finder.findChild<ButtonForNGUI>(objGridObject.transform, "btnLink");
                    btnLink.SetText("txt", Languages.instance.find("DOWNLOAD"));
                    // The item and the "DOWNLOAD" button share one handler, so a click on either
                    // opens the same link.
                    ItemMoreGames itemMoreGames             = Finder.findChild<ItemMoreGames>(objGridObject.transform, "btn0");
                    _listGames.Add(itemMoreGames);
                    itemMoreGames.onMouseClick              = itemMoreGames._onClickDownload;
                    btnLink.onMouseClick                    = itemMoreGames._onClickDownload;

                    string linkUrl                          = string.Empty;
                    // Only the Android link field of each entry is used.
                    linkUrl                                 = res.content_list[i].link_url_aos;

                    // Indexing by i relies on _listGames being empty when the loop starts, so that
                    // element i is the item just added.
                    _listGames[i].DisplayInfo(res.content_list[i].thumbnail_url, res.content_list[i].material_name, linkUrl);
                }

                // The clones were copied while the template was still active, so hiding the
                // template afterwards leaves them visible.
                gridObject.gameObject.SetActive(false);
                gridContent.Reposition();
            }

            _initialized = true;
        }

        /// <summary>
        /// onClick()
        /// </summary>
        /// <param name="evt"></param>
        public void onClick( MouseEvent2D evt )
        {
            // The clicked button's index must fall within _listGames.
            Application.OpenURL( _listGames[ evt.target.index ].GetLink );
        }
        
        //=================================================================================
        // InnerClass
        //=================================================================================
        private class ItemMoreGames : ButtonForNGUI
        {
            // var
            UITexture   _texThumbnail;
            /// <summary>
            /// Both fields are set by DisplayInfo before the icon coroutine starts.
            /// </summary>
            string      _strThumbnailUrl;
            string      _strLink;

            //--------------------------------------------------------------------
            public string GetLink
            {
                get { return _strLink; }
            }

            protected override void _onAwake()
            {
                base._onAwake();

                _texThumbnail = Finder.findChild<UITexture>(this.transform, "texIcon");
            }

            public void DisplayInfo(string strThumbnailUrl, string strName, string strLink)
            {
                _strLink = strLink;
                _strThumbnailUrl = strThumbnailUrl;

                // The coroutine runs on this item, so Unity stops it if the item is destroyed or
                // deactivated.
                StartCoroutine(onLoadIcon());
            }

            public void _onClickDownload(MouseEvent2D evt)
            {
                Application.OpenURL(GetLink);
            }
            //--------------------------------------------------------------------
            IEnumerator onLoadIcon()
            {
                WWW www = new WWW(_strThumbnailUrl);
                yield return www;

                if (www.isDone == true)
                {
                    // The 512x512 size is only a starting size, because LoadImageIntoTexture
                    // resizes the texture to the downloaded image's dimensions.
                    Texture2D icon_tex = new Texture2D(512, 512);
                    www.LoadImageIntoTexture(icon_tex);
                    _texThumbnail.mainTexture = icon_tex;
                }
            }
        }
    }
}
