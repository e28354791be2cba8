using UnityEngine;

namespace Game.QuestWorld
{
    /// <summary>
    /// The prize at the end of the quest world: a character on a pedestal, or the item when the
    /// prize is goods. won() marks it as taken.
    /// </summary>
    public class QuestWorldPrize : Evrera.MonoObject
    {
        GameObject _spine;
        SpriteRenderer _item;
        GameObject _won;

        protected override void _onAwake()
        {
            base._onAwake();
            _spine = Finder.findChild(transform, "spine").gameObject;
            _item = Finder.findChild<SpriteRenderer>(transform, "item");
            _won = Finder.findChild(transform, "won").gameObject;

            _spine.SetActive(false);
            _item.gameObject.SetActive(false);
            _won.SetActive(false);
        }

        public Api.STPrize prize
        {
            set
            {
                if (null == value)
                {
                    return;
                }

                if (Api.CHAR.CH1001 != value.character)
                {
                    _spine.SetActive(true);
                    Character.AvatarSystem.instance.change(_spine, value.character.ToString());
                    Character.AvatarSystem.instance.play(_spine, "idle", true, 1f);
                }
                else if (null != value.goodsType)
                {
                    _item.gameObject.SetActive(true);
                }
            }
        }

        public void won()
        {
            _won.SetActive(true);
        }
    }
}
