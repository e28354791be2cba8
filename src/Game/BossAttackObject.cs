using UnityEngine;

namespace Game
{
	/// <summary>
	/// One pooled attack effect that flies from a removed pair to the boss. It carries the damage
	/// that it deals on landing and whose attack it is.
	/// </summary>
	public class BossAttackObject : MonoBehaviour
	{
		public int Damage;
		public bool OwnerIsMine;
	}
}
