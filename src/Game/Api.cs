/*
 * Converts server product records (Api.STProduct) into client Product objects and lays them out in
 * two-dimensional grids, one row per item kind. Each adapter method fills a Product[,] supplied by
 * the caller, one cell at a time through adapterProductData, and returns that same array. The
 * caller therefore sizes the grid and decides whether it is reused.
 */
using System.Collections.Generic;


namespace Game
{
	public class Product
	{
		public int		m_Index;
        public string Value;

        public string productId;
        public int purchaseMethod;
        public int shopType;
        public float price;
        public float discountedPrice;
        public int bonusRate;
        public int bonusAmount;
        public string iapProductId;
        public int amount;
        public int totalGoodsAmount;
        public string displayName;
        public string imgCode;
        public int luckBonusRate;
        public int luckBonusAmount;
	}

	public class ShopReceive
	{
		public int index{get;set;}
		public string btnType{get;set;}
		public string productId{get;set;}
		public string productName{get;set;}
		public int total{get;set;}		
	}

	public class ReadyProduct
	{
		public List<Product> shuffle;        
		public List<Product> hint;
		public List<Product> blind;
		public List<Product> hammer;
	}

	public class ProductDataUtil
	{		
		/// <summary>
		/// Copies only productId, purchaseMethod, shopType, price, discountedPrice, bonusAmount,
		/// iapProductId, amount and the two luck-bonus fields. Every other Product field, such as
		/// m_Index, displayName or bonusRate, keeps its default of 0 or null.
		/// </summary>
		public static Product adapterProductData(Api.STProduct stProductsMap)
		{			
			return new Product(){
				productId = stProductsMap.productId,
                purchaseMethod = stProductsMap.purchaseMethod,
                shopType = stProductsMap.shopType,
                price = stProductsMap.price,
                discountedPrice = stProductsMap.discountedPrice,
                bonusAmount= stProductsMap.bonusAmount,
                iapProductId= stProductsMap.iapProductId,
                amount= stProductsMap.amount,
                luckBonusRate= stProductsMap.luckBonusRate,
                luckBonusAmount= stProductsMap.luckBonusAmount
			};
		}		

		/// <summary>
		/// The rows are fixed: 0 is HAMMER, 1 is HINT, 2 is SHUFFLE and 3 is BOMB, and column i
		/// holds the i-th product of that list. clientMap needs at least 4 rows and as many columns
		/// as the longest list, or the write throws IndexOutOfRangeException. Cells beyond a
		/// shorter list keep whatever they held before; for example, a HINT list of length 2 fills
		/// only [1,0] and [1,1].
		/// </summary>
		public static Product[,] adapterBasicProduct(Product[,] clientMap,Api.STProductsMap apiMap)
		{			
			for(int i = 0 ; i <apiMap.HAMMER.Length;++i){
				clientMap[0,i] = adapterProductData(apiMap.HAMMER[i]);
			}
			for(int i = 0 ; i <apiMap.HINT.Length;++i){
				clientMap[1,i] = adapterProductData(apiMap.HINT[i]);
			}
			for(int i = 0 ; i <apiMap.SHUFFLE.Length;++i){
				clientMap[2,i] = adapterProductData(apiMap.SHUFFLE[i]);
			}
			for(int i = 0 ; i <apiMap.BOMB.Length;++i){
				clientMap[3,i] = adapterProductData(apiMap.BOMB[i]);
			}
			
			return clientMap;
		}

		/// <summary>
		/// Uses the same layout for PvP items: row 0 is BOMB, 1 is HYPNOSIS_ITEM, 2 is
		/// FROZEN_MAGIC_ITEM and 3 is PURIFICATION_ITEM.
		/// </summary>
		public static Product[,] adapterPVPProduct(Product[,] clientMap,Api.STProductsMap apiMap)
		{					
			for(int i = 0 ; i <apiMap.BOMB.Length;++i){
				clientMap[0,i] = adapterProductData(apiMap.BOMB[i]);
			}
			for(int i = 0 ; i <apiMap.HYPNOSIS_ITEM.Length;++i){
				clientMap[1,i] = adapterProductData(apiMap.HYPNOSIS_ITEM[i]);
			}
			for(int i = 0 ; i <apiMap.FROZEN_MAGIC_ITEM.Length;++i){
				clientMap[2,i] = adapterProductData(apiMap.FROZEN_MAGIC_ITEM[i]);
			}
			for(int i = 0 ; i <apiMap.PURIFICATION_ITEM.Length;++i){
				clientMap[3,i] = adapterProductData(apiMap.PURIFICATION_ITEM[i]);
			}
			return clientMap;
		}

		/// <summary>
		/// Unlike the other two adapters, this one needs five rows: 0 is EASY_MODE, 1 is
		/// TIME_EXTENDER, 2 is BOOSTER, 3 is EASY_COMBO and 4 is SP.
		/// </summary>
		public static Product[,] adapterEquipProduct(Product[,] clientMap,Api.STProductsMap apiMap)
		{			            
			for(int i = 0 ; i <apiMap.EASY_MODE.Length;++i){
				clientMap[0,i] = adapterProductData(apiMap.EASY_MODE[i]);
			}
			for(int i = 0 ; i <apiMap.TIME_EXTENDER.Length;++i){
				clientMap[1,i] = adapterProductData(apiMap.TIME_EXTENDER[i]);
			}
			for(int i = 0 ; i <apiMap.BOOSTER.Length;++i){
				clientMap[2,i] = adapterProductData(apiMap.BOOSTER[i]);
			}
			for(int i = 0 ; i <apiMap.EASY_COMBO.Length;++i){
				clientMap[3,i] = adapterProductData(apiMap.EASY_COMBO[i]);
			}
            for (int i = 0; i < apiMap.SP.Length; ++i)
            {
                clientMap[4, i] = adapterProductData(apiMap.SP[i]);
            }
			return clientMap;
		}
	}
}
