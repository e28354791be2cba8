/*
 * Drives the lamp spin effect object: on each enable it switches on its child visuals, then picks
 * the plain or cash lamp from showLampType and moves the light and silhouette containers to that
 * lamp's layout. Child references are looked up once in Awake, which Unity runs before the first
 * OnEnable, so OnEnable can rely on them. The other public methods toggle visuals, play numbered
 * sound effects through SoundManager, and report completion through onSpinEffectEnd.
 */
using UnityEngine;

namespace Game
{
    public class LarvaSpinAniControll : MonoBehaviour
    {
        public enum ShowLampType
        {
            NOMAL,
            CASH
        }

        public delegate void __OnSpinEffectEnd();
        /// <summary>
        /// Subscribers are notified when aniEffectFinsh runs; with no subscribers the delegate
        /// stays null and nothing is called.
        /// </summary>
        public __OnSpinEffectEnd onSpinEffectEnd;

        /// <summary>
        /// Read each time the object is enabled or showFadeIn is called, so it must be set before
        /// enabling for the matching lamp to appear.
        /// </summary>
        public ShowLampType showLampType;

        private Animator _aniLamp;
        private Transform _containerLight;

        private Transform _silhouette;
        private GameObject _canNomal;
        private GameObject _canCash;
        private GameObject _pink;
        private GameObject _plant;

        private GameObject _white;

        private const string STATE_NAME = "AniState";

        void Awake()
        {
            getComponent();
        }

        /// <summary>
        /// Each child is found by its exact name directly under this transform; if one is missing,
        /// Find returns null and the following .gameObject access throws. The White child starts
        /// hidden until showCloud turns it on.
        /// </summary>
        private void getComponent()
        {
            _aniLamp = GetComponent<Animator>();

            _containerLight = transform.Find("Container_Light");

            _canNomal = transform.Find("Lamp").gameObject;
            _canCash = transform.Find("Lamp_Cash").gameObject;
            _pink = transform.Find("Container_Char").gameObject;
            _plant = transform.Find("Plant").gameObject;

            _silhouette = transform.Find("Container_silhouette");
            _white = transform.Find("White").gameObject;
            _white.SetActive(false);
        }


        private void OnEnable()
        {
            // showObject turns both lamps on, then showFadeIn turns off the one that does not
            // match showLampType; in the reverse order both lamps would stay visible.
            showObject();
            showFadeIn();
        }

        public void showFadeIn()
        {
            setLampType();
        }

        private void setLampType()
        {
            // Any value outside the two named cases falls back to the plain lamp.
            switch (showLampType)
            {
                case ShowLampType.NOMAL:
                    setNomalLamp();
                    break;
                case ShowLampType.CASH:
                    setCashLamp();
                    break;
                default:
                    setNomalLamp();
                    break;
            }
        }

        private void setNomalLamp()
        {
            _canNomal.SetActive(true);
            _canCash.SetActive(false);
            _containerLight.localPosition = Vector3.zero;

            // Plain layout puts the silhouette at y -225 and the light at y -40, against -185 and
            // 100 in the cash layout.
            _silhouette.localPosition = new Vector3(0f, -225, 0f);
            _containerLight.localPosition = new Vector3(0, -40, 0);
        }

        private void setCashLamp()
        {
            _canNomal.SetActive(false);
            _canCash.SetActive(true);
            _containerLight.localPosition = new Vector3(30f, 160, 0f);

            _silhouette.localPosition = new Vector3(0f, -185, 0f);
            _containerLight.localPosition = new Vector3(0, 100, 0);
        }

        public void showObject()
        {
            _canNomal.gameObject.SetActive(true);
            _canCash.gameObject.SetActive(true);
            _pink.SetActive(true);
            _plant.SetActive(true);

            _silhouette.gameObject.SetActive(true);
        }

        public void hideObject()
        {
            _canNomal.SetActive(false);
            _canCash.SetActive(false);
            _pink.SetActive(false);
            _plant.SetActive(false);

            _silhouette.gameObject.SetActive(false);
        }

        public void showSmokeCloud()
        {
            showSmoke();
            showCloud();
            SFX_POP();
        }

        public void showSmoke()
        {
            SFX_POP();
        }

        private void showCloud()
        {
            _white.SetActive(true);
        }

        public void BGM_SpinFadeIn()
        {
        }

        public void  SFX_THUD()
        {
            SoundManager.instance.play("se_58", 0f, 1, 1f, -1f);
        }

        public void SFX_SHAKING()
        {
            SoundManager.instance.play("se_59", 0f, 1, 1f, -1f);
        }

        public void SFX_SHINE()
        {
            SoundManager.instance.play("se_60", 0f, 1, 1f, -1f);
        }

        public void SFX_POP()
        {
            SoundManager.instance.play("se_61", 0f, 1, 1f, -1f);
        }
        
        /// <summary>
        /// Invokes every subscriber of onSpinEffectEnd and does nothing when the delegate is null.
        /// </summary>
        public void aniEffectFinsh()
        {
            if (onSpinEffectEnd != null)
            {
                onSpinEffectEnd();
            }
        }
    }
}
