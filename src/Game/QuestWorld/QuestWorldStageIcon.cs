using Evrera;
using Api;
using UnityEngine;

namespace Game.QuestWorld
{
    /// <summary>
    /// One stage of the quest world map: its number, its clear grade in stars (-1 marks the next
    /// playable stage, which shows no stars and no lock) and the reward for clearing it.
    /// </summary>
    public class QuestWorldStageIcon : MonoButton
    {
        SpriteRenderer[] _stars;
        SpriteRenderer _lock;
        SpriteRenderer _current;
        SpriteRenderer _reward;
        TMPro.TextMeshPro _txt;

        int _nStageNumber;
        int _nGrade;
        bool _hasActor;
        STStageReward _stReward;

        protected override void _onAwake()
        {
            base._onAwake();

            _stars = new SpriteRenderer[3];
            for (int i = 0; i < _stars.Length; i++)
            {
                _stars[i] = Finder.findChild<SpriteRenderer>(transform, "star_" + i);
                _stars[i].gameObject.SetActive(false);
            }
            _lock = Finder.findChild<SpriteRenderer>(transform, "lock");
            _current = Finder.findChild<SpriteRenderer>(transform, "current");
            _reward = Finder.findChild<SpriteRenderer>(transform, "reward");
            _txt = Finder.findChild<TMPro.TextMeshPro>(transform, "txt");

            _current.gameObject.SetActive(false);
            _reward.gameObject.SetActive(false);
        }

        public int stageNumber
        {
            get { return _nStageNumber; }
            set
            {
                _nStageNumber = value;
                _txt.text = value.ToString();
                name = "stage_" + value;
            }
        }

        /// <summary>
        /// Grade n lights the first n stars. 0 is a locked stage and -1 the next one to play.
        /// </summary>
        public int grade
        {
            get { return _nGrade; }
            set
            {
                _nGrade = value;

                for (int i = 0; i < _stars.Length; i++)
                {
                    _stars[i].gameObject.SetActive(i < value);
                }

                _lock.gameObject.SetActive(0 == value);
                _current.gameObject.SetActive(-1 == value);
                // The reward is shown until the stage is cleared.
                _reward.gameObject.SetActive(null != _stReward && value <= 0);
            }
        }

        /// <summary>
        /// Set while an actor stands on the stage; the "next" marker gives way to the actor.
        /// </summary>
        public bool hasActor
        {
            get { return _hasActor; }
            set
            {
                _hasActor = value;
                _current.gameObject.SetActive(-1 == _nGrade && !value);
            }
        }

        public STStageReward reward
        {
            get { return _stReward; }
            set
            {
                _stReward = value;
                _reward.gameObject.SetActive(null != value && _nGrade <= 0);
            }
        }
    }
}
