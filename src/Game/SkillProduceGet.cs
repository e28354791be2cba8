/*
 * Runs a once-per-second progress bar for a character's timed production and, when it fills, shows
 * a touch bubble that claims the reward. setComponent turns begin, end and server timestamps into
 * total and remaining ticks and starts AddTime, which reschedules itself until the bar is full. A
 * bubble click sends a "character/produce/reward" request. Its reply updates the parent
 * UICharacterShop, shows a message naming the goods, restarts the timer from Player's production
 * info, then calls onComplete.
 */
using UnityEngine;

namespace Game
{
    public class SkillProduceGet : MonoBehaviour
    {
        public delegate void __onComplete();
        public __onComplete onComplete;

        private UICharacterShop _parentWindow = null;
        private GridItemCharacter _parentGrid = null;
        private Evrera.ButtonForNGUI _btnProduceGet = null;
        private UIProgressBar _progProductTime = null;
        private UISprite _sprProductType = null;

        private string _strCharacterCode;

        private long _lEndTime;
        private System.DateTime _CurTime;

        private float _fRemain = 0.0f;
        private float _fTotal = 0.0f;

        public SkillProduceGet()
        {
        }

        public void Awake()
        {
            _btnProduceGet = Finder.findChild<Evrera.ButtonForNGUI>(transform, "touchBubble");
            _btnProduceGet.gameObject.SetActive(false);
            _btnProduceGet.onMouseClick = _onMouseClick;
            _progProductTime = gameObject.GetComponent<UIProgressBar>();
            _sprProductType = Finder.findChild<UISprite>(transform, "icon");
        }

        public void Update()
        {
        }

        public void reset()
        {
            hideButtonProduceGet();
            _progProductTime.value = 0.0f;
        }
                
        private void _onMouseClick(Evrera.MouseEvent2D evt)
        {
            if (evt.target != _btnProduceGet)
                return;

            // 캐릭터의 생산 보상 획득 요청..
            _reqCharacterProduceReward();
        }

        private void _reqCharacterProduceReward()
        {
            // The stored character code must name an Api.EnumCharacter member, since the request
            // sends its integer value.
            Api.EnumCharacter enCode = (Api.EnumCharacter)System.Enum.Parse(typeof(Api.EnumCharacter), _strCharacterCode);

            Evrera.Net.Http http = new Evrera.Net.Http();

            http["character"] = (int)enCode;
            http.send("character/produce/reward", "get", _onLoadCharacterProduceReward);
        }
        private void _onLoadCharacterProduceReward(Api.Response res)
        {
            // The shop window is looked up on every reply through WindowsManager, and its last
            // update time and elapsed time are reset to match the response.
            _parentWindow = WindowsManager.instance.getMother(transform).GetComponent<UICharacterShop>();
            _parentWindow.lastUpdateTime = res.lastUpdateDtm;
            _parentWindow.currentPastTime = 0.0f;

            // 보상 메세지 출력
            Evrera.WindowParam pWinParam = new Evrera.WindowParam();
            string strName = Languages.instance.findItemName(res.result.produceGoods[0].goodsType);

            pWinParam["msg"] = Languages.instance.find("CHARACTER_GET_PRODUCE", new object[] { strName, res.result.produceGoods[0].amount });
            pWinParam.aniType = Evrera.WindowAniType.POP;
            WindowsManager.instance.ShowMsgDialog(pWinParam);

            Api.EnumCharacter enCode = (Api.EnumCharacter)System.Enum.Parse(typeof(Api.EnumCharacter), _strCharacterCode);
            int nCode = (int)enCode;

            Api.STAssetProduceInfo info = Player.instance.assetProduceInfo[nCode.ToString()];
            // The timer restarts before onComplete runs, so a reset done by the owner zeroes the
            // bar and hides the bubble until the next AddTime tick a second later.
            setComponent(info.beginDtm, info.endDtm, Player.instance.g_LastUpdateDtm);

            if (onComplete != null)
            {
                onComplete();
            }
        }

        public void showButtonProduceGet()
        {
            _btnProduceGet.gameObject.SetActive(true);
        }

        public void hideButtonProduceGet()
        {
            _btnProduceGet.gameObject.SetActive(false);
        }

        public void setComponent(long lStartTime, long lEndTime, long lServerTime)
        {
            // Any pending AddTime is cancelled first so that two once-per-second chains never run
            // together.
            CancelInvoke("AddTime");

            System.DateTime EndTime = GlobalUtils.TransDateTime(lEndTime);
            System.DateTime CurentTime = GlobalUtils.TransDateTime(lServerTime);
            System.DateTime Start = GlobalUtils.TransDateTime(lStartTime);
            System.TimeSpan total = EndTime - Start;
            System.TimeSpan remain = EndTime - CurentTime;

            _fRemain = remain.Ticks;
            _fTotal = total.Ticks;

            AddTime();
        }

        public void setComponent(bool bGet, string strItemCode, string strCharacterCode, long lStartTime, long lEndTime, long lServerTime)
        {
            _strCharacterCode = strCharacterCode;
            _sprProductType.spriteName = ProductInspector.instance.ItemIcon(strItemCode);
            setComponent(lStartTime, lEndTime, lServerTime);
        }

        /// <summary>
        /// Progress is the share of the total already passed, so a 60 s window with 15 s left gives
        /// 0.75. Each call removes 10,000,000 ticks, one second, from the remainder. When the value
        /// reaches 1 the bubble shows and no further call is scheduled.
        /// </summary>
        private void AddTime()
        {
            _progProductTime.value = 1.0f - (_fRemain / _fTotal);
            _fRemain -= 10000000.0f;

            if (1.0f <= _progProductTime.value)
            {
                showButtonProduceGet();
            }
            else
            {
                hideButtonProduceGet();
                Invoke("AddTime", 1.0f);
            }
        }
    }
}
