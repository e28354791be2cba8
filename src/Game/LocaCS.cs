/*
 * Holds string constants whose values equal their own names, so code refers to sprite part keys
 * through a compiled name instead of a literal; a misspelt name fails to build rather than failing
 * at run time.
 */
namespace Game
{
	/// <summary>
	/// The names of the tile sprites' parts. Each key stands for itself.
	/// </summary>
	public static class LocaCS
	{
		/// <summary>
		/// The keys differ by underscore count: _ is one underscore and ___ is three, and the two
		/// are distinct keys.
		/// </summary>
		public const string _ = "_";
		public const string ___ = "___";
		public const string back = "back";
		public const string block_key1 = "block_key1";
		public const string block_key2 = "block_key2";
		public const string block_key3 = "block_key3";
		public const string electro = "electro";
		public const string ghost01 = "ghost01";
		public const string ghost02 = "ghost02";
		public const string ghost03 = "ghost03";
		public const string gold = "gold";
		public const string goldenkey = "goldenkey";
		/// <summary>
		/// ingame_block_ and ingame_block___ likewise differ only in trailing underscores, which
		/// are part of the key.
		/// </summary>
		public const string ingame_block_ = "ingame_block_";
		public const string ingame_block___ = "ingame_block___";
		public const string ingame_block_char__ = "ingame_block_char__";
		public const string key1 = "key1";
		public const string key2 = "key2";
		public const string key3 = "key3";
		public const string number___ = "number___";
		public const string numberback___ = "numberback___";
		public const string order___ = "order___";
		public const string question = "question";
		public const string rope01 = "rope01";
		public const string rope02 = "rope02";
		public const string rope03 = "rope03";
		public const string skill1 = "skill1";
		public const string skill2 = "skill2";
		public const string turn = "turn";
		public const string x = "x";
	}
}
