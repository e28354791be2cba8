/*
 * Pairs a BossSkill value with an int skillInterval, both as public fields.
 */
namespace Api {
	public class STBossSkillMeta : Evrera.Net.IModel {
		public BossSkill bossSkill;
		public int skillInterval;
	}
}
