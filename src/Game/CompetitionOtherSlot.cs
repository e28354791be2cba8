/*
 * Shows a waiting label and a player count for a competition slot, and caps the shown count at
 * 100. Awake sets the localized waiting text, finds the labels under ContainerInfo and zeroes the
 * count through onInit. joinRooomPlayerLength sets an absolute count, while dumiUserCountPlus adds
 * to the stored count and sends the sum down the same path.
 */
using UnityEngine;
using Evrera;

namespace Game
{
	public class CompetitionOtherSlot : MonoBehaviour
	{
		private UIWidget _containerInfo;
		
		private UILabel _txtState; 
		private UILabel _txtFullCount;
		private UILabel _txtCount;	
		
		private int _nUserCount;

		public CompetitionOtherSlot() {}
		
		void Awake()
		{ 
			_labelInitialized();
					
			_containerInfo = Finder.findChild<UIWidget>(transform, "ContainerInfo");
			_txtState = Finder.findChild<UILabel>(transform, "ContainerInfo/TxtWait");
			_txtFullCount = Finder.findChild<UILabel>(transform, "ContainerInfo/TxtFull");
			_txtCount = Finder.findChild<UILabel>(transform, "ContainerInfo/TxtCount");			
			onInit();
		}


		public void onInit()
		{
            _nUserCount = 0;
			_txtCount.text = _nUserCount.ToString();
		}

		private void _labelInitialized()
        {
            UILabel label = Finder.findChild<UILabel>(transform, "ContainerInfo/TxtWait");                                              
            label.text = Languages.instance.find("GAME_WAITING");
		}

		public void joinRooomPlayerLength(int length)
        {
			_nUserCount = length;
			_txtCount.text = _nUserCount.ToString();
			// At 100 or more the stored and shown count are clamped to 100 and the state label
			// swaps from waiting to the ready message, so 130 players shows 100.
			if (_nUserCount >= 100) {
				_nUserCount = 100;
				_txtCount.text = _nUserCount.ToString ();
				_txtState.text = Languages.instance.find ("STAGE_LABEL_READY_ITEMCOMINGSOON");
			} 
		}

        public void dumiUserCountPlus(int count)
        {
            _nUserCount += count;
            joinRooomPlayerLength(_nUserCount);
        }

        public int getUserCount()
        {
            return _nUserCount;
        }
	}
}                     // namespace Game
