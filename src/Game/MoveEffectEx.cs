/*
 * Performs the same tweened particle move, extended so the target can change mid-flight while the
 * original total duration is kept. m_fAccumMoveTime counts the time already spent. Every tween
 * start uses the remaining time, moveTime minus that count, and first kills earlier tweens on this
 * transform so only the newest move drives it. SetSourceAndTargetTransform stores two transforms
 * that are only read back through the TargetObject and SourceObject properties.
 */
using UnityEngine;
using DG.Tweening;

namespace Game
{
    public class MoveEffectEx : MonoBehaviour
    {
        public MoveType moveType;
        public MoveEnd moveEnd;
        public MoveEndObj moveEndObj;
        public Ease easeType;
        public float moveTime = 1f;
        public bool bEnableMoveStart = true;

        private Vector3 _startPoint = Vector3.zero;
        private Vector3 _targetPoint = new Vector3(550f, 210f, 0f);
        private ParticleSystem m_particleSystem;
        private Tween moveTween;
        private Transform trans_TargetObject;
        private Transform trans_SourceObject;
        private float m_fAccumMoveTime;

        public delegate void MoveEnd();
        public delegate void MoveEndObj(GameObject obj);

        public enum MoveType
        {
            Linear,
            Bezier
        }

        public Transform TargetObject
        {
            get { return trans_TargetObject; }
        }

        public Transform SourceObject
        {
            get { return trans_SourceObject; }
        }

        void Awake()
        {
            m_particleSystem = GetComponent<ParticleSystem>();
            // Accumulated time is also reset on enable and when a move completes, so a reused
            // object starts with the full moveTime.
            m_fAccumMoveTime = 0;

        }

        void OnEnable()
        {
            _startPoint = transform.localPosition;
            m_fAccumMoveTime = 0;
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

        public void SetSourceAndTargetTransform(Transform Source, Transform Target)
        {
            trans_SourceObject = Source;
            trans_TargetObject = Target;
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
            // The target is set before activation so a move started by OnEnable already heads to
            // endPos.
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

        /// <summary>
        /// Retargets a move in progress without activating the object: DeltaTime is added to the
        /// spent time and a new tween runs from the current position over the time that remains.
        /// With moveTime 1 and two calls of 0.3 each, the spent time is 0.6 and the new tween lasts
        /// 0.4 seconds.
        /// </summary>
        public void EffectMoveRearrange(Vector3 endPos, float DeltaTime)
        {
            _targetPoint = endPos;
            m_fAccumMoveTime += DeltaTime;

            switch (moveType)
            {
                case MoveType.Linear:
                    _effectLinearMove();
                    break;

                case MoveType.Bezier:
                    _effectBezierMove();
                    break;
            }
        }

        private void _effectLinearMove()
        {
            // When no time remains, this returns before DOKill, so any running tween is left to
            // finish and no new one starts.
            if (moveTime - m_fAccumMoveTime <= 0) return;

            // DOKill stops tweens whose target is this transform, so a retarget replaces the
            // previous move instead of running beside it.
            transform.DOKill();
            moveTween = transform.DOLocalMove(_targetPoint, moveTime - m_fAccumMoveTime).SetEase(easeType);
            moveTween.OnComplete(onCompleteHide);
        }

        private void _effectBezierMove()
        {
            if (moveTime - m_fAccumMoveTime <= 0) return;

            transform.DOKill();
            // Both axes get the same remaining time, so the OnComplete on the Y tween marks the
            // end of both.
            moveTween = transform.DOLocalMoveX(_targetPoint.x, moveTime - m_fAccumMoveTime).SetEase(Ease.InSine);
            moveTween = transform.DOLocalMoveY(_targetPoint.y, moveTime - m_fAccumMoveTime).SetEase(Ease.OutSine);
            moveTween.OnComplete(onCompleteHide);
        }

        private void onCompleteHide()
        {
            if (moveEnd != null) moveEnd();
            if (moveEndObj != null) moveEndObj(this.gameObject);
            m_particleSystem.Stop();
            m_fAccumMoveTime = 0;
        }
    }
}
