// Part of the stand-in for the game's server: the shop routes. Products come from the game's product
// table (State.products); a purchase takes its price in the goods that the product is paid with.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer {
	public partial class Server {
		// Daily deals: one of each a day, besides the product table.
		private static readonly Product[] _deals = {
			new Product { productId = "DD0001" , name = "Daily Hint x5" , goodsType = "IT0001" , amount = 5 , price = 500 , purchaseMethod = State.BY_COIN },
			new Product { productId = "DD0002" , name = "Daily Coin x3000" , goodsType = State.COIN , amount = 3000 , price = 20 , purchaseMethod = State.BY_DIAMOND },
		};

		// Packages: each once per user, several goods in one.
		private static readonly Product[] _packages = {
			new Product { productId = "SP0001" , name = "Starter Package" , goodsType = State.COIN , amount = 3000 , price = 30 , purchaseMethod = State.BY_DIAMOND ,
				bundle = new[] { new Goods( State.COIN , 3000 ) , new Goods( "IT0001" , 3 ) , new Goods( "IT0002" , 3 ) } },
			new Product { productId = "SP0002" , name = "Item Package" , goodsType = "IT1004" , amount = 3 , price = 5000 , purchaseMethod = State.BY_COIN ,
				bundle = new[] { new Goods( "IT1004" , 3 ) , new Goods( "IT1002" , 3 ) } },
		};

		// Bundles offered after a failed stage (crmItem), each bought once: one for coins, one in the store.
		private static readonly Product[] _crms = {
			new Product { productId = "PCRM1" , name = "Retry Bundle" , goodsType = "IT1004" , amount = 3 , price = 1000 , purchaseMethod = State.BY_COIN ,
				bundle = new[] { new Goods( "IT1004" , 3 ) , new Goods( "IT0001" , 3 ) } },
			new Product { productId = "PCRM2" , name = "Retry Bundle Plus" , goodsType = State.DIAMOND , amount = 20 , price = 1.99f , purchaseMethod = State.IAP , currency = "USD" ,
				bundle = new[] { new Goods( State.DIAMOND , 20 ) , new Goods( "IT1004" , 5 ) } },
		};

		// The limited sale of the store (the special store shop's one product), priced in won and in dollars.
		private static readonly Product _limitedSale = new Product { productId = "LS0001" , name = "Limited Diamonds x100" , goodsType = State.DIAMOND , amount = 100 , price = 9.99f , purchaseMethod = State.IAP , currency = "USD" };
		private const int LIMITED_SALE_WON = 11000;

		// Summons of the character shop, told apart by their goods: IT8001 the normal, IT8002 the premium summon.
		private static readonly Product[] _spins = {
			new Product { productId = "CS0001" , name = "Summon" , goodsType = "IT8001" , amount = 1 , price = 1000 , purchaseMethod = State.BY_COIN },
			new Product { productId = "CS0002" , name = "Premium Summon" , goodsType = "IT8002" , amount = 1 , price = 30 , purchaseMethod = State.BY_DIAMOND },
			new Product { productId = "CS0003" , name = "Parts Summon" , goodsType = "IT8022" , amount = 1 , price = 10 , purchaseMethod = State.BY_DIAMOND },
		};

		// Parts (profile skins), each sold for some days of use, and couple rings.
		private static readonly Product[] _parts = {
			new Product { productId = "PT0001" , name = "Hat" , goodsType = "PART_1" , amount = 1 , price = 2000 , purchaseMethod = State.BY_COIN , expireDay = 7 },
			new Product { productId = "PT0002" , name = "Glasses" , goodsType = "PART_2" , amount = 1 , price = 20 , purchaseMethod = State.BY_DIAMOND , expireDay = 30 },
			new Product { productId = "PT0003" , name = "Hat" , goodsType = "PART_1" , amount = 1 , price = 20 , purchaseMethod = State.BY_DIAMOND , expireDay = 30 },
		};

		private static readonly Product[] _luxury = {
			new Product { productId = "LX0001" , name = "Silver Ring" , goodsType = "RING_1" , amount = 1 , price = 50 , purchaseMethod = State.BY_DIAMOND },
			new Product { productId = "LX0002" , name = "Gold Ring" , goodsType = "RING_2" , amount = 1 , price = 100 , purchaseMethod = State.BY_DIAMOND },
		};

		// The couple rings: days a ring lasts, free posts and co-op plays that it gives.
		private static readonly object[] _ringMetas = {
			new { ring = 1 , ringId = "RING_1" , expireDays = 30 , freePostSendCount = 3 , freeCooperationPlay = 3 },
			new { ring = 2 , ringId = "RING_2" , expireDays = 90 , freePostSendCount = 5 , freeCooperationPlay = 5 },
		};

		private void _addShopRoutes( ) {
			on( "shop/normal" , req => new {
				productsMap = new {
					COIN = _products( State.COIN ),
					DIAMOND = _products( State.DIAMOND ),
					HEART = _products( State.HEART ),
					SUIT = _shape( _parts ),
				},
				products = _shape( state.products ),
				giftProducts = _shape( state.products.Where( p => State.IAP != p.purchaseMethod ) ),
				specialSales = _sales( _packages , "package:" ),
				limitedSales = _limitedSales( ),
				dailyShopEndDtm = _endOfDay( ),
			} );

			on( "shop/product/item2" , req => new {
				products = _shape( state.products.Where( p => p.goodsType.StartsWith( "IT0" ) || p.goodsType.StartsWith( "IT1" ) || p.goodsType.StartsWith( "IT3" ) ) ),
				dailyShopEndDtm = _endOfDay( ),
			} );

			// The items' products by kind, as ProductInspector fills its products map.
			on( "shop/product/item" , req => new {
				productsMap = new {
					HINT = _products( "IT0001" ),
					SHUFFLE = _products( "IT0002" ),
					HAMMER = _products( "IT0003" ),
					EASY_COMBO = _products( "IT1002" ),
					EASY_MODE = _products( "IT1003" ),
					TIME_EXTENDER = _products( "IT1004" ),
					BOOSTER = _products( "IT1005" ),
				},
			} );

			on( "shop/product/daily" , req => new { specialSales = _sales( _deals , "deal@" + State.today( ) + ":" ) , dailyShopEndDtm = _endOfDay( ) } );
			on( "shop/special" , req => new { specialSales = _sales( _packages , "package:" ) , limitedSales = _limitedSales( ) , dailyShopEndDtm = _endOfDay( ) } );
			on( "shop/product/luxury" , req => new { products = _shape( _luxury ) , ringMetas = _ringMetas } );

			// The products of one part (partCode), or of all parts.
			on( "shop/part" , req => new {
				products = _shape( _parts.Where( p => !req.has( "partCode" ) || p.goodsType == "PART_" + req.num( "partCode" ) ) ),
				ownParts = _ownParts( ),
			} );

			on( "shop/purchase" , req => {
				Product p = _product( req.str( "productId" ) );
				int count = Math.Max( 1 , req.num( "amount" , 1 ) );
				string once = _deals.Contains( p ) ? "deal@" + State.today( ) + ":" + p.productId : _packages.Contains( p ) ? "package:" + p.productId
					: _crms.Contains( p ) ? "crm:" + p.productId : null;
				if ( null != once && state.rewarded.Contains( once ) ) {
					throw new ApiError( ErrorCode.ALREADY_PURCHASED );
				}
				_pay( p , count );
				if ( null != once ) {
					state.rewarded.Add( once );
				}
				Goods[] got = ( p.bundle ?? new[] { new Goods( p.goodsType , p.amount ) } ).Select( g => new Goods( g.goodsType , g.amount * count ) ).ToArray( );
				foreach ( Goods g in got ) {
					state.add( g.goodsType , g.amount );
				}
				state.countUp( "purchase" );
				return state.withUser( new Dictionary<string , object> {
					{ "purchaseResults" , got.Select( g => new { goodsType = g.goodsType , amount = g.amount , productId = p.productId } ).ToArray( ) },
					{ "ownParts" , _ownParts( ) },
				} );
			} );

			on( "shop/purchase/gift" , req => {
				Product p = _product( req.str( "productId" ) );
				if ( null == state.friends.FirstOrDefault( f => f.mid == req.str( "friendMid" ) ) ) {
					throw new ApiError( ErrorCode.NO_SUCH_USER );
				}
				_pay( p , 1 );
				state.countUp( "gift" );
				return state.withUser( );
			} );

			on( "shop/iap/receipt" , req => {
				Product p = _product( req.str( "productId" ) );
				if ( string.IsNullOrEmpty( req.str( "signature" ) ) ) {
					throw new ApiError( ErrorCode.PAYMENT_INVALID_RECEIPT );
				}
				string payId = state.next( "PAY" );
				state.add( p.goodsType , p.amount );
				state.countUp( "iap" , ( int )Math.Round( p.price ) );
				return state.withUser( new Dictionary<string , object> {
					{ "payStatus" , "VERIFIED" },
					{ "payId" , payId },
					{ "transactionId" , payId },
					{ "iapBuyAmount" , state.total( "iap" ) },
				} );
			} );

			on( "shop/character/spin" , req => state.characterTables( new Dictionary<string , object> { { "products" , _shape( _spins ) } } ) );

			on( "character/spin" , req => {
				bool premium = req.flag( "premiumSpin" ) || req.flag( "premium" );
				if ( !req.flag( "tutorial" ) ) {
					if ( premium && 0 < state.amount( State.SUMMON_COUPON ) ) {
						state.spend( State.SUMMON_COUPON , 1 );
					}
					else {
						_pay( _spins[ premium ? 1 : 0 ] , 1 );
					}
				}
				Func<string , string>[] draws = _draws( premium ? PREMIUM_DRAW : NORMAL_DRAW );
				int character = int.Parse( draws[ _pick( draws.Select( d => ( int )( _rate( d ) * 100 ) ).ToArray( ) ) ]( "code" ).Substring( "CHARACTER_".Length ) );
				state.addCharacter( character , 1 );
				state.countUp( "spin" );
				return state.characterTables( state.withUser( new Dictionary<string , object> {
					{ "spinCharacters" , new[] { state.userCharacter( character , 1 ) } },
				} ) );
			} );

			on( "shop/product/itemSpin" , req => new { itemSpinPrize = state.prizes( _timePrizes ) } );

			on( "shop/item/spin" , req => {
				if ( State.now( ) < state.nextFreeItemSpinAt ) {
					throw new ApiError( ErrorCode.NO_REWARD_EXISTS );
				}
				Goods prize = _timePrizes[ _pick( _timeWeights ) ];
				state.add( prize.goodsType , prize.amount );
				state.nextFreeItemSpinAt = State.now( ) + State.TIME_REWARD_MS;
				return state.withUser( new Dictionary<string , object> { { "itemSpinPrize" , state.prizes( new[] { prize } ) } } );
			} );

			// One star reward for every STARS_PER_REWARD stars collected.
			on( "shop/item/spin2" , req => {
				if ( state.star < state.starRequireNum ) {
					throw new ApiError( ErrorCode.LACK_OF_STAR );
				}
				Goods prize = _timePrizes[ _pick( _timeWeights ) ];
				state.add( prize.goodsType , prize.amount );
				state.countUp( "starReward" );
				return state.withUser( new Dictionary<string , object> {
					{ "itemSpinPrize2" , state.prizes( new[] { prize } ) },
					{ "spinCharacters" , new object[ 0 ] },
				} );
			} );
		}

		private static readonly Goods[] _timePrizes = {
			new Goods( State.COIN , 300 ), new Goods( State.COIN , 1000 ), new Goods( "IT0001" , 1 ), new Goods( "IT0002" , 1 ),
			new Goods( "IT0003" , 1 ), new Goods( State.HEART , 1 ), new Goods( State.DIAMOND , 2 ),
		};

		// The chance of each of the time prizes in percent, as the odds window lists them.
		private static readonly int[] _timeWeights = { 30 , 10 , 15 , 15 , 15 , 10 , 5 };

		// The summons' groups of the draw table (table/drawchance.csv), whose rates the odds window lists.
		private const string NORMAL_DRAW = "nomal_draw";
		private const string PREMIUM_DRAW = "premium_draw";

		/// <summary>
		/// The rows of a group of the draw table.
		/// </summary>
		private static Func<string , string>[] _draws( string group ) {
			return State.rows( "drawchance" ).Where( cell => group == cell( "group" ) ).ToArray( );
		}

		/// <summary>
		/// A summon's weights by character key, as STProbData carries them.
		/// </summary>
		private static object _summonWeights( string summonType , string group ) {
			return new { characterSummonType = summonType , weightMap = _draws( group ).ToDictionary( d => d( "code" ) , _rate ) };
		}

		private static float _rate( Func<string , string> draw ) {
			return float.Parse( draw( "chance" ) , System.Globalization.CultureInfo.InvariantCulture );
		}

		/// <summary>
		/// An index drawn by the weights.
		/// </summary>
		private int _pick( int[] weights ) {
			int r = state.random( 0 , weights.Sum( ) );
			int i = 0;
			while ( weights[ i ] <= r ) {
				r -= weights[ i ];
				++i;
			}
			return i;
		}

		private Product _product( string productId ) {
			Product p = state.product( productId ) ?? _deals.Concat( _packages ).Concat( _spins ).Concat( _parts ).Concat( _luxury ).Concat( _crms ).FirstOrDefault( x => x.productId == productId );
			if ( null == p ) {
				throw new ApiError( ErrorCode.NO_SUCH_PRODUCT );
			}
			return p;
		}

		/// <summary>
		/// Takes the price in diamonds or coins; a store (IAP) product is not bought here.
		/// </summary>
		private void _pay( Product p , int count ) {
			int price = ( int )Math.Ceiling( p.price ) * count;
			switch ( p.purchaseMethod ) {
				case State.BY_DIAMOND:
					state.spend( State.DIAMOND , price );
					break;
				case State.BY_COIN:
					state.spend( State.COIN , price );
					break;
				default:
					throw new ApiError( ErrorCode.PURCHASE_NOT_AVAILABLE );
			}
		}

		/// <summary>
		/// The first failed story stage of the day offers one of the bundles not yet bought; else none.
		/// </summary>
		private object _crmOffer( bool cleared , int stageNum ) {
			if ( cleared || 10000 <= stageNum ) {
				return null;
			}
			state.countUp( "fail" );
			Product[] left = _crms.Where( p => !state.rewarded.Contains( "crm:" + p.productId ) ).ToArray( );
			return 1 != state.count( "fail" ) || 0 == left.Length ? null : _shape( new[] { left[ state.random( 0 , left.Length ) ] } )[ 0 ];
		}

		private object[] _products( string goodsType ) {
			return _shape( state.products.Where( p => p.goodsType == goodsType ) );
		}

		private object[] _shape( IEnumerable<Product> list ) {
			return list.Select( p => ( object )new {
				productId = p.productId,
				name = p.name,
				purchaseMethod = p.purchaseMethod,
				price = p.price,
				discountedPrice = p.price,
				currency = p.currency,
				iapProductId = State.IAP == p.purchaseMethod ? p.productId : null,
				goodsType = p.goodsType,
				amount = p.amount,
				totalGoodsAmount = p.amount,
				expireDay = p.expireDay,
				bundleGoods = state.shape( p.bundle ?? new[] { new Goods( p.goodsType , p.amount ) } ),
			} ).ToArray( );
		}

		/// <summary>
		/// Sales bought once: oneFirstLimit and unavailable once the user has bought it (key + productId).
		/// </summary>
		private object[] _sales( Product[] list , string key ) {
			return list.Select( p => ( object )new {
				product = _shape( new[] { p } )[ 0 ],
				unavailable = state.rewarded.Contains( key + p.productId ),
				oneFirstLimit = state.rewarded.Contains( key + p.productId ),
			} ).ToArray( );
		}

		/// <summary>
		/// The limited sales that come with the shop's sales: the limited sale with its sale prices.
		/// </summary>
		private object[] _limitedSales( ) {
			JObject sale = ( JObject )Json.from( _shape( new[] { _limitedSale } )[ 0 ] );
			sale[ "salePriceWon" ] = LIMITED_SALE_WON;
			sale[ "salePriceDollar" ] = _limitedSale.price;
			return new object[] { sale };
		}

		private object[] _ownParts( ) {
			return state.goods.Where( g => g.Key.StartsWith( "PART_" ) && 0 < g.Value )
				.Select( g => ( object )new { part = int.Parse( g.Key.Substring( 5 ) ) , endAt = 0L } ).ToArray( );
		}

		private static long _endOfDay( ) {
			return new DateTimeOffset( DateTime.UtcNow.Date.AddDays( 1 ) ).ToUnixTimeMilliseconds( );
		}
	}
}
