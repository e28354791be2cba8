/*
 * Shows downloaded images on NGUI UITextures or on renderer materials, and keeps PNG bytes in a
 * disk cache under FilePath.privateFolder. A public load call activates the target and hands off
 * to _load, which reads the cached file through _loadImg. On a miss it starts a _threadLoad
 * coroutine that downloads with WWW, assigns the texture and stores it with _saveImg. Cache names
 * come from the URL, prefixed with the order number for UITexture targets, with slashes turned
 * into dashes and colons removed. The static DownloadingStart and DownloadingEnd callbacks bracket
 * each download so callers can show and hide a busy indicator.
 */
using System.IO;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;

namespace Game
{
    public class NoticeImageLoaderManager : MonoBehaviour
    {
        private static NoticeImageLoaderManager _instance = null;

        public static NoticeImageLoaderManager instance
        {
            get
            {
                if (null == _instance)
                {
                    _instance = new GameObject("@" + typeof(NoticeImageLoaderManager).Name).AddComponent<NoticeImageLoaderManager>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }
    
        public delegate void onDownloadingEnd();
        public static onDownloadingEnd DownloadingEnd = null;

        public delegate void onDownloadingStart();
        public static onDownloadingStart DownloadingStart = null;

        public void Awake()
        {

        }

        /// <summary>
        /// The order number becomes part of the cache key, so a new URL for the same order replaces
        /// the older cached file. A null target is ignored, and the target is activated before it
        /// is known whether any image will load.
        /// </summary>
        public void load(int nOrder, string strUrl, UITexture target)
        {
            if(null == target)
                return;

            target.gameObject.SetActive(true);

            _load(nOrder, strUrl, target);
        }
        
        /// <summary>
        /// The cache key here is the URL alone. The renderer's material must already have a
        /// mainTexture, because its size is read for the new texture.
        /// </summary>
        public void load(string strUrl, Renderer target)
        {
            if(null == target)
                return;

            target.gameObject.SetActive(true);

            _load(strUrl, target);
        }

        public void reset()
        {

        }

        private void _load( int nOrder, string strUrl, UITexture target )
        {
            // A null or empty URL does nothing, but the caller has already activated the target.
            if (strUrl == null || string.Empty == strUrl)
            {
                return;
            }

            string name = string.Format("{0}_{1}", nOrder, strUrl);
            string strTemp = name.Replace("/", "-");
            strTemp = strTemp.Replace(":", string.Empty);

            string strFileName = FilePath.privateFolder + strTemp;

            // When the file for this order and URL is missing, the cache folder is scanned for a
            // file whose name before the first underscore equals the order (for example 3 in
            // 3_http--old.png). The first match is deleted, so an image cached for the same order
            // under an older URL does not stay behind. At most one file is removed per call.
            if (File.Exists(strFileName) == false)
            {                
                string strTemp2 = string.Empty;
                foreach (string sName in Directory.GetFiles(FilePath.privateFolder))
                {
                    string strTemp3 = sName.Replace(FilePath.privateFolder, string.Empty);
                    string[] parts = strTemp3.Split('_');

                    if (parts[0] != string.Empty)
                    {
                        if (parts[0] == nOrder.ToString())
                        {
                            strTemp2 = sName;
                            break;
                        }
                    }
                }

                if (strTemp2 != string.Empty)
                {                    
                    File.Delete(strTemp2);
                }
            }

            // The raw key is passed here because _loadImg applies the slash and colon filtering
            // itself.
            byte[] data = _loadImg(name);

            if (null == data)
            {
                StartCoroutine(_threadLoad(nOrder, strUrl, target));
            }
            else if (strUrl != null && string.Empty != strUrl)
            {
                // The starting size is only a placeholder; LoadImage resizes the texture to the
                // decoded image.
                Texture2D tex2d = new Texture2D(target.width, target.height, TextureFormat.RGBA32, false);
                tex2d.LoadImage(data);
                target.mainTexture = tex2d;
            }
        }

        private void _load(string strUrl, Renderer target)
        {
            if (strUrl == null || string.Empty == strUrl)
            {
                return;
            }

            byte[] data = _loadImg( strUrl );
            if(null == data)
            {
                StartCoroutine( _threadLoad( strUrl, target ) );
            }
            else if (strUrl != null && string.Empty != strUrl)
            {
                Texture2D tex2d = new Texture2D(target.material.mainTexture.width, target.material.mainTexture.height);
                tex2d.LoadImage(data);
                target.material.mainTexture = tex2d;
            }
        }

        /// <summary>
        /// DownloadingStart fires before the request, and DownloadingEnd fires after it finishes
        /// whether or not it failed. On error nothing is shown or saved, so the next load of the
        /// same pair goes to the network again.
        /// </summary>
        private IEnumerator _threadLoad(int nOrder, string strUrl, UITexture target)
        {
            if (null != DownloadingStart)
            {
                DownloadingStart();
            }

            WWW www = new WWW(strUrl);

            yield return www;

            if (null != DownloadingEnd)
            {
                DownloadingEnd();
            }

            if (string.IsNullOrEmpty(www.error))
            {
                // An 8×8 result is rejected: it is neither shown nor cached, and DownloadingEnd
                // has already fired.
                if(_inValidData(www.texture))
                    yield break;

                // The PNG bytes are encoded first, the texture is assigned, and the file write
                // waits until the end of the frame.
                byte[] bytes = www.texture.EncodeToPNG();
                if (null != target)
                {
                    target.mainTexture = www.texture;
                }

                yield return new WaitForEndOfFrame();

                // This key has the same {order}_{url} form that _load reads, so the next load of
                // the same pair hits the cache.
                string URL = string.Format("{0}_{1}", nOrder, strUrl);
                _saveImg(bytes, URL);
            }

            yield return null;
        }

        /// <summary>
        /// Follows the same flow as the UITexture download, but saves under the bare URL, matching
        /// the Renderer overload of _load.
        /// </summary>
        private IEnumerator _threadLoad(string strUrl, Renderer renderer )
        {
            if (null != DownloadingStart)
            {
                DownloadingStart();
            }

            WWW www = new WWW(strUrl);

            yield return www;

            if (null != DownloadingEnd)
            {
                DownloadingEnd();
            }

            if (string.IsNullOrEmpty(www.error))
            {
                if (_inValidData(www.texture))
                    yield break;

                byte[] bytes = www.texture.EncodeToPNG();
                if (null != renderer)
                {
                    renderer.material.mainTexture = www.texture;
                }

                yield return new WaitForEndOfFrame();

                _saveImg(bytes, strUrl);                
            }

            yield return null;
        }

        private bool _inValidData(Texture2D tex2d)
        {
            if (tex2d.width == 8 && tex2d.height == 8)
                return true;

            return false;
        }

        /// <summary>
        /// Creates the folder on first use and filters the name exactly as _loadImg does, so both
        /// map a key to the same path. OpenOrCreate followed by SetLength(0) empties any older,
        /// longer file before the new bytes are written.
        /// </summary>
        private void _saveImg(byte[] bytes, string strFileName)
        {
            _createDirectory(FilePath.privateFolder);

            //not include file type info
            string strFileName_Filtered = strFileName.Replace("/", "-");
            strFileName_Filtered = strFileName_Filtered.Replace(":", string.Empty);

            string strFullPath = FilePath.privateFolder + strFileName_Filtered;

            FileStream file = new FileStream(strFullPath, FileMode.OpenOrCreate, FileAccess.Write);
            BinaryWriter writer = new BinaryWriter(file);
            file.SetLength(0);
            writer.Flush();

            writer.Write(bytes);

            writer.Close();
            file.Close();
        }

        private Texture2D _resize(Texture2D source, int destWidth, int destHeight)
        {
            Texture2D destTex = new Texture2D(destWidth, destHeight, source.format, false, false);
            Color[] destPix = destTex.GetPixels(0);

            float avgX = 1.0f / destWidth;
            float avgY = 1.0f / destHeight;

            for (int i = 0; i < destPix.Length; ++i)
            {
                destPix[i] = source.GetPixelBilinear(
                    /* x :*/ avgX * ((float)i % destWidth),
                    /* y :*/ avgY * Mathf.Floor((float)(i / destWidth))
                    );
            }

            destTex.SetPixels(destPix, 0);
            destTex.Apply();

            return destTex;
        }

        private static void _createDirectory(string strDirPath)
        {
            if (!Directory.Exists(strDirPath))
            {
                Directory.CreateDirectory(strDirPath);
            }
        }

        /// <summary>
        /// Returns null when no cached file exists for the key, which makes the caller download;
        /// otherwise it returns the whole file.
        /// </summary>
        private byte[] _loadImg(string strFileName)
        {
            //not include file type info
            string strFileName_Filtered = strFileName.Replace("/", "-");
            strFileName_Filtered = strFileName_Filtered.Replace(":", string.Empty);

            string strFullPath = FilePath.privateFolder + strFileName_Filtered;

            if (File.Exists(strFullPath) == false)
                return null;

            FileStream file = new FileStream(strFullPath, FileMode.Open, FileAccess.Read);
            BinaryReader reader = new BinaryReader(file);

            byte[] bytes = reader.ReadBytes(Convert.ToInt32(reader.BaseStream.Length));

            reader.Close();
            file.Close();

            return bytes;
        }
    }
}
