/*
 * Wraps one STEnemy with a spawn count, a spawn time and float scale factors for hp, attack and
 * speed.
 */
using System.Text;

namespace Api {
	public class STEnemyMeta : Evrera.Net.IModel {
		public STEnemyMeta() {}

		public STEnemy enemy { get; set; }
		public int spawnCount { get; set; }
		public int spawnTime { get; set; }
		public float hpScale { get; set; }
		public float attackScale { get; set; }
		public float speedScale { get; set; }

		/// <summary>
		/// Puts the enemy's own ToString output inside this one, so enemy must be non-null here.
		/// Floats print in the current culture; hpScale 1.5 gives hpScale(1.5) where the decimal
		/// separator is a dot.
		/// </summary>
		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			sb.Append("[<EnemyMeta> ");
			sb.Append(enemy.ToString());
			sb.Append(", spawnCount(");
			sb.Append(spawnCount.ToString());
			sb.Append(") spawnTime(");
			sb.Append(spawnTime.ToString());
			sb.Append(") hpScale(");
			sb.Append(hpScale.ToString());
			sb.Append(") attackScale(");
			sb.Append(attackScale.ToString());
			sb.Append(") speedScale(");
			sb.Append(speedScale.ToString());
			sb.Append(")]");
			return sb.ToString();
		}
	}
}
