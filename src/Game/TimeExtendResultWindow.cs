/*
 * Shows the outcome of a time or turn extension, choosing title and description text from param
 * type. It has no countdown of its own, and SetTime only writes a number into the time label.
 */
using UnityEngine;
using Evrera;
using Evrera.Net;

namespace Game
{
    public class TimeExtendResultWindow : MonoWindow
    {
        private UISprite m_sprTime;
        private UILabel m_LabelTime;
        private UILabel m_LabelDesc;
        private TweenRotation m_tweenRot;
        private UILabel m_txtTitle;
        private UILabel m_txtGetPrice;
        private const float m_fLimitTime = 9f;
        
        
        protected override void _onAwake()
        {
            base._onAwake();
            
            // Marked initialized on wake, before init looks up any components.
            _initialized = true;
        }

        protected override void _onDestroy()
        {
            base._onDestroy();
        }

        protected override void _onUpdate()
        {
            
        }

        public override void init()
        {
            base.init();
            m_LabelTime = Finder.findChild<UILabel>(transform, "Container_0/Time/Label");
            m_sprTime = Finder.findChild<UISprite>(transform, "Container_0/Time/progressive");
            m_sprTime.fillAmount = 1f;
            m_tweenRot = Finder.findChild<TweenRotation>(transform, "Container_0/Effect/light");
            m_LabelDesc = Finder.findChild<UILabel>(transform, "Container_0/LabelDesc");
            m_txtTitle = Finder.findChild<UILabel>(transform, "Container_0/foundation/frame/spWindowTitle/spBg/Label_Title");
            m_txtGetPrice = Finder.findChild<UILabel>(transform, "Container_0/Mycash/Label");
            _compoInitialized();
        }

        public override void hide()
        {
            base.hide();
        }

        void _compoInitialized()
        {
            // Without a param nothing is filled in; the title label is optional, but the
            // description label is assumed to be present.
            if (param == null)
                return;

            if (m_txtGetPrice != null)
            {
                m_txtGetPrice.text = Languages.instance.find("EXTEND_TIME_LABEL");
            }

			// Only time and turn are handled; any other type leaves the title and description as
			// they were.
			if (param["type"].ToString() == "time")
			{
                if (m_txtTitle != null)
                {
                    m_txtTitle.text = Languages.instance.find("EXTEND_TIME_TITLE");
                }

				m_LabelDesc.text = Languages.instance.find("TIMEEXTEND_TITLE");
			}
			else if (param["type"].ToString() == "turn")
			{
                if (m_txtTitle != null)
                {
				    m_txtTitle.text = Languages.instance.find("EXTEND_TURN_TITLE");
                }
				m_LabelDesc.text = Languages.instance.find("TURNEXTEND_TITLE");
			}
            

        }

        public void SetTime(int nTime) 
        {
            // Needs init to have run first, since that is where the time label is found.
            m_LabelTime.text = nTime.ToString();
        }
        
    }
}
