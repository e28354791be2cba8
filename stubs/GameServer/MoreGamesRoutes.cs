// Stands in for the platform's cross-promotion service that PMManager.ReqMoreGames asks for the
// more-games list (GameConfig.moreGamesUrl, by default this path of the game server): it answers
// { result, content_list } from its own small list, without the game that asks (app_id).
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer {
	public partial class Server {
		public const string MORE_GAMES = ":more_Web/index";

		private static readonly string[][] _moreGamesList = {
			new[] { "101" , "Block Garden" , "example.blockgarden" },
			new[] { "102" , "Star Tiles" , "example.startiles" },
			new[] { "103" , "Puzzle Train" , "example.puzzletrain" },
		};

		private static JObject _moreGames( NameValueCollection query ) {
			JArray list = new JArray( _moreGamesList.Where( g => g[ 0 ] != query[ "app_id" ] ).Select( ( g , i ) => new JObject {
				{ "app_id" , int.Parse( g[ 0 ] ) },
				{ "material_id" , i + 1 },
				{ "material_type" , query[ "adset_type" ] ?? "MC" },
				{ "material_name" , g[ 1 ] },
				{ "link_text" , g[ 1 ] },
				{ "link_url_aos" , "market://details?id=" + g[ 2 ] },
				{ "link_url_ios" , "itms-apps://" + g[ 2 ] },
				{ "thumbnail_url" , "" },
				{ "icon_url" , "" },
			} ) );
			return new JObject { { "result" , new JObject { { "rt" , "0" } , { "detail" , "SUCCESS" } } } , { "content_list" , list } };
		}
	}
}
