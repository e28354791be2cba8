/*
 * Shows a quest prize on an altar as either a character avatar on the spine object or an item
 * sprite; both are hidden in _onAwake, so nothing shows until the prize setter runs.
 */
using UnityEngine;

namespace Game.QuestWorld
{
    public class QuestWorldClearPrizeInAltar : Evrera.MonoObject
    {
        GameObject _spine;
        UISprite _item;

        protected override void _onAwake()
        {
            base._onAwake();
            _spine = Finder.findChild(transform, "Container/altar/spine").gameObject;
            _item = Finder.findChild<UISprite>(transform, "Container/altar/item");
            _item.gameObject.SetActive(false);
            _spine.gameObject.SetActive(false);
        }

        public Api.STPrize prize
        {
            set
            {
                // Any character other than CH1001 is shown as an avatar. Otherwise the goodsType
                // is looked up in ProductInspector, and the item sprite appears only when a row is
                // found, so an unknown goods type leaves the altar empty.
                if (Api.CHAR.CH1001 != value.character)
                {
                    _spine.gameObject.SetActive(true);
                    Character.AvatarSystem.instance.change(_spine, value.character.ToString());
                }
                else if( null != value.goodsType )
                {
                    MCsvItem row = ProductInspector.instance.findItemRow(value.goodsType);
                    if (null != row)
                    {
                        _item.gameObject.SetActive(true);
                        _item.spriteName = row.imgcode;
                    }
                }
            }
        } 
    }
}
