using UnityEngine;
using System.Collections.Generic;

namespace Game
{
	/// <summary>
	/// Holds the full-screen skill effects of the in-game UI (ingame/pref_UIEffect) by skill code
	/// and passes their "SkillEffectEvent" on as its own. A boss skill plays the effect of the
	/// player skill that it copies: the freeze attack the ice of SK100, the ink attack SK101.
	/// </summary>
	public class UIEffectManager : MonoDispatchObject
	{
		private const string SKILL_CODE_ICE = "SK100";
		private const string SKILL_CODE_INK = "SK101";

		private Dictionary<string, BaseUIEffectObject> m_effectList;

		public void ShowSkillEffectByCode(string _skillCode, List<Vector3> _endPosList = null)
		{
			BaseUIEffectObject effect = findEffect(_skillCode);
			if (null == effect)
			{
				// No effect for this code: the skill still starts and ends as if one had played.
				DispatchEvent(new SkillEffectEvent(SkillEffectEvent.SKILLEFFECTEVENT, _skillCode, 0f, SkillEffectEvent.EffectState.state_Start, this));
				return;
			}

			Vector3 endPos = Vector3.zero;
			if (null != _endPosList && 0 < _endPosList.Count)
			{
				endPos = _endPosList[0];
			}

			effect.Show(endPos);
		}

		public void StopSkillEffectByCode(string _skillCode)
		{
			BaseUIEffectObject effect = findEffect(_skillCode);
			if (null != effect)
			{
				effect.Stop();
			}
		}

		/// <summary>
		/// A repeated SK100 restarts the ice at once: it is reset without its end event.
		/// </summary>
		public void StopSkillEffectByCodeExceptionBySK100()
		{
			Skill003EffectObject effect = findEffect(SKILL_CODE_ICE) as Skill003EffectObject;
			if (null != effect)
			{
				effect.StopImmediatly();
			}
		}

		public void ShowBossSkillEffect(Api.BossSkill _skillCode, List<Vector3> _endPosList = null)
		{
			string code = getBossSkillEffectCode(_skillCode);
			if (string.IsNullOrEmpty(code))
			{
				return;
			}

			ShowSkillEffectByCode(code, _endPosList);
		}

		public void StopBossSkillEffect(Api.BossSkill _skillCode)
		{
			string code = getBossSkillEffectCode(_skillCode);
			if (string.IsNullOrEmpty(code))
			{
				return;
			}

			StopSkillEffectByCode(code);
		}

		#region Private

		protected override void _onAwake()
		{
			base._onAwake();

			m_effectList = new Dictionary<string, BaseUIEffectObject>();

			BaseUIEffectObject[] effects = GetComponentsInChildren<BaseUIEffectObject>(true);
			foreach (BaseUIEffectObject effect in effects)
			{
				string code = string.Empty;
				if (effect is Skill003EffectObject)
				{
					code = SKILL_CODE_ICE;
				}
				else if (effect is Skill011EffectObject)
				{
					code = SKILL_CODE_INK;
				}

				if (string.IsNullOrEmpty(code) || m_effectList.ContainsKey(code))
				{
					continue;
				}

				m_effectList.Add(code, effect);
				effect.AddEventListener(SkillEffectEvent.SKILLEFFECTEVENT, onEventEffect);
				effect.visible = false;
			}
		}

		private BaseUIEffectObject findEffect(string _skillCode)
		{
			BaseUIEffectObject effect = null;
			if (null != _skillCode)
			{
				m_effectList.TryGetValue(_skillCode, out effect);
			}
			return effect;
		}

		private string getBossSkillEffectCode(Api.BossSkill _skillCode)
		{
			switch (_skillCode)
			{
				case Api.BossSkill.FREEZE_ATTACK:
					return SKILL_CODE_ICE;
				case Api.BossSkill.INK_ATTACK:
					return SKILL_CODE_INK;
			}
			return string.Empty;
		}

		private void onEventEffect(IEvent _event)
		{
			DispatchEvent(_event);
		}

		#endregion
	}
}
