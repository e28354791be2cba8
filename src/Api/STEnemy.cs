/*
 * Describes a monster by id, name, hp, speed, EnemyType, AttackType, attack value and an
 * immediate-spawn flag. ToString prints every field as label(value) in a single bracketed line.
 */
using System.Text;

namespace Api {
	public class STEnemy : Evrera.Net.IModel {
		public STEnemy() {}
		/** 몬스터 ID */
		public int id { get; set; }					
		/** 몬스터 이름 */
		public string name { get; set; }			
		/** 몬스터 체력 */
		public int hp { get; set; }					
		/** 몬스터 이속 */
		public int speed { get; set; }				
		/** 몬스터 타입*/
		public EnemyType type { get; set; }			
		/** 몬스터 공격 타입 */
		public AttackType attackType { get; set; }	
		/** 몬스터 공격력 */
		public int attackValue { get; set; }		
		/** 몬스터 즉시 스폰 여부 */
		public bool immediatelySpawn { get; set; }	
		
		/// <summary>
		/// For example, id 7, name "Slime" and hp 100 give "[&lt;Enemy(7)&gt; Name(Slime) hp(100)
		/// ..." and the output ends with ")])". A null name adds nothing, because
		/// StringBuilder.Append skips a null string.
		/// </summary>
		public override string ToString () {
			StringBuilder sb = new StringBuilder ();
			sb.Append ("[<Enemy(");
			sb.Append (id.ToString ());
			sb.Append (")> Name(");
			sb.Append (name);
			sb.Append (") hp(");
			sb.Append (hp.ToString ());
			sb.Append (") speed(");
			sb.Append (speed.ToString ());
			sb.Append (") type(");
			sb.Append (type.ToString ());
			sb.Append (") attackType(");
			sb.Append (attackType.ToString ());
			sb.Append (") attackValue(");
			sb.Append (attackValue.ToString ());
			sb.Append (") immediatelySpawn(");
			sb.Append (immediatelySpawn.ToString ());
			sb.Append (")])");
			return sb.ToString ();
		}
	}
}
