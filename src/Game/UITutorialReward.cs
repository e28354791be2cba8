/*
 * Shows a one-item tutorial reward popup. _onAwake finds the icon, the count and message labels,
 * and the OK button, which hides the window. init reads the message and reward list from param and
 * displays only the first reward item.
 */
using Evrera;

namespace Game
{
    public class UITutorialReward : MonoWindow
    {
        UISprite _spIcon;
        UILabel _txtCnt;
        UILabel _txtMsg;

        ButtonForNGUI _btnOK;
        public UITutorialReward()
        {

        }

        protected override void _onAwake()
        {
            base._onAwake();

            initInstances();
        }

        void initInstances()
        {
            _spIcon = Finder.findChild<UISprite>(transform, "item/spIcon");
            _txtCnt = Finder.findChild<UILabel>(transform, "item/txtCnt");
            _txtMsg = Finder.findChild<UILabel>(transform, "txtMsg");

            _btnOK = Finder.findChild<ButtonForNGUI>(this.transform, "btnOK");
            _btnOK.onMouseClick = (MouseEvent2D evt) =>
            {
                this.hide();
            };
        }

        public override void init()
        {
            MonoConsole.log(new object[] { "init UITutorialReward"});
            base.init();

            var strMsg = param["rewardmsg"] as string;
            // "rewardItem" must hold a non-empty STGoodsList array, because element 0 is read
            // without a check.
            var rewardItems = param["rewardItem"] as Api.STGoodsList[];

            string goodsType = rewardItems[0].goodsType;
            int amount = rewardItems[0].amount;
            
            if (_txtMsg != null)
            {
                _txtMsg.text = strMsg;
            }
            
            if (_txtCnt != null)
            {
                // A zero amount leaves the label's existing text; otherwise "N0" adds group
                // separators, so 1500 shows as "x1,500" in an en-US culture.
                if(amount != 0)
                    _txtCnt.text = "x" + amount.ToString("N0");
            }
            
            // With no goods type the icon is hidden rather than left showing an old sprite.
            if (!string.IsNullOrEmpty(goodsType))
            {
                _spIcon.enabled = true;
                _spIcon.spriteName = ProductInspector.instance.ItemIcon(goodsType);
            }
            else
            {
                _spIcon.enabled = false;
            }
            
            _initialized = true;
        }
    }   
}
