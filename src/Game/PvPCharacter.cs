/*
 * Places a player marker on a horizontal track from x = -128 to x = 128 in local space, and
 * dresses its name tag. Positions are passed as a 0–1 fraction of that track. The NormalizePos
 * property converts both ways and snaps at once, while MoveByNormalizePos tweens to a new
 * fraction. Initialize picks friendly or enemy tag sprites, and SetName sizes the two tag halves
 * to fit the label text. Components are looked up in _onAwake, so the other members need it to
 * have run first.
 */
using UnityEngine;
using DG.Tweening;

namespace Game
{
    public class PvPCharacter : MonoDispatchObject
    {
        private const int TAG_WIDTH_ADDED_VALUE = 10 + 10;
        private const int TAG_WIDTH_MINIMUN = 20 + 10 + 10;

        /// <summary>
        /// Half-width of the track; the marker's local x is kept within plus or minus this value.
        /// </summary>
        private const float LIMIT_SIDE_POS_X = 128f;
        private const float TWEEN_TIME_MOVE_X = 0.35f;

        private const string SPRITE_NAME_TAG_ME_LEFT = "box_ingame_name_me_left";
        private const string SPRITE_NAME_TAG_ME_RIGHT = "box_ingame_name_me_right";
        private const string SPRITE_NAME_TAG_ENEMY_LEFT = "box_ingame_name_enemy_left";
        private const string SPRITE_NAME_TAG_ENEMY_RIGHT = "box_ingame_name_enemy_right";
        #region variables

        private int m_index;
        private UISprite m_spBackground;

        private UISprite m_spUserNameTagLeft;
        private UISprite m_spUserNameTagRight;
        private UILabel m_textUserName;

        #endregion

        #region Unity
        protected override void _onAwake()
        {
            base._onAwake();
            m_index = -1;
            m_spBackground = Finder.findChild<UISprite>(transform, "spBackground");

            m_spUserNameTagLeft = Finder.findChild<UISprite>(transform, "spUserNameTagLeft");
            m_spUserNameTagRight = Finder.findChild<UISprite>(transform, "spUserNameTagRight");
            m_textUserName = Finder.findChild<UILabel>(transform, "textUserName");
        }

        #endregion

        #region public

		public float NormalizePos
		{
			get
			{
                float rValue = 0.0f;
                float posx = this.transform.localPosition.x;

                // Reading the value also snaps a marker past either edge back onto it, since
                // assigning the property moves the transform.
                if (posx <= -LIMIT_SIDE_POS_X)
                {
                    NormalizePos = 0f;
                    rValue = 0;
                }
                else
                if (LIMIT_SIDE_POS_X <= posx)
                {
                    NormalizePos = 1f;
                    rValue = 1;
                }
                else
                {
                    // Maps [-128, 128] linearly onto [0, 1]; for example x = 64 gives (64 + 128) /
                    // 256 = 0.75.
                    rValue = (posx + LIMIT_SIDE_POS_X) / (2f * LIMIT_SIDE_POS_X);
                }

				return rValue;
			}
			set
			{
                float destPosX = 0.0f;

                if (value <= 0f)
                {
                    destPosX = -LIMIT_SIDE_POS_X;
                }
                else 
                if (1f <= value)
                {
                    destPosX = LIMIT_SIDE_POS_X;
                }
                else
                {
                    // Inverse of the getter's map; for example 0.25 gives 256 * 0.25 - 128 = -64.
                    destPosX = 2f * LIMIT_SIDE_POS_X * value - LIMIT_SIDE_POS_X;
                }

                Vector3 pos = this.transform.localPosition;
                if (pos.x.Equals(destPosX) == false)
                {
					pos.x = destPosX;
					this.transform.localPosition = pos;
                }
			}
		}

        public void Initialize(int _index, bool _isEnemy = false)
        {
            m_index = _index;

            string nameTagLeftSpriteName = string.Empty;
            string nameTagRightSpriteName = string.Empty;

            if (_isEnemy)
            {
                nameTagLeftSpriteName = SPRITE_NAME_TAG_ENEMY_LEFT;
                nameTagRightSpriteName = SPRITE_NAME_TAG_ENEMY_RIGHT;
            }
            else 
            {
                nameTagLeftSpriteName = SPRITE_NAME_TAG_ME_LEFT;
                nameTagRightSpriteName = SPRITE_NAME_TAG_ME_RIGHT;
            }

            m_spUserNameTagLeft.spriteName = nameTagLeftSpriteName;
            m_spUserNameTagRight.spriteName = nameTagRightSpriteName;
        }

        public void MoveByNormalizePos(float _normalizePos)
        {
            // The comparison reads NormalizePos, which can snap the marker to an edge before the
            // check is made.
            if (NormalizePos.Equals(_normalizePos) == false)
            {
                // Stops any running tween first so the new one does not compete with an older
                // target; y is also zeroed before the move.
                transform.DOKill();

                Vector3 pos = transform.localPosition;
                pos.y = 0.0f;
                transform.localPosition = pos;

                // Clamps the fraction, then maps it like the setter; 1.5 becomes 1 and so x = 128.
                float charPosx = Mathf.Clamp(_normalizePos, 0f, 1f) * 2.0f * LIMIT_SIDE_POS_X - LIMIT_SIDE_POS_X;
                DG.Tweening.Tween tween = transform.DOLocalMoveX(charPosx, TWEEN_TIME_MOVE_X);
            }
        }

        public void SetMainCharacterSpriteName(string _name)
        {
            m_spBackground.spriteName = _name.ToLower();
        }

        public void SetName(string _name)
        {
            if (m_textUserName.text.Equals(_name) == false)
            {
                m_textUserName.text = _name;
                // Tag width is the text width plus 20, with a minimum of 40. For a 60-wide label
                // that gives 80, split into a 50-wide left half and a 30-wide right half.
                int nameTagWidth = m_textUserName.width + TAG_WIDTH_ADDED_VALUE;
                if (nameTagWidth < TAG_WIDTH_MINIMUN)
                {
                    nameTagWidth = TAG_WIDTH_MINIMUN;
                }

                // 아군 이 오른쪽, 중앙, 왼쪽으로 태그 컨버팅 시 중간 마진부분이 끊겨 보여서 오프셋 값 +10 -10 추가
				m_spUserNameTagLeft.width = Mathf.RoundToInt(nameTagWidth * 0.5f) + 10;
				m_spUserNameTagRight.width = Mathf.RoundToInt(nameTagWidth * 0.5f) - 10;
            }

            
        }

        #endregion
    }
}
