/*
 * Keeps the game's shop data in one lazily created instance: parsed product and item CSV tables
 * from the asset bundle, product maps and lists fetched from server endpoints, grade materials,
 * and the current reward-popup list. Each request method sends a GET through Http, and its handler
 * copies the result into shared fields, then signals through onProductNomalResult,
 * onProductAwakenResult or the single stored _callback. Setters take product arrays supplied by
 * callers. The lookup helpers search these lists, the player's owned goods or the CSV tables, and
 * map purchase methods to text keys and sprite names.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using JsonFx.Json;
using Evrera;
using Evrera.Net;
using Api;
using DG.Tweening;

namespace Game {
	// 상품 조회.
	public class ProductInspector {
        public enum RewardType {
			SAJUTODAY = 0,
            ACHIEVE,
            END
		}		

        public enum ItemType {
            NONE = 0,   // 구매하지 않은 상태
            USE,       //  사용아이템 (소진하면 0이 됨)
            EQUIP,     // 장착 아이템 (리셋하기 전까지 남아있음)
            TIMEOVER,  // 사용시간  있음
            END
		}		



        public delegate void __callback();
        
        public delegate void __OnProductResult(Api.STProductsMap productsMapNomal);
        /// <summary>
        /// Fired with the shared map after the item-category or shop-list response succeeds, and
        /// straight away by getProductsMap when item data is already cached.
        /// </summary>
        public __OnProductResult onProductNomalResult;

        public delegate void __OnAwakenResult(STGradeMaterial[] gradeMaterials);
        /// <summary>
        /// Fired after the grade-material response succeeds, with the array it carried.
        /// </summary>
        public __OnAwakenResult onProductAwakenResult;

        static ProductInspector _instance;

        CSVParser _csvProduct = null;
        CSVParser _csvItem = null;

        /// <summary>
        /// Filled piecewise: item categories by _onResponseGameItem; currency, suit and gift
        /// entries by _onResponseShopList.
        /// </summary>
        STProductsMap   _productsMapNomal;

        /// <summary>
        /// Rebuilt from the shop item list response; the same list instance is cleared and reused
        /// on each load.
        /// </summary>
        public List<STProduct> _productList;



        // 상품 상점
        public List<STGoodsList> _rewardList;

        /// <summary>
        /// Filled by the Set...ProductInfo methods from arrays supplied by callers; null until the
        /// matching setter runs.
        /// </summary>
        public List<STProduct> _timeExtendProductList;
        public List<STProduct> _turnExtendProductList;
        public List<STProduct> _characterShopProductList;

        STGradeMaterial[] _gradeMaterials;
        /// <summary>
        /// One slot shared by reqShopList, both reqShopItemList overloads and
        /// reqShopSpecialItemList: each call overwrites it, and whichever of their responses
        /// arrives runs the callback stored last.
        /// </summary>
        __callback _callback;

        /// <summary>
        /// Parses both CSV tables when the singleton is first built.
        /// </summary>
        public ProductInspector () {
            _loadLevelTable();
        }

        public CSVParser csvItem {
            get { return _csvItem; }
        }

        /// <summary>
        /// Setting this to null is undone on the next instance access, which recreates an empty
        /// map.
        /// </summary>
        public STProductsMap productsMapNomal {
            get { return _productsMapNomal; }
            set { _productsMapNomal = value; }
        }

        /// <summary>
        /// Null until the first special-sale response arrives.
        /// </summary>
        public List<STSpecialSale> _specialSale { get; set; }

        public List<STProduct> productList {
            get { return _productList; }
        }

        public List<STGoodsList> rewardList {
            get { return _rewardList; }
        }

        public List<STProduct> timeExtendProductList {
            get { return _timeExtendProductList; }
        }
        public List<STProduct> turnExtendProductList {
            get { return _turnExtendProductList; }
        }
        public List<STProduct> characterShopProductList {
            get { return _characterShopProductList; }
        }


        /// <summary>
        /// Creates the instance on first use and also replaces a null product map on every access,
        /// so code reaching the map through instance never sees it null.
        /// </summary>
        public static ProductInspector instance {
            get {
                if (_instance == null) {
                    _instance = new ProductInspector();
                }

                if (_instance._productsMapNomal == null) {
                    _instance._productsMapNomal = new STProductsMap();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Returns the item's imgcode column, or an empty string when the code has no row.
        /// </summary>
        public string ItemIcon(string strCode) {
            MCsvItem itemInfo = findItemRow(strCode);
            if (itemInfo == null) {
                return string.Empty;
            }

            return itemInfo.imgcode;
        }

        void _csvReset() {
            if (_csvProduct == null) { return; }

            _csvProduct = null;
        }

        /// <summary>
        /// Releases the parsed product table only; the item table stays loaded.
        /// </summary>
        public void Hide() {
            _csvReset();
        }

        /// <summary>
        /// Runs only from the constructor, when both tables are still null; a missing asset leaves
        /// its table null.
        /// </summary>
        void _loadLevelTable() {
            if (_csvProduct != null) {
                return;
            }

            TextAsset res = (TextAsset) AssetBundleManager.instance.loadFromFile<TextAsset>("table/product");
            if (null != res) {
                _csvProduct = new CSVParser().parse(res.text);
            }
            else {
                _csvProduct = null;
            }

            if (_csvItem != null) {
                return;
            }

            TextAsset itemTableAsset = (TextAsset)AssetBundleManager.instance.loadFromFile<TextAsset>("table/item");
            if (null != itemTableAsset) {
                _csvItem = new CSVParser().parse(itemTableAsset.text);
            }
            else {
                _csvItem = null;
            }
        }


        /// <summary>
        /// Looks up a product row by its id in the product table.
        /// </summary>
        public MCsvProduct findProductInfo(string sPid) {
            return _csvProduct.find<MCsvProduct>(sPid);
        }

        /// <summary>
        /// The result of find may be null; ItemIcon and ProductViewer._update test for that.
        /// </summary>
        public MCsvItem findItemRow(string itemID) {
            MCsvItem tempItem = new MCsvItem();
            tempItem = _csvItem.find<MCsvItem>(itemID);

            return tempItem;
        }

        /// <summary>
        /// Parses the row's value column with int.Parse, which throws if the column is not an
        /// integer.
        /// </summary>
        public int findItemValue(string itemID) {
            int itemValue = 0;
            MCsvItem tempItem = new MCsvItem();

            tempItem = findItemRow(itemID);
            itemValue = int.Parse(tempItem.value);

            return itemValue;
        }

        /// <summary>
        /// Parses the cooltime column with float.Parse, which follows the current culture's number
        /// format.
        /// </summary>
        public float findItemCooltime(string itemID) {
            float itemCooltime = 0;
            MCsvItem tempItem = new MCsvItem();

            tempItem = findItemRow(itemID);
            itemCooltime = float.Parse(tempItem.cooltime);

            return itemCooltime;
        }

        /// <summary>
        /// A non-null HINT array marks the item categories as already fetched: the cached map goes
        /// straight to onProductNomalResult; otherwise a request is sent and the callback fires
        /// from its handler.
        /// </summary>
        public void getProductsMap() {
            if (_productsMapNomal.HINT != null) {
                if (onProductNomalResult != null ){
                    onProductNomalResult(_productsMapNomal);
                }
            }
            else {
                getProductsItem();
            }
        }

        public void getProductsItem() {
            Http http = new Http();
            http.send ("shop/product/item", "get", _onResponseGameItem);
        }

        /// <summary>
        /// Copies all twelve item categories into the shared map only when the HTTP code is OK and
        /// msg is SUCCESS; any other response changes nothing and fires no callback.
        /// </summary>
        void _onResponseGameItem(Response res) {
            if (res.code == (int)Http.HTTP_STATUS.OK) {
                if (res.msg == "SUCCESS") {
                    _productsMapNomal.BOMB = res.result.productsMap.BOMB;
                    _productsMapNomal.TIME_EXTENDER = res.result.productsMap.TIME_EXTENDER;
                    _productsMapNomal.EASY_MODE = res.result.productsMap.EASY_MODE;
                    _productsMapNomal.EASY_COMBO = res.result.productsMap.EASY_COMBO;
                    _productsMapNomal.SP = res.result.productsMap.SP;
                    _productsMapNomal.BOOSTER = res.result.productsMap.BOOSTER;
                    _productsMapNomal.HINT = res.result.productsMap.HINT;
                    _productsMapNomal.HAMMER = res.result.productsMap.HAMMER;
                    _productsMapNomal.SHUFFLE = res.result.productsMap.SHUFFLE;
                    _productsMapNomal.HYPNOSIS_ITEM = res.result.productsMap.HYPNOSIS_ITEM;
                    _productsMapNomal.FROZEN_MAGIC_ITEM = res.result.productsMap.FROZEN_MAGIC_ITEM;
                    _productsMapNomal.PURIFICATION_ITEM = res.result.productsMap.PURIFICATION_ITEM;

                    if (onProductNomalResult != null ){
                        onProductNomalResult(_productsMapNomal);
                    }
                }
            }
        }



        /// <summary>
        /// Requests currency, suit and gift products; callback goes into the shared _callback slot.
        /// </summary>
        public void reqShopList(__callback callback = null) {
            _callback = callback;
            Http http = new Http();
            http.send("shop/normal", "get", _onResponseShopList);
        }

        /// <summary>
        /// On success fills COIN, DIAMOND, HEART, SUIT and GIFT, leaving other map entries as they
        /// were, then notifies onProductNomalResult before the stored callback.
        /// </summary>
        void _onResponseShopList(Response res) {
            if (res.code == (int)Http.HTTP_STATUS.OK) {
                if (res.msg == "SUCCESS") {
                    _productsMapNomal.COIN				= res.result.productsMap.COIN;			//coin 구매
                    _productsMapNomal.DIAMOND			= res.result.productsMap.DIAMOND;		//diamond 구매
                    _productsMapNomal.HEART				= res.result.productsMap.HEART;			//heart 구매
                    _productsMapNomal.SUIT				= res.result.productsMap.SUIT;			//suit 구매
                    // Gift products come from a separate field of the result, not from
                    // productsMap.
                    _productsMapNomal.GIFT              = res.result.giftProducts;

                    if (onProductNomalResult != null ){
                        onProductNomalResult(_productsMapNomal);
                    }

                    if (_callback != null) {
                        _callback();
                    }
                }
            }
        }

        // 상점 리스트.
        public void reqShopItemList(__callback callback = null) {
            reqShopItemList("shop/product/item2", callback);
        }

        /// <summary>
        /// Sends a GET to the given endpoint; the response rebuilds productList.
        /// </summary>
        public void  reqShopItemList(string strApiName, __callback callback = null) {
            _callback = callback;
            Http http = new Http();
            http.send (strApiName, "get", _onLoadShopItemList);
        }

        /// <summary>
        /// The response replaces _specialSale and updates SaleTime and ServerTime.
        /// </summary>
        public void  reqShopSpecialItemList(string strApiName, __callback callback = null) {
            _callback = callback;
            Http http = new Http();
            http.send(strApiName, "get", _onLoadShopSpecialItemList);
        }

        /// <summary>
        /// Handles the response without a code or msg check; the list is cleared and refilled in
        /// place, skipping null entries.
        /// </summary>
        void _onLoadShopSpecialItemList(Response res) {
            if (_specialSale == null) {
                _specialSale = new List<STSpecialSale>();
            }
            _specialSale.Clear();

            STSpecialSale[] aSale = res.result.specialSales;
            for (int i = 0; i < aSale.Length; i++) {
                if (aSale[i] != null) {
                    _specialSale.Add(aSale[i]);
                }
            }

            // A negative end time is stored as 0; e.g. -1 becomes 0 while 3600 is kept.
            if (0 <= res.result.dailyShopEndDtm) {
                SaleTime = res.result.dailyShopEndDtm;
            } else {
                SaleTime = 0;
            }

            // ServerTime comes from the same response as SaleTime, so the two can be compared
            // directly.
            ServerTime = res.lastUpdateDtm;

            if (_callback != null) {
                _callback();
            }
        }

        /// <summary>
        /// Replaces the first sale whose product id matches; if none matches, the list is
        /// unchanged. Needs a prior special-sale load, since _specialSale starts null.
        /// </summary>
        public void ResetSpecialItem(STSpecialSale sale) {
            for (int i = 0; i < _specialSale.Count; i++) {
                STSpecialSale temp = _specialSale[i];
                if (sale.product.productId == temp.product.productId) {
                    _specialSale[i] = sale;
                    break;
                }
            }
        }

        /// <summary>
        /// Same steps as the special-sale handler, for products: no status check, in-place refill
        /// with non-null entries, then SaleTime and ServerTime.
        /// </summary>
        void _onLoadShopItemList(Response res) {
            if (_productList == null) {
                _productList = new List<STProduct>();
            }
            _productList.Clear();

            STProduct[] aProduct = res.result.products;
            for (int i = 0; i < aProduct.Length; i++) {
                if (aProduct[i] != null) {
                    _productList.Add(aProduct[i]);
                }
            }

            if(0 <= res.result.dailyShopEndDtm) {
                SaleTime = res.result.dailyShopEndDtm;
            }
            else {
                SaleTime = 0;
            }

            ServerTime = res.lastUpdateDtm;

            if (_callback != null) {
                _callback();
            }
        }

        public long ServerTime { get; set; }
        public long SaleTime { get; set; }

        /// <summary>
        /// Clears and refills the existing list, so references taken earlier from
        /// timeExtendProductList see the new items; null array entries are copied too.
        /// </summary>
        public void SetTimeExtendedProductInfo(STProduct[] ListTimeExtend) {
            if (_timeExtendProductList == null) {
                _timeExtendProductList = new List<STProduct>();
            }
            _timeExtendProductList.Clear();

            for (int i = 0; i < ListTimeExtend.Length; i++) {
                _timeExtendProductList.Add(ListTimeExtend[i]);
            }
        }

        /// <summary>
        /// Same refill as the time-extend setter, for turn-extend products.
        /// </summary>
        public void SetTurnExtendedProductInfo(STProduct[] ListTurnExtend) {
            if (_turnExtendProductList == null) {
                _turnExtendProductList = new List<STProduct>();
            }
            _turnExtendProductList.Clear();

            for (int i = 0; i < ListTurnExtend.Length; i++) {
                _turnExtendProductList.Add(ListTurnExtend[i]);
            }
        }



        /// <summary>
        /// Same refill pattern; GetCharacterShopProductInfo searches this list.
        /// </summary>
        public void SetCharacterShopProductInfo(STProduct[] ListProduct) {
            if (_characterShopProductList == null) {
                _characterShopProductList = new List<STProduct>();
            }
            _characterShopProductList.Clear();

            for (int i = 0; i < ListProduct.Length; i++) {
                _characterShopProductList.Add(ListProduct[i]);
            }
        }



        const int ITEM_COUNT = 4;

        #region TAKE_MATERIAL
        /// <summary>
        /// Requests grade materials; the result feeds gradeMaterials and getSuitNumber.
        /// </summary>
        public void getProductsMapAwaken() {
            Http http = new Http();
            http.send ("character/grade/meta", "get", _onLoadProductsGradeMataComplete);
        }

        /// <summary>
        /// Stores the array only on an OK code with msg SUCCESS, then fires onProductAwakenResult.
        /// </summary>
        void _onLoadProductsGradeMataComplete(Response res) {
            if (res.code == (int)Http.HTTP_STATUS.OK) {
                if (res.msg == "SUCCESS") {

                    _gradeMaterials		= res.result.gradeMaterials;

                    if (onProductAwakenResult != null ){
                        onProductAwakenResult(_gradeMaterials);
                    }
                }
            }
        }
        #endregion //TAKE_MATERIAL 


        /// <summary>
        /// Logs the length of each item category that has been filled, skipping null ones.
        /// </summary>
        void _productsItemLog() {
            if (_productsMapNomal.BOMB != null) {
                MonoConsole.warnning("BOMB Length : ", _productsMapNomal.BOMB.Length);
            }
            if (_productsMapNomal.TIME_EXTENDER != null) {
                MonoConsole.warnning("TIME_EXTENDER Length : ", _productsMapNomal.TIME_EXTENDER.Length);
            }
            if (_productsMapNomal.EASY_MODE != null) {
                MonoConsole.warnning("EASY_MODE Length : ", _productsMapNomal.EASY_MODE.Length);
            }
            if (_productsMapNomal.EASY_COMBO != null) {
                MonoConsole.warnning("EASY_COMBO Length : ", _productsMapNomal.EASY_COMBO.Length);
            }
            if (_productsMapNomal.SP != null) {
                MonoConsole.warnning("SP Length : ", _productsMapNomal.SP.Length);
            }
            if (_productsMapNomal.BOOSTER != null) {
                MonoConsole.warnning("BOOSTER Length : ", _productsMapNomal.BOOSTER.Length);
            }
            if (_productsMapNomal.HINT != null) {
                MonoConsole.warnning("HINT Length : ", _productsMapNomal.HINT.Length);
            }
            if (_productsMapNomal.HAMMER != null) {
                MonoConsole.warnning("HAMMER Length : ", _productsMapNomal.HAMMER.Length);
            }
            if (_productsMapNomal.SHUFFLE != null) {
                MonoConsole.warnning("SHUFFLE Length : ", _productsMapNomal.SHUFFLE.Length);
            }
            if (_productsMapNomal.HYPNOSIS_ITEM != null) {
                MonoConsole.warnning("HYPNOSIS_ITEM Length : ", _productsMapNomal.HYPNOSIS_ITEM.Length);
            }
            if (_productsMapNomal.FROZEN_MAGIC_ITEM != null) {
                MonoConsole.warnning("FROZEN_MAGIC_ITEM Length : ", _productsMapNomal.FROZEN_MAGIC_ITEM.Length);
            }
            if (_productsMapNomal.PURIFICATION_ITEM != null) {
                MonoConsole.warnning("PURIFICATION_ITEM Length : ", _productsMapNomal.PURIFICATION_ITEM.Length);
            }
        }

        /// <summary>
        /// Logs the lengths of the currency and suit entries filled by the shop-list response.
        /// </summary>
        void _productsShopLog() {
            if (_productsMapNomal.DIAMOND != null) {
                MonoConsole.warnning("DIAMOND Length : ", _productsMapNomal.DIAMOND.Length);
            }
            if (_productsMapNomal.COIN != null) {
                MonoConsole.warnning("COIN Length : ", _productsMapNomal.COIN.Length);
            }
            if (_productsMapNomal.HEART != null) {
                MonoConsole.warnning("HEART Length : ", _productsMapNomal.HEART.Length);
            }
            if (_productsMapNomal.SUIT != null) {
                MonoConsole.warnning("SHUITE Length : ", _productsMapNomal.SUIT.Length);
            }
        }


        /// <summary>
        /// Returns the owned amount of the goods that grade requires, or 0 if the player owns none.
        /// E.g. if grade 2 requires type X and ownGoods is [{Y,5},{X,3}], the loop passes Y and
        /// returns 3. grade indexes _gradeMaterials, so the grade-material response must have
        /// arrived first.
        /// </summary>
        public int getSuitNumber(int grade) {
            int suit = 0;

            for (int i = 0; i < Player.instance.ownGoods.Length; i++) {
                if(_gradeMaterials[grade].requireGoods.goodsType == Player.instance.ownGoods[i].goodsType){
                    suit = Player.instance.ownGoods[i].amount;
                    break;
                }
                else
                {
                    suit = 0;
                }
            }

            return suit;
        }

        public STGradeMaterial[] gradeMaterials{
            get{
                return _gradeMaterials;
            }
        }

        /// <summary>
        /// Returns the first owned goods entry whose goodsType equals sPid, or null when none
        /// matches or ownGoods is null.
        /// </summary>
        public STGoodsList findOwnedItem(string sPid) {
            if (Player.instance.ownGoods == null) return null;

            for (int i = 0; i < Player.instance.ownGoods.Length; i++) {
                if (sPid == Player.instance.ownGoods[i].goodsType) {
                    return Player.instance.ownGoods[i];
                }
            }
            return null;
        }


        /// <summary>
        /// Keeps the caller's list by reference for the popup to read through rewardList, then
        /// opens the present window with title, desc and state.
        /// </summary>
        public void showRewardPop( string title, string desc, int state, List<STGoodsList> list , bool immediately) {
            _rewardList = list;

            WindowParam param = new WindowParam ();
            param ["title"] = title;
            param ["desc"] = desc;
            param ["state"] = state;
            param.onClose = _onCloseRewardPop;
            param.aniType = WindowAniType.POP;

            WindowsManager.instance.show<PresentWindow>("ui/ui_presentWindow", param, immediately);
        }

        /// <summary>
        /// Clear empties the same list object the caller passed to showRewardPop, not a copy,
        /// before the reference is dropped.
        /// </summary>
        void _onCloseRewardPop(BaseModel m) {
            if(_rewardList != null) {
                _rewardList.Clear();
                _rewardList = null;
            }
        }

        /// <summary>
        /// Maps a purchase method to its localized label; values outside the five handled cases
        /// give an empty string.
        /// </summary>
        public string GetLanguageByPurchaseMethod(int pMethod)
        {
            switch (pMethod)
            {
                case (int)Http.PURCHASE_METHODS.NONE:
                    {
                        return Languages.instance.find("PURCHASE_METHOD_NONE");
                    }
                case (int)Http.PURCHASE_METHODS.IAP:
                    {
                        return Languages.instance.find("PURCHASE_METHOD_IAP");
                    }
                case (int)Http.PURCHASE_METHODS.DIAMOND:
                    {
                        return Languages.instance.find("PURCHASE_METHOD_DIAMOND");
                    }
                case (int)Http.PURCHASE_METHODS.COIN:
                    {
                        return Languages.instance.find("PURCHASE_METHOD_COIN");
                    }
                case (int)Http.PURCHASE_METHODS.STAR:
                    {
                        return Languages.instance.find("PURCHASE_METHOD_STAR");
                    }
            }

            return string.Empty;
        }

        /// <summary>
        /// IAP builds the sprite name from the lowercased currency code, e.g. "USD" gives
        /// "crs_usd", and gives an empty name when no currency is passed. NONE gives an empty name,
        /// and unknown methods fall back to the COIN sprite.
        /// </summary>
        public string GetSpriteNameByPurchaseMethod(int nMethod, string strCurrency = "")
        {
            string strFileName = string.Empty;
            switch (nMethod)
            {
                case (int)Http.PURCHASE_METHODS.NONE:
                    break;
                case (int)Http.PURCHASE_METHODS.IAP:
                    {
                        if (!string.IsNullOrEmpty(strCurrency))
                        {
                            strFileName = "crs_" + strCurrency.ToLower();
                        }
                    }
                    break;
                case (int)Http.PURCHASE_METHODS.DIAMOND:
                    {
                        strFileName = "ic_item_14";
                    }
                    break;
                case (int)Http.PURCHASE_METHODS.COIN:
                    {
                        strFileName = "ic_item_13";
                    }
                    break;
                case (int)Http.PURCHASE_METHODS.STAR:
                    {
                        strFileName = "ic_item_23";
                    }
                    break;
                default:
                    {
                        strFileName = "ic_item_13";
                    }
                    break;
            }

            return strFileName;
        }

        /// <summary>
        /// Finds the first character-shop product whose goodsType matches the code for eType, or
        /// null. Requires SetCharacterShopProductInfo to have run, since the list starts null.
        /// </summary>
        public STProduct GetCharacterShopProductInfo(CharacterShopProductType eType)
        {
            string strItemType = _getItemType(eType);
            for (int i = 0; i < _characterShopProductList.Count; ++i)
            {
                if (_characterShopProductList[i].goodsType == strItemType)
                    return _characterShopProductList[i];
            }

            return null;
        }

        /// <summary>
        /// Maps each character-shop product type to its item code; an unmapped type logs an error
        /// and yields an empty string.
        /// </summary>
        static string _getItemType(CharacterShopProductType eType)
        {
            switch(eType)
            {
                case CharacterShopProductType.CharacterShop_NormalGacha:
                    return "IT8001";
                case CharacterShopProductType.CharacterShop_PremiumGacha:
                    return "IT8002";
                case CharacterShopProductType.CharacterShop_Upgrade:
                    return "IT8004";
                case CharacterShopProductType.CharacterShop_SkillChange:
                    return "IT8008";
                case CharacterShopProductType.CharacterShop_Parts:
                    return "IT8022";
            }

            MonoConsole.error("productInfo invaild type");
            return string.Empty;
        }

        /// <summary>
        /// Item-table rows whose loading column parses to a positive integer, built on first use.
        /// </summary>
        List<CSVRow> _listLoadItem = new List<CSVRow>();
        void InitListLoadItem()
        {
            // With this Count guard, the scan runs once when any row qualifies, but repeats on
            // every call when none does.
            if (_listLoadItem.Count != 0)
                return;

            for (int k = 0; k < csvItem.list.Count; ++k)
            {
                CSVRow row = csvItem.list[k];
                // E.g. a loading value of "3" is kept, while "0", "-2", "abc" and empty are
                // skipped.
                string strLoadingData = row["loading"];
                if (string.IsNullOrEmpty(strLoadingData))
                    continue;

                int nLoadingInfo = -1;
                if (!int.TryParse(strLoadingData, out nLoadingInfo))
                    continue;

                if (nLoadingInfo <= 0)
                    continue;

                _listLoadItem.Add(row);
            }
        }

        public int LoadingListCnt
        {
            get {
                InitListLoadItem();
                return _listLoadItem.Count;
            }
        }

        /// <summary>
        /// nIdx must be in 0..LoadingListCnt-1; the list indexer throws otherwise.
        /// </summary>
        public CSVRow GetLoadingList(int nIdx)
        {
            InitListLoadItem();
            return _listLoadItem[nIdx];
        }

        /// <summary>
        /// Builds a sprite name from the grade, e.g. 3 gives "profile_frame_grade_3".
        /// </summary>
        public string GetProfileFrame(int nGrade)
        {
            return "profile_frame_grade_" + nGrade;
        }

        public string GetLeagueGradeBadge(int nGrade)
        {
            return "ic_league_grade_" + nGrade;
        }
	}
}
