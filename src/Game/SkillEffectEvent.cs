/*
 * Event that marks the start or end of a skill effect. It wraps the skill code and value in a
 * SkillData built once when the event is created.
 */
using UnityEngine;

namespace Game
{
    public class SkillEffectEvent : BaseEvent
    {
       public enum EffectState
        {
            state_Start,
            state_End
        }

        private string strSkillCode;
        private float fValue;
        private EffectState eState;
        private SkillData m_skillData;
        /// <summary>
        /// This is the event type string intended for these events.
        /// </summary>
        public const string SKILLEFFECTEVENT = "SkillEffectEvent";

        //초기화 Constructor
        public SkillEffectEvent(string _type, string _skillcode, float _value, EffectState _state, object _target)
            : base(_type, _target)
        {
            strSkillCode = _skillcode;
            fValue = _value;
            eState = _state;
            // SkillData receives fixed 0f and 1f as its last two arguments. pSkillData returns
            // this same instance on every read.
            m_skillData = new SkillData(strSkillCode, fValue, 0f, 1f);
        }

        public SkillData pSkillData
        {
            get { return m_skillData; }
        }

        public EffectState eEffectState
        {
            get { return eState; }
        }
    }
}
