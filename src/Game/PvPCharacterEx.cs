/*
 * Moves a player marker along a path of five segments around a rectangle, with positions relative
 * to an origin supplied by the caller. Its name and skill tags flip to face the current segment.
 * MoveByNormalizePos turns a distance along the path into a local point. When the path crosses
 * into later segments, it queues one timed hop per corner through DelayedDelegates, all sharing a
 * 1.8-second total. _onUpdate stays idle until Initialize sets an end point, then stops all
 * movement for good once the marker sits exactly on it. m_eCurrentSide, read from the marker's own
 * position, drives both the corner list and the direction the skill tags face.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;

namespace Game
{
    public class PvPCharacterEx : MonoDispatchObject
    {
        private const int TAG_WIDTH_ADDED_VALUE = 10 + 10;
        private const int TAG_WIDTH_MINIMUN = 20 + 10 + 10;

        private const float LIMIT_SIDE_POS_X = 128f;
        /// <summary>
        /// Total time for one move, split evenly across the hops when a corner is crossed.
        /// </summary>
        private const float TWEEN_TIME_MOVE_X = 1.8f;

        private const string SPRITE_NAME_TAG_ME_LEFT = "box_ingame_name_me_left";
        private const string SPRITE_NAME_TAG_ME_RIGHT = "box_ingame_name_me_right";
        private const string SPRITE_NAME_TAG_ENEMY_LEFT = "box_ingame_name_enemy_left";
        private const string SPRITE_NAME_TAG_ENEMY_RIGHT = "box_ingame_name_enemy_right";
        #region variables

        private int m_index;
        private UITexture m_spBackground;

        private UISprite m_spUserNameTagLeft;
        private UISprite m_spUserNameTagRight;
        private UILabel m_textUserName;
        /// <summary>
        /// Target of the latest move, as an offset from the origin passed to MoveByNormalizePos.
        /// </summary>
        private Vector3 m_vecMovePos = new Vector3(0, 0, 0);
        private Vector3 m_vecMovePosCorner = new Vector3(0, 0, 0);
        /// <summary>
        /// Duration of each hop in a cornered move; DelayedCornerMove reads it when the hop fires.
        /// </summary>
        private float m_fCornerMoveTime = TWEEN_TIME_MOVE_X;

        /// <summary>
        /// Last distance passed to MoveByNormalizePos, used only to skip repeated requests.
        /// </summary>
        private float normalizePos;

        /// <summary>
        /// Segment the marker was found on at the last move, set to TopRight by Initialize; it
        /// decides which way the skill tags face.
        /// </summary>
        PuzzleMiddlePvPUI.SIDE_NAME m_eCurrentSide;

        private Transform obj_SkillSendTag;
        private Transform obj_SkillReceiveTag;

        Vector3 m_vecEnd;
        Vector3 m_vecOrigin;

        /// <summary>
        /// m_bStart lets _onUpdate run. m_bMoveEnd is set on arrival at m_vecEnd, and from then on
        /// every later MoveByNormalizePos call returns at once.
        /// </summary>
        bool m_bStart;
		bool m_bMoveEnd;

        /// <summary>
        /// Segments entered on the way to the target, rebuilt on each move.
        /// </summary>
        List<PuzzleMiddlePvPUI.SIDE_NAME> listConering;
        #endregion

        #region Unity
        protected override void _onAwake()
        {
            base._onAwake();
            m_index = -1;
            m_spBackground = Finder.findChild<UITexture>(transform, "spBackground");

            m_spUserNameTagLeft = Finder.findChild<UISprite>(transform, "spUserNameTagLeft");
            m_spUserNameTagRight = Finder.findChild<UISprite>(transform, "spUserNameTagRight");
            m_textUserName = Finder.findChild<UILabel>(transform, "textUserName");

            obj_SkillSendTag = Finder.findChild<Transform>(transform, "spUserSkillTag");
            obj_SkillReceiveTag = Finder.findChild<Transform>(transform, "spUserSkillRceiveTag");

            listConering = new List<PuzzleMiddlePvPUI.SIDE_NAME>();

            m_bStart = false;
			m_bMoveEnd = false;
        }
        #endregion

        #region Move
        protected override void _onUpdate()
        {
            // Before Initialize, and again after the end is reached, even the base update is
            // skipped.
            if (!m_bStart)
            {
                return;
            }

            base._onUpdate();

            // Uses exact vector equality, so this fires only once a tween lands precisely on
            // m_vecEnd; tweens are then killed and the position is written again.
            if (this.transform.localPosition == m_vecEnd)
            {
                transform.DOKill();
                m_bMoveEnd = true;
                m_bStart = false;
                this.transform.localPosition = m_vecEnd;
                Debug.Log(" === 캐릭터 끝까지 이동 === ");
            }
        }
        #endregion

        #region public
        public float NormalizePos
        {
            get
            {
                return normalizePos;
            }
            set
            {
                normalizePos = value;
            }
        }

        public void Initialize(int _index, Vector3 End, bool _isEnemy = false)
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

            // The marker is taken to start on the first segment, so skill tags face that way until
            // the first move.
            m_eCurrentSide = PuzzleMiddlePvPUI.SIDE_NAME.eSide_TopRight;

            m_vecEnd = End;

            m_bStart = true;
        }

        // 캐릭터 스킬 사용 텍스트 표현( 보냄 )
        public void SetSendSkillItem(string nSkillItem)
        {
            Debug.Log("SetSendSkillItem : " + nSkillItem);

            // 게임 폰트가 나툼.
            obj_SkillSendTag.gameObject.SetActive(true);

            // On the TopRight, Right and Bottom segments the tag is mirrored to the negative-x
            // side. Its text child gets the same -1 scale, which cancels the parent's mirror so
            // the text still reads left to right.
            if (m_eCurrentSide == PuzzleMiddlePvPUI.SIDE_NAME.eSide_TopRight ||
                m_eCurrentSide == PuzzleMiddlePvPUI.SIDE_NAME.eSide_Right ||
                m_eCurrentSide == PuzzleMiddlePvPUI.SIDE_NAME.eSide_Bottom)
            {
                Vector3 vecChangeSkillPos = obj_SkillSendTag.localScale;
                Vector3 vecChangeSkillTextPos = obj_SkillSendTag.localPosition;
                float nVecPosX = Mathf.Abs(vecChangeSkillTextPos.x);
                vecChangeSkillPos.x = -1;
                vecChangeSkillTextPos.x = -nVecPosX;
                obj_SkillSendTag.localScale = vecChangeSkillPos;
                obj_SkillSendTag.localPosition = vecChangeSkillTextPos;
                obj_SkillSendTag.Find("textSkillName").localScale = vecChangeSkillPos;
            }
            else
            {
                // Other segments put the tag back at positive x with normal scale; Abs keeps the
                // offset's size whichever side it was on.
                Vector3 vecChangeSkillPos = obj_SkillSendTag.localScale;
                Vector3 vecChangeSkillTextPos = obj_SkillSendTag.localPosition;
                float nVecPosX = Mathf.Abs(vecChangeSkillTextPos.x);
                vecChangeSkillPos.x = 1;
                vecChangeSkillTextPos.x = nVecPosX;
                obj_SkillSendTag.localScale = vecChangeSkillPos;
                obj_SkillSendTag.localPosition = vecChangeSkillTextPos;
                obj_SkillSendTag.Find("textSkillName").localScale = vecChangeSkillPos;
            }
        }

        // 캐릭터 스킬 사용 텍스트 표현( 받음 )
        public void SetReceiveSkillItem(string nSkillItem)
        {
            Debug.Log("SetReceiveSkillItem : " + nSkillItem);

            // 게임 폰트가 나툼.
            obj_SkillReceiveTag.gameObject.SetActive(true);

            // Same side rule as SetSendSkillItem, applied to the receive tag.
            if (m_eCurrentSide == PuzzleMiddlePvPUI.SIDE_NAME.eSide_TopRight ||
                m_eCurrentSide == PuzzleMiddlePvPUI.SIDE_NAME.eSide_Right ||
                m_eCurrentSide == PuzzleMiddlePvPUI.SIDE_NAME.eSide_Bottom)
            {
                Vector3 vecChangeSkillPos = obj_SkillReceiveTag.localScale;
                Vector3 vecChangeSkillTextPos = obj_SkillReceiveTag.localPosition;
                float nVecPosX = Mathf.Abs(vecChangeSkillTextPos.x);
                vecChangeSkillPos.x = -1;
                vecChangeSkillTextPos.x = -nVecPosX;
                obj_SkillReceiveTag.localScale = vecChangeSkillPos;
                obj_SkillReceiveTag.localPosition = vecChangeSkillTextPos;
                obj_SkillReceiveTag.Find("textSkillName").localScale = vecChangeSkillPos;
            }
            else
            {
                Vector3 vecChangeSkillPos = obj_SkillReceiveTag.localScale;
                Vector3 vecChangeSkillTextPos = obj_SkillReceiveTag.localPosition;
                float nVecPosX = Mathf.Abs(vecChangeSkillTextPos.x);
                vecChangeSkillPos.x = 1;
                vecChangeSkillTextPos.x = nVecPosX;
                obj_SkillReceiveTag.localScale = vecChangeSkillPos;
                obj_SkillReceiveTag.localPosition = vecChangeSkillTextPos;
                obj_SkillReceiveTag.Find("textSkillName").localScale = vecChangeSkillPos;
            }
        }

        /// <summary>
        /// _normalizePos is a distance along the path, not a fraction. listSideLength holds the
        /// lengths of the first segment, the right side, the bottom and the left side, in that
        /// order. side names the segment that distance falls on.
        /// </summary>
        public void MoveByNormalizePos(float _normalizePos, Vector3 origin, PuzzleMiddlePvPUI.SIDE_NAME side, List<float> listSideLength, Vector3 End)
        {
            // 캐릭터가 이동이 끝나면 더이상 아무런 움직임도 없게 만듬. !!
            if (m_bMoveEnd)
            {
                return;
            }

            bool bCorner = false;

            m_vecMovePosCorner = new Vector3(0, 0, 0);

            // m_vecOrigin must be set before GetCurrentCharacterSide, which measures the marker
            // against it.
            m_vecOrigin = origin;
            listConering.Clear();

            m_eCurrentSide = GetCurrentCharacterSide(listSideLength);

            if (side != m_eCurrentSide)
            { 
                bCorner = true;

                // Adds every segment after the current one, up to and including the target, in the
                // enum's numeric order; when the target's value is not higher, no hop is added.
                for (int i = (int)m_eCurrentSide; i < (int)side; i++)
                {
                    listConering.Add((PuzzleMiddlePvPUI.SIDE_NAME)i + 1);
                }
            }

            if (NormalizePos.Equals(_normalizePos) == false)
            {
                NormalizePos = _normalizePos;
                transform.DOKill();

                // Cancels hops still waiting from an earlier cornered move so they cannot pull the
                // marker back.
                DelayedDelegates.RemoveAll(DelayedCornerMove);

                switch (side)
                {
                    case PuzzleMiddlePvPUI.SIDE_NAME.eSide_TopRight:
                        m_vecMovePos = new Vector3(_normalizePos, 0, 0);
                        SetCharacterSide(0);
                        break;
                    case PuzzleMiddlePvPUI.SIDE_NAME.eSide_Right:
                        // Going down the right side, x stays at the first segment's end and y
                        // drops by the distance travelled past it.
                        m_vecMovePos = new Vector3(listSideLength[0], -(_normalizePos - listSideLength[0]), 0);
                        SetCharacterSide(1);
                        break;
                    case PuzzleMiddlePvPUI.SIDE_NAME.eSide_Bottom:
                        // For example, with lengths 100, 200, 300, 200 and distance 350, the gap
                        // is 50, so the target is x = 50, y = -200.
                        float posBottomGap = _normalizePos - listSideLength[0] - listSideLength[1];
                        m_vecMovePos = new Vector3(listSideLength[0] - posBottomGap, -listSideLength[1], 0);
                        SetCharacterSide(1);
                        break;
                    case PuzzleMiddlePvPUI.SIDE_NAME.eSide_Left:
                        float posLeftGap = _normalizePos - listSideLength[0] - listSideLength[1] - listSideLength[2];
                        // Climbing the left side at x = L0 - L2, rising from -L1 by the distance
                        // travelled past the bottom.
                        m_vecMovePos = new Vector3(listSideLength[0] - listSideLength[2], -listSideLength[1] + posLeftGap, 0);
                        SetCharacterSide(0);
                        break;
                    case PuzzleMiddlePvPUI.SIDE_NAME.eSide_TopLeft:
                        float posTopLeftGap = _normalizePos - listSideLength[0] - listSideLength[1] - listSideLength[2] - listSideLength[3];
                        m_vecMovePos = new Vector3(listSideLength[0] - listSideLength[2] + posTopLeftGap, 0, 0);
                        SetCharacterSide(0);
                        break;
                }

                if (listConering.Count > 0)
                {
                    int i = 0;
                    // Each leg gets an equal share: with two corners, 1.8 / 3 = 0.6 seconds per
                    // leg.
                    m_fCornerMoveTime = TWEEN_TIME_MOVE_X / (listConering.Count + 1);

                    // 코너 하나씩 지나감.
                    for (i = 0; i < listConering.Count; i++)
                    {
                        // Each corner point is where its segment starts; TopRight adds no new
                        // point and leaves the previous value.
                        switch (listConering[i])
                        {
                            case PuzzleMiddlePvPUI.SIDE_NAME.eSide_TopRight:
                                break;
                            case PuzzleMiddlePvPUI.SIDE_NAME.eSide_Right:
                                m_vecMovePosCorner = new Vector3(listSideLength[0], 0, 0);
                                break;
                            case PuzzleMiddlePvPUI.SIDE_NAME.eSide_Bottom:
                                m_vecMovePosCorner = new Vector3(listSideLength[0], -listSideLength[1], 0);
                                break;
                            case PuzzleMiddlePvPUI.SIDE_NAME.eSide_Left:
                                m_vecMovePosCorner = new Vector3(listSideLength[0] - listSideLength[2], -listSideLength[1], 0);
                                break;
                            case PuzzleMiddlePvPUI.SIDE_NAME.eSide_TopLeft:
                                m_vecMovePosCorner = new Vector3(listSideLength[0] - listSideLength[2], 0, 0);
                                break;
                        }

                        // Hop i is queued to start i legs in, so with two corners the hops start
                        // at 0 and 0.6 seconds.
                        DelayedDelegates.Add(DelayedCornerMove, origin + m_vecMovePosCorner, i * ((TWEEN_TIME_MOVE_X) / (listConering.Count + 1)));
                    }

                    Vector3 vecEndPos = origin + m_vecMovePos;
                    // The final leg to the real target is queued after all corner hops, at 1.2
                    // seconds in that example, and ends at 1.8.
                    DelayedDelegates.Add(DelayedCornerMove, vecEndPos, i * ((TWEEN_TIME_MOVE_X) / (listConering.Count + 1)));
                }
                else
                {
                    // No corner crossed: one straight tween over the full time.
                    Tween tween = transform.DOLocalMove(origin + m_vecMovePos, TWEEN_TIME_MOVE_X);
                }
            }
        }

        /// <summary>
        /// Finds the segment from the marker's offset against m_vecOrigin using exact float
        /// comparisons; a point that matches none of them counts as TopLeft.
        /// </summary>
        private PuzzleMiddlePvPUI.SIDE_NAME GetCurrentCharacterSide(List<float> listSideLength)
        {
            PuzzleMiddlePvPUI.SIDE_NAME eSide = PuzzleMiddlePvPUI.SIDE_NAME.eSide_TopLeft;
            float fSideGapX = this.transform.localPosition.x - m_vecOrigin.x;
            float fSideGapY = this.transform.localPosition.y - m_vecOrigin.y;

            // On the top edge, the sign of x separates the first segment from the last one, with x
            // = 0 counted as TopRight.
            if (fSideGapY == 0)
            {
                if (fSideGapX >= 0)
                {
                    eSide = PuzzleMiddlePvPUI.SIDE_NAME.eSide_TopRight;
                }
                else
                {
                    eSide = PuzzleMiddlePvPUI.SIDE_NAME.eSide_TopLeft;
                }
            }
            else if (fSideGapY == -listSideLength[1]) // Down
            {
                eSide = PuzzleMiddlePvPUI.SIDE_NAME.eSide_Bottom;
            }
            else if (fSideGapX == listSideLength[0]) // Right
            {
                eSide = PuzzleMiddlePvPUI.SIDE_NAME.eSide_Right;
            }
            else if (fSideGapX == listSideLength[0] - listSideLength[2]) // Left
            {
                eSide = PuzzleMiddlePvPUI.SIDE_NAME.eSide_Left;
            }

            return eSide;
        }

        /// <summary>
        /// 0 gives the character image a negative x scale and any other value a positive one; Abs
        /// keeps the scale's size.
        /// </summary>
        private void SetCharacterSide(int nSide)
        {
            Vector3 vecCharacterScale = m_spBackground.transform.localScale;
            float nScaleX = Mathf.Abs(vecCharacterScale.x);

            if (nSide == 0)
            {
                vecCharacterScale.x = -nScaleX;
                m_spBackground.transform.localScale = vecCharacterScale;
            }
            else
            {
                vecCharacterScale.x = nScaleX;
                m_spBackground.transform.localScale = vecCharacterScale;
            }
        }

        /// <summary>
        /// Called through DelayedDelegates with the corner or end point queued in
        /// MoveByNormalizePos.
        /// </summary>
        private void DelayedCornerMove(Vector3 Vec) 
        {
            // Leg duration is the one stored when the hops were queued.
            Tween tween = transform.DOLocalMove(Vec, m_fCornerMoveTime);
        }

        public void SetMainCharacterSpriteName(string _name)
        {
			// Loads the image as a texture through CharacterInspector by name, rather than setting
			// a sprite name.
			m_spBackground.mainTexture = CharacterInspector.instance.getTexture(_name);
        }

        public void SetName(string _name)
        {
            if (m_textUserName.text.Equals(_name) == false)
            {
                // The label gets the shortened display form, while the check above compares
                // against the raw name.
                m_textUserName.text = GlobalUtils.shortDisplayName(_name);
                int nameTagWidth = m_textUserName.width + TAG_WIDTH_ADDED_VALUE;
                if (nameTagWidth < TAG_WIDTH_MINIMUN)
                {
                    nameTagWidth = TAG_WIDTH_MINIMUN;
                }

                // Only the left tag half is resized here, to the text width plus 20, with a
                // minimum of 40.
                m_spUserNameTagLeft.width = Mathf.RoundToInt(nameTagWidth);
            }
        }
        #endregion

    }
}
