/*
 * Moves a particle effect toward a target point with a DOTween tween and reports the end of the
 * move through two optional callbacks. Enabling the object records its local position as the start
 * point and, when bEnableMoveStart is set, begins a linear move at once. The effectMove overloads
 * set the target and activate the object, and the two-point overload also picks a straight or
 * curved path from moveType. When a tween completes, onCompleteHide calls moveEnd, then moveEndObj
 * with this object, then stops the particle system.
 */
using UnityEngine;
using DG.Tweening;

namespace Game
{
    public class MoveEffect : MonoBehaviour
    {
        public MoveType moveType;
        public MoveEnd moveEnd;
        public MoveEndObj moveEndObj;
        public Ease easeType;
        public float moveTime = 1f;
        public bool bEnableMoveStart = true;

        private Vector3 _startPoint = Vector3.zero;
        /// <summary>
        /// Default target used by OnEnable and effectMove() until an overload supplies endPos.
        /// </summary>
        private Vector3 _targetPoint = new Vector3(579f, 124f, 0f);
        private ParticleSystem m_particleSystem;
        private Tween moveTween;

        public delegate void MoveEnd();
        public delegate void MoveEndObj(GameObject obj);

        public enum MoveType
        {
            Linear,
            Bezier
        }

        void Awake()
        {
            m_particleSystem = GetComponent<ParticleSystem>();
        }

        void OnEnable()
        {
            _startPoint = transform.localPosition;
            if (bEnableMoveStart == true)
            {
                _effectLinearMove();
            }
        }

        private void _setDir()
        {
            transform.up = (_targetPoint - transform.localPosition).normalized;
        }

        public void play()
        {
            if (!m_particleSystem.isPlaying) m_particleSystem.Play();
        }

        public void testMove()
        {
            effectMove(_startPoint, _targetPoint);
        }

        public void effectMove()
        {
            this.gameObject.SetActive(true);
            _effectLinearMove();
        }

        public void effectMove(Vector3 endPos)
        {
            // The target is set before activation so that, if the object was inactive and
            // bEnableMoveStart is set, the move started by OnEnable already heads to endPos.
            _targetPoint = endPos;
            this.gameObject.SetActive(true);
            _effectLinearMove();
        }

        public void effectMove(Vector3 startPos, Vector3 endPos)
        {
            // Position is set before activation so that OnEnable records startPos as _startPoint.
            transform.localPosition = startPos;
            _targetPoint = endPos;
            this.gameObject.SetActive(true);

            switch (moveType)
            {
                case MoveType.Linear:
                    _effectLinearMove();
                    break;

                case MoveType.Bezier:
                    _effectBezierMove();
                    break;

                default:
                    break;
            }
        }

        private void _effectLinearMove()
        {
            moveTween = transform.DOLocalMove(_targetPoint, moveTime).SetEase(easeType);
            moveTween.OnComplete(onCompleteHide);
        }

        private void _effectBezierMove()
        {
            // X eases in while Y eases out over the same time, which bends the path into a curve;
            // moveTween ends up holding the Y tween, so OnComplete fires when both axes finish.
            moveTween = transform.DOLocalMoveX(_targetPoint.x, moveTime).SetEase(Ease.InSine);
            moveTween = transform.DOLocalMoveY(_targetPoint.y, moveTime).SetEase(Ease.OutSine);
            moveTween.OnComplete(onCompleteHide);
        }

        private void onCompleteHide()
        {
            if (moveEnd != null) moveEnd();
            if (moveEndObj != null) moveEndObj(this.gameObject);
            m_particleSystem.Stop();
        }
    }
}
