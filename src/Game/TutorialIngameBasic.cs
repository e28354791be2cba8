/*
 * Runs the basic in-game tutorial on a panel of seven child pages, Page_1 to Page_7, and keeps
 * only the page for the current index active. A caller picks a step with SetBasicCurrentPage. It
 * folds the step number into a page index and an item index, shows that page, loads the localized
 * text for it and sets the title sprite. Three pages get nested components at awake time that run
 * small exercises where the player taps pairs of blocks. When an exercise finishes, its component
 * calls CompleteTutorialBasic on this object, which advances a sub-step counter and then either
 * asks the parent UITutorialIngame to change page or refreshes the text. A fourth nested component
 * fills the item page with an item's sprite and name.
 */
using UnityEngine;

namespace Game
{
	/// <summary>
	/// SetBasicCurrentPage and CompleteTutorialBasic both use the page array and title sprite found
	/// in _onAwake, so they must not be called before it has run.
	/// </summary>
	public class TutorialIngameBasic : Evrera.MonoObject
	{
		/// <summary>
		/// Index into transPage of the page being shown, from 0 to 6 for a visible page. It is the
		/// folded value, not the step number the caller passed.
		/// </summary>
		private int						nCurrentPage;
		/// <summary>
		/// Which of the four items the item page explains, from 0 to 3. It is reset to zero on
		/// every other page.
		/// </summary>
		private int						nCurrentItemPage;

		private UISprite				sprTitle;

		/// <summary>
		/// Page roots Page_1 to Page_7, held at indices 0 to 6. The array length and both loop
		/// bounds of 7 must stay in step.
		/// </summary>
		private Transform[] 			transPage;

		/// <summary>
		/// Number of exercise completions reported through CompleteTutorialBasic. It starts at the
		/// default zero and is added into the tutorial text code.
		/// </summary>
		private int 					nSubPage;


		protected override void _onAwake ()
		{
			base._onAwake ();

			nCurrentPage = 0;

			// Every Finder lookup result here and in the nested pages is used at once, so each
			// named child must exist in the prefab.
			sprTitle = Finder.findChild<UISprite> (transform, "Title");

			transPage = new Transform[7];

			for (int i = 0; i < 7; i++) {
				// The names are one-based, so index 0 finds Page_1 and index 5 finds Page_6.
				transPage [i] = Finder.findChild<Transform> (transform, string.Format ("Page_{0}", ( i + 1 )));
				
			}

			// Indices 1, 2 and 3 (Page_2, Page_3, Page_4) receive the block exercises. Each gets
			// this GameObject so it can call CompleteTutorialBasic when the player finishes;
			// indices 0, 4 and 6 get no component.
			transPage [1].gameObject.AddComponent<BasicTutorialPage_Connect> ();
			transPage [1].gameObject.GetComponent<BasicTutorialPage_Connect> ().SetTargetObject (gameObject);

			transPage [2].gameObject.AddComponent<BasicTutorialPage_Notconnect> ();
			transPage [2].gameObject.GetComponent<BasicTutorialPage_Notconnect> ().SetTargetObject (gameObject);

			transPage [3].gameObject.AddComponent<BasicTutorialPage_Combo> ();
			transPage [3].gameObject.GetComponent<BasicTutorialPage_Combo> ().SetTargetObject (gameObject);

			// The item page gets no back-reference because it only receives DisplayItemExplain
			// calls from SetBasicCurrentPage.
			transPage [5].gameObject.AddComponent<BasicTutorialPage_ItemExplain> ();
		}


		/// <summary>
		/// Returns the folded index, so it returns 5 after SetBasicCurrentPage(7).
		/// </summary>
		public int GetBasicCurrentPage()
		{
			return nCurrentPage;
		}


		/// <summary>
		/// Steps 5 to 8 all map to page 5 with items 0 to 3, step 9 maps to page 6, and any other
		/// value is used as the page index unchanged. For example, a step of 7 gives page 5 and
		/// item 2, while a step of 3 gives page 3 and item 0.
		/// </summary>
		public void SetBasicCurrentPage(int nNext)
		{
			if (nNext >= 5 && nNext <= 8) 
			{
				nCurrentPage = 5;
				nCurrentItemPage = nNext - 5;
			}
			else if (nNext == 9)
			{
				nCurrentPage = 6;
				nCurrentItemPage = 0;
			}
			else
			{
				nCurrentPage = nNext;
				nCurrentItemPage = 0;
			}
				

			// When nCurrentPage is 0 to 6, exactly one page ends up active. A value outside that
			// range, such as 10, hides all seven pages.
			for (int i = 0; i < 7; i++) {

				if ( nCurrentPage == i ) {
					transPage [i].gameObject.SetActive (true);
				} else {
					transPage [i].gameObject.SetActive (false);
				}
			}

			// The item page is refreshed every time it is entered, so going from step 5 to step 6
			// swaps the item without changing page.
			if (nCurrentPage == 5)
			{
				transPage [5].gameObject.GetComponent<BasicTutorialPage_ItemExplain> ().DisplayItemExplain (nCurrentItemPage);
			}

			// Text and title are updated last so that both read the page index just set.
			DoPlayTutorialBasic ();
		}


		/// <summary>
		/// Pages 0 and 6 get no title sprite and page 5 gets the item title. Every other index,
		/// including the exercise pages, gets the other title. MakePixelPerfect resizes the NGUI
		/// sprite to its newly assigned image, so it is called only when a sprite name is set.
		/// </summary>
		private void SetTitle()
		{
			if (nCurrentPage == 0 || nCurrentPage == 6)
			{
				sprTitle.spriteName = string.Empty;
			}
			else if ( nCurrentPage == 5 ) 
			{
				sprTitle.spriteName = "txt_tut_title_03";
				sprTitle.MakePixelPerfect ();
			} 
			else 
			{
				sprTitle.spriteName = "txt_tut_title_02";
				sprTitle.MakePixelPerfect ();
			}
		}


		/// <summary>
		/// Looks up the text through Languages and passes it to the UITutorialIngame component on
		/// the object that WindowsManager.getMother returns for this transform. That object must
		/// carry the component, or the call throws. The title is set afterwards.
		/// </summary>
		private void DoPlayTutorialBasic()
		{
			// Page and sub-step are simply added, so page 2 with sub-step 1 gives 10003. Page 1
			// with sub-step 1 and page 2 with sub-step 0 both give 10002.
			int nTextCode = 10000 + nCurrentPage + nSubPage;
	
			string sTutorialtext = Languages.instance.findTutorial (nTextCode.ToString ());

			WindowsManager.instance.getMother (transform).gameObject.GetComponent<UITutorialIngame> ().SetBasicText (sTutorialtext);

			SetTitle ();
		}


		/// <summary>
		/// Called by an exercise page when the player completes it. The sub-step is incremented
		/// first so that the next text code already includes it.
		/// </summary>
		public void CompleteTutorialBasic()
		{
			Debug.Log ("CompleteTutorialBasic:  SubPage : " + nSubPage.ToString() + " currentPange : " + nCurrentPage.ToString() );

			nSubPage++;

			// nSubPage equals 1 only after the first completion this object counts. That first
			// completion on page 1 makes the parent switch to page 2 instead of redrawing the
			// text.
			if (nCurrentPage == 1 && nSubPage == 1 ) 
			{
				// The page is moved by the parent's forced move, not by this method, so the new
				// page and text come from that call.
				WindowsManager.instance.getMother (transform).gameObject.GetComponent<UITutorialIngame> ()._moveBasicPageForced (nCurrentPage + 1);
			}
			else
			{
				// Every other completion redraws this page's text with the new sub-step and then
				// forces the parent's button state.
				DoPlayTutorialBasic ();
				WindowsManager.instance.getMother (transform).gameObject.GetComponent<UITutorialIngame> ().SetBasicButtonStateForced ();
			}
		}


		/// <summary>
		/// Two-block exercise on page index 1. Pressing a block lifts and enlarges it and hides its
		/// hints. Releasing it puts it back and marks it selected. Once both blocks have been
		/// released, both are hidden, their particle effects and a sound play, and the parent
		/// tutorial is told the step is done.
		/// </summary>
		internal class BasicTutorialPage_Connect : Evrera.MonoObject
		{
			/// <summary>
			/// The TutorialIngameBasic GameObject, set right after this component is added. The
			/// completion call needs it to be set.
			/// </summary>
			private GameObject targetObject;

			private Transform 						transTouch1;
			private Evrera.ButtonForNGUI 			btnBlock1;
			private ParticleObject					blockEffect1;
			private Transform 						blockBlink1;
			private Transform 						blockSelect1;
			private Transform 						blockFinger1;

			private Transform 						transTouch2;
			private Evrera.ButtonForNGUI 			btnBlock2;
			private ParticleObject					blockEffect2;
			private Transform 						blockBlink2;
			private Transform 						blockSelect2;
			private Transform 						blockFinger2;


			/// <summary>
			/// Each flag is set on its block's release. The pair completes on whichever release
			/// finds both flags set, in either order.
			/// </summary>
			private bool 							bClickCheck1;
			private bool							bClickCheck2;

			/// <summary>
			/// Resting local positions captured at awake. Because of this, the lifted position is
			/// always the rest position plus 100 on y and does not build up over repeated presses.
			/// </summary>
			private Vector3							OriVec1;
			private Vector3							OriVec2;

			protected override void _onAwake ()
			{
				base._onAwake ();

				// Paths such as Btn_TileObject1/SpFace_blink reach the children below each button.
				transTouch1 = Finder.findChild<Transform>(transform, "Touch_1");

				//block
				btnBlock1 	= Finder.findChild<Evrera.ButtonForNGUI>(transform, "Btn_TileObject1");
				blockEffect1 	= Finder.findChild<ParticleObject>(transform, "Effect1");

				blockBlink1 	= Finder.findChild<Transform>(transform, "Btn_TileObject1/SpFace_blink");
				blockFinger1 	= Finder.findChild<Transform>(transform, "finger");
				blockSelect1 	= Finder.findChild<Transform>(transform, "Btn_TileObject1/SpFace_Select");

				// Starting state: blink and finger hints shown, selection marker hidden.
				blockBlink1.gameObject.SetActive(true);
				blockFinger1.gameObject.SetActive(true);
				blockSelect1.gameObject.SetActive(false);


				transTouch2 = Finder.findChild<Transform>(transform, "Touch_2");

				//block
				btnBlock2 	= Finder.findChild<Evrera.ButtonForNGUI>(transform, "Btn_TileObject2");
				blockEffect2 	= Finder.findChild<ParticleObject>(transform, "Effect2");

				blockBlink2 	= Finder.findChild<Transform>(transform, "Btn_TileObject2/SpFace_blink");
				blockFinger2  	= Finder.findChild<Transform>(transform, "finger2");
				blockSelect2 	= Finder.findChild<Transform>(transform, "Btn_TileObject2/SpFace_Select");

				blockBlink2.gameObject.SetActive(true);
				blockFinger2.gameObject.SetActive(true);
				blockSelect2.gameObject.SetActive(false);

				// Both buttons share one handler, which tells them apart by evt.target. The
				// built-in press effect is set to NONE, leaving the handler's lift and scale as
				// the only press feedback.
				btnBlock1.onMouseEvent = _onMouseEvent;
				btnBlock1.effect = Evrera.BUTTON_EFFECT.NONE;

				OriVec1 = btnBlock1.transform.localPosition;


				btnBlock2.onMouseEvent = _onMouseEvent;
				btnBlock2.effect = Evrera.BUTTON_EFFECT.NONE;

				OriVec2 = btnBlock2.transform.localPosition;

				btnBlock1.soundCode = "se_13";
				btnBlock2.soundCode = "se_13";

				bClickCheck1 = false;
				bClickCheck2 = false;

			}
			public void SetTargetObject(GameObject obj)
			{
				targetObject = obj;
			}


			/// <summary>
			/// Press and release events are handled separately, so a block stays lifted between its
			/// press and its release.
			/// </summary>
			private void _onMouseEvent (Evrera.MouseEvent2D evt)
			{
				switch (evt.type) {
				case TouchState.MOUSE_DOWN:

					if (evt.target == btnBlock1) 
					{
						Debug.Log (" ==== btnBlock1 Down =====");

						blockBlink1.gameObject.SetActive (false);
						blockFinger1.gameObject.SetActive (false);
						transTouch1.gameObject.SetActive (false);

						// Lifts the block 100 units up and scales it to 1.5 times its size.
						btnBlock1.transform.localPosition = OriVec1 + new Vector3(0, 100.0f, 0);
						btnBlock1.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
					} 
					else if (evt.target == btnBlock2) 
					{
						Debug.Log (" ==== btnBlock2 Down =====");

						blockBlink2.gameObject.SetActive (false);
						blockFinger2.gameObject.SetActive (false);
						transTouch2.gameObject.SetActive (false);

						btnBlock2.transform.localPosition = OriVec2 + new Vector3(0, 100.0f, 0);
						btnBlock2.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
					}

					break;

				case TouchState.MOUSE_UP:
					
					if (evt.target == btnBlock1) 
					{
						Debug.Log (" ==== btnBlock1 Up =====");

						// The flag is set before the test, so this release completes the pair if
						// block 2 was already released.
						bClickCheck1 = true;

						if( bClickCheck1 == true && bClickCheck2 == true )
						{
							btnBlock1.gameObject.SetActive (false);
							btnBlock2.gameObject.SetActive (false);

							blockEffect1.gameObject.SetActive(true);
							blockEffect1.Play(1);

							blockEffect2.gameObject.SetActive(true);
							blockEffect2.Play(1);

							SoundManager.instance.play("se_8", 0, 1, 1, -1);
							// Hands control back to the parent. On page 1 the first completion
							// makes the parent move on to page 2.
							targetObject.GetComponent<TutorialIngameBasic>().CompleteTutorialBasic();
						}
						else
						{
							// Only this block has been released so far. It returns to its resting
							// place and size and shows its selection marker until the other block
							// is released.
							blockSelect1.gameObject.SetActive (true);

							btnBlock1.transform.localPosition = OriVec1;
							btnBlock1.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
						}
					}
					else if (evt.target == btnBlock2) 
					{
						Debug.Log (" ==== btnBlock2 Up =====");

						bClickCheck2 = true;

						if( bClickCheck1 == true && bClickCheck2 == true )
						{
							btnBlock1.gameObject.SetActive (false);
							btnBlock2.gameObject.SetActive (false);

							blockEffect1.gameObject.SetActive(true);
							blockEffect1.GetComponent<ParticleObject>().Play(1);

							blockEffect2.gameObject.SetActive(true);
							blockEffect2.GetComponent<ParticleObject>().Play(1);

							SoundManager.instance.play("se_8", 0, 1, 1, -1);
							targetObject.GetComponent<TutorialIngameBasic>().CompleteTutorialBasic();
						}
						else
						{
							blockSelect2.gameObject.SetActive (true);

							btnBlock2.transform.localPosition = OriVec2;
							btnBlock2.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
						}
					}

					break;
				}
			}

			public void Show()
			{


			}
		}

		/// <summary>
		/// Uses the same two-block flow as the connect exercise, on page index 2. On completion the
		/// blocks stay visible at rest, their BoxColliders are switched off and the Disconnect
		/// marker and Line are shown, before a sound plays and the parent is notified.
		/// </summary>
		internal class BasicTutorialPage_Notconnect : Evrera.MonoObject
		{
			private GameObject targetObject;

			private Transform 						transDisconnect;
			private Transform 						transDisconnectLine;
			private Transform 						transTouch1;
			private Transform 						transTouch2;


			private Evrera.ButtonForNGUI 			btnBlock1;
			private Transform 						blockBlink1;
			private Transform 						blockFinger1;
			private Transform 						blockSelect1;

			private Evrera.ButtonForNGUI 			btnBlock2;
			private Transform 						blockBlink2;
			private Transform 						blockFinger2;
			private Transform 						blockSelect2;

			private bool 							bClickCheck1;
			private bool 							bClickCheck2;

			private Vector3							OriVec1;
			private Vector3							OriVec2;

			protected override void _onAwake ()
			{
				base._onAwake ();

				// The Disconnect marker and its line start hidden and appear only when both blocks
				// have been released.
				transDisconnect = Finder.findChild<Transform>(transform, "Disconnect");
				transDisconnect.gameObject.SetActive (false);
				transDisconnectLine = Finder.findChild<Transform>(transform, "Line");
				transDisconnectLine.gameObject.SetActive (false);

				// This page's prefab names its hints Touch1 and Touch2, without the underscore the
				// other pages use.
				transTouch1 = Finder.findChild<Transform>(transform, "Touch1");
				blockFinger1 	= Finder.findChild<Transform>(transform, "finger");

				transTouch2 = Finder.findChild<Transform>(transform, "Touch2");
				blockFinger2  	= Finder.findChild<Transform>(transform, "finger2");

				//block
				btnBlock1 	= Finder.findChild<Evrera.ButtonForNGUI>(transform, "Btn_TileObject1");

				blockBlink1 	= Finder.findChild<Transform>(transform, "Btn_TileObject1/SpFace_blink");
				blockSelect1 	= Finder.findChild<Transform>(transform, "Btn_TileObject1/SpFace_Select");

				blockFinger1.gameObject.SetActive(true);
				blockBlink1.gameObject.SetActive(true);
				blockSelect1.gameObject.SetActive(false);


				//block
				btnBlock2 	= Finder.findChild<Evrera.ButtonForNGUI>(transform, "Btn_TileObject2");

				blockBlink2 	= Finder.findChild<Transform>(transform, "Btn_TileObject2/SpFace_blink");
				blockSelect2 	= Finder.findChild<Transform>(transform, "Btn_TileObject2/SpFace_Select");

				blockFinger2.gameObject.SetActive(true);
				blockBlink2.gameObject.SetActive(true);
				blockSelect2.gameObject.SetActive(false);

				// As on the connect page, one handler serves both buttons and the built-in press
				// effect is turned off.
				btnBlock1.onMouseEvent = _onMouseEvent;
				btnBlock1.effect = Evrera.BUTTON_EFFECT.NONE;

				OriVec1 = btnBlock1.transform.localPosition;


				btnBlock2.onMouseEvent = _onMouseEvent;
				btnBlock2.effect = Evrera.BUTTON_EFFECT.NONE;

				OriVec2 = btnBlock2.transform.localPosition;


				btnBlock1.soundCode = "se_13";
				btnBlock2.soundCode = "se_13";

				bClickCheck1 = false;
				bClickCheck2 = false;

			}
			public void SetTargetObject(GameObject obj)
			{
				targetObject = obj;
			}

			private void _onMouseEvent (Evrera.MouseEvent2D evt)
			{
				switch (evt.type) {
				case TouchState.MOUSE_DOWN:

					if (evt.target == btnBlock1) 
					{
						Debug.Log (" ==== btnBlock1 Down =====");
				
						blockBlink1.gameObject.SetActive (false);
						blockFinger1.gameObject.SetActive (false);

						btnBlock1.transform.localPosition = OriVec1 + new Vector3(0, 100.0f, 0);
						btnBlock1.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);

						transTouch1.gameObject.SetActive (false);


					} 
					else if (evt.target == btnBlock2) 
					{
						Debug.Log (" ==== btnBlock2 Down =====");
	
						blockBlink2.gameObject.SetActive (false);						
						blockFinger2.gameObject.SetActive (false);

						btnBlock2.transform.localPosition = OriVec2 + new Vector3(0, 100.0f, 0);
						btnBlock2.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);

						transTouch2.gameObject.SetActive (false);
					}

					break;

				case TouchState.MOUSE_UP:

					if (evt.target == btnBlock1) 
					{
						Debug.Log (" ==== btnBlock1 Up =====");

						// The flag is set before the pair test, so the release order of the two
						// blocks does not matter.
						bClickCheck1 = true;

						if( bClickCheck1 == true && bClickCheck2 == true )
						{

							// Both flags are set back to false, so a new pair check needs two
							// fresh releases if input ever reaches the blocks again.
							bClickCheck1 = false;
							bClickCheck2 = false;

							// Turning off the BoxColliders, rather than the objects, keeps the
							// blocks drawn while no more taps reach them. Each button must carry a
							// BoxCollider for these calls.
							btnBlock1.transform.gameObject.GetComponent<BoxCollider>().enabled = false;
							btnBlock2.transform.gameObject.GetComponent<BoxCollider>().enabled = false;


							blockSelect1.gameObject.SetActive (false);
							blockSelect2.gameObject.SetActive (false);

							// Both blocks go back to their resting size and place. The block just
							// released was still lifted; the other was already at rest.
							btnBlock1.transform.localPosition = OriVec1;
							btnBlock1.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
							
							btnBlock2.transform.localPosition = OriVec2;
							btnBlock2.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

							transDisconnect.gameObject.SetActive (true);
							transDisconnectLine.gameObject.SetActive (true);

							// The parent is notified only after the visuals change, so whatever it
							// does next starts from the completed state.
							SoundManager.instance.play("se_7", 0, 1, 1, -1);
							targetObject.GetComponent<TutorialIngameBasic>().CompleteTutorialBasic();
						}
						else
						{
							blockSelect1.gameObject.SetActive (true);

							btnBlock1.transform.localPosition = OriVec1;
							btnBlock1.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
						}
					}
					else if (evt.target == btnBlock2) 
					{
						Debug.Log (" ==== btnBlock2 Up =====");

						bClickCheck2 = true;

						if( bClickCheck1 == true && bClickCheck2 == true )
						{
							bClickCheck1 = false;
							bClickCheck2 = false;

							btnBlock1.transform.gameObject.GetComponent<BoxCollider>().enabled = false;
							btnBlock2.transform.gameObject.GetComponent<BoxCollider>().enabled = false;

							blockSelect1.gameObject.SetActive (true);
							blockSelect2.gameObject.SetActive (true);

							btnBlock1.transform.localPosition = OriVec1;
							btnBlock1.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

							btnBlock2.transform.localPosition = OriVec2;
							btnBlock2.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

							transDisconnect.gameObject.SetActive (true);
							transDisconnectLine.gameObject.SetActive (true);

							SoundManager.instance.play("se_7", 0, 1, 1, -1);
							targetObject.GetComponent<TutorialIngameBasic>().CompleteTutorialBasic();
						}
						else
						{
							blockSelect2.gameObject.SetActive (true);

							btnBlock2.transform.localPosition = OriVec2;
							btnBlock2.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
						}
					}

					break;
				}
			}

			public void Show()
			{


			}
		}



		/// <summary>
		/// Two-stage exercise on page index 3. The first pair is blocks 1 and 2; clearing it
		/// reveals hints for the second pair, blocks 3 and 4. Clearing the second pair shows the
		/// Combo marker, plays two sounds and reports completion to the parent.
		/// </summary>
		internal class BasicTutorialPage_Combo : Evrera.MonoObject
		{
			private GameObject targetObject;

			private Transform 						transCombo;
			private Transform 						transTouch1;

			private Evrera.ButtonForNGUI 			btnBlock1;
			private ParticleObject					blockEffect1;
			private Transform 						blockBlink1;
			private Transform 						blockSelect1;

			private Evrera.ButtonForNGUI 			btnBlock2;
			private ParticleObject					blockEffect2;
			private Transform 						blockBlink2;
			private Transform 						blockSelect2;

			private Transform 						transTouch2;

			private Evrera.ButtonForNGUI 			btnBlock3;
			private ParticleObject					blockEffect3;
			private Transform 						blockBlink3;
			private Transform 						blockSelect3;

			private Evrera.ButtonForNGUI 			btnBlock4;
			private ParticleObject					blockEffect4;
			private Transform 						blockBlink4;
			private Transform 						blockSelect4;


			private Transform 						blockFinger1;
			private Transform 						blockFinger2;
			private Transform 						blockFinger3;
			private Transform 						blockFinger4;

			private bool 							bClickCheck1;
			private bool 							bClickCheck2;
			private bool 							bClickCheck3;
			private bool 							bClickCheck4;

			private Vector3							OriVec1;
			private Vector3							OriVec2;
			private Vector3							OriVec3;
			private Vector3							OriVec4;

			/// <summary>
			/// 0 while blocks 1 and 2 are the active pair, 1 once they are cleared. Events from a
			/// block outside the active pair return early, before any visual change.
			/// </summary>
			private int 							nComboStep;


			protected override void _onAwake ()
			{
				base._onAwake ();

				// The Combo marker stays hidden until the second pair is cleared.
				transCombo = Finder.findChild<Transform>(transform, "Combo");

				transCombo.gameObject.SetActive (false);


				transTouch1 = Finder.findChild<Transform>(transform, "Touch_1");

				//block
				btnBlock1 	= Finder.findChild<Evrera.ButtonForNGUI>(transform, "Btn_TileObject1");
				blockEffect1 	= Finder.findChild<ParticleObject>(transform, "Effect1");

				blockBlink1 	= Finder.findChild<Transform>(transform, "Btn_TileObject1/SpFace_blink");
				blockSelect1 	= Finder.findChild<Transform>(transform, "Btn_TileObject1/SpFace_Select");

				blockBlink1.gameObject.SetActive(true);
				blockSelect1.gameObject.SetActive(false);


				//block
				btnBlock2 	= Finder.findChild<Evrera.ButtonForNGUI>(transform, "Btn_TileObject2");
				blockEffect2 	= Finder.findChild<ParticleObject>(transform, "Effect2");

				blockBlink2 	= Finder.findChild<Transform>(transform, "Btn_TileObject2/SpFace_blink");
				blockSelect2 	= Finder.findChild<Transform>(transform, "Btn_TileObject2/SpFace_Select");

				blockBlink2.gameObject.SetActive(true);
				blockSelect2.gameObject.SetActive(false);


				transTouch2 = Finder.findChild<Transform>(transform, "Touch_2");

				//block
				btnBlock3 	= Finder.findChild<Evrera.ButtonForNGUI>(transform, "Btn_TileObject3");
				blockEffect3 	= Finder.findChild<ParticleObject>(transform, "Effect3");

				blockBlink3 	= Finder.findChild<Transform>(transform, "Btn_TileObject3/SpFace_blink");
				blockSelect3 	= Finder.findChild<Transform>(transform, "Btn_TileObject3/SpFace_Select");

				// Blocks 3 and 4 start with blink and finger hints off and Touch_2 hidden. The
				// first pair's clearing turns them on.
				blockBlink3.gameObject.SetActive(false);
				blockSelect3.gameObject.SetActive(false);


				//block
				btnBlock4 	= Finder.findChild<Evrera.ButtonForNGUI>(transform, "Btn_TileObject4");
				blockEffect4 	= Finder.findChild<ParticleObject>(transform, "Effect4");

				blockBlink4 	= Finder.findChild<Transform>(transform, "Btn_TileObject4/SpFace_blink");
				blockSelect4 	= Finder.findChild<Transform>(transform, "Btn_TileObject4/SpFace_Select");

				blockBlink4.gameObject.SetActive(false);
				blockSelect4.gameObject.SetActive(false);

				blockFinger1 	= Finder.findChild<Transform>(transform, "finger");
				blockFinger2 	= Finder.findChild<Transform>(transform, "finger2");
				blockFinger3 	= Finder.findChild<Transform>(transform, "finger3");
				blockFinger4 	= Finder.findChild<Transform>(transform, "finger4");

				blockFinger1.gameObject.SetActive(true);
				blockFinger2.gameObject.SetActive(true);
				blockFinger3.gameObject.SetActive(false);
				blockFinger4.gameObject.SetActive(false);

				// All four buttons share one handler, which tells them apart by evt.target.
				btnBlock1.onMouseEvent = _onMouseEvent;
				btnBlock1.effect = Evrera.BUTTON_EFFECT.NONE;

				OriVec1 = btnBlock1.transform.localPosition;


				btnBlock2.onMouseEvent = _onMouseEvent;
				btnBlock2.effect = Evrera.BUTTON_EFFECT.NONE;

				OriVec2 = btnBlock2.transform.localPosition;

				btnBlock3.onMouseEvent = _onMouseEvent;
				btnBlock3.effect = Evrera.BUTTON_EFFECT.NONE;

				OriVec3 = btnBlock3.transform.localPosition;


				btnBlock4.onMouseEvent = _onMouseEvent;
				btnBlock4.effect = Evrera.BUTTON_EFFECT.NONE;

				OriVec4 = btnBlock4.transform.localPosition;


				btnBlock1.soundCode = "se_13";
				btnBlock2.soundCode = "se_13";
				btnBlock3.soundCode = "se_13";
				btnBlock4.soundCode = "se_13";

				bClickCheck1 = false;
				bClickCheck2 = false;
				bClickCheck3 = false;
				bClickCheck4 = false;

				transTouch1.gameObject.SetActive (true);
				transTouch2.gameObject.SetActive (false);

				nComboStep = 0;
			}

			public void SetTargetObject(GameObject obj)
			{
				targetObject = obj;
			}

			private void _onMouseEvent (Evrera.MouseEvent2D evt)
			{
				switch (evt.type) {
				case TouchState.MOUSE_DOWN:

					if (evt.target == btnBlock1) 
					{
						// Ignores blocks 1 and 2 once the first pair is cleared.
						if (nComboStep != 0)
						{
							return;
						}

						Debug.Log (" ==== 1111 btnBlock1 Down =====");

						blockBlink1.gameObject.SetActive (false);
						blockFinger1.gameObject.SetActive (false);

						btnBlock1.transform.localPosition = OriVec1 + new Vector3(0, 100.0f, 0);
						btnBlock1.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
					} 
					else if (evt.target == btnBlock2) 
					{
						if (nComboStep != 0)
						{
							return;
						}

						Debug.Log (" ==== 1111 btnBlock2 Down =====");

						blockBlink2.gameObject.SetActive (false);						
						blockFinger2.gameObject.SetActive (false);

						btnBlock2.transform.localPosition = OriVec2 + new Vector3(0, 100.0f, 0);
						btnBlock2.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
					}
					else if (evt.target == btnBlock3) 
					{
						// Ignores blocks 3 and 4 until the first pair is cleared.
						if (nComboStep != 1)
						{
							return;
						}

						Debug.Log (" ==== btnBlock3 Down =====");

						blockBlink3.gameObject.SetActive (false);
						blockFinger3.gameObject.SetActive (false);

						btnBlock3.transform.localPosition = OriVec3 + new Vector3(0, 100.0f, 0);
						btnBlock3.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
					} 
					else if (evt.target == btnBlock4) 
					{
						if (nComboStep != 1)
						{
							return;
						}

						Debug.Log (" ==== btnBlock4 Down =====");

						blockBlink4.gameObject.SetActive (false);						
						blockFinger4.gameObject.SetActive (false);

						btnBlock4.transform.localPosition = OriVec4 + new Vector3(0, 100.0f, 0);
						btnBlock4.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
					}

					break;

				case TouchState.MOUSE_UP:

					if (evt.target == btnBlock1) 
					{
						if (nComboStep != 0)
						{
							return;
						}

						Debug.Log (" ==== 1111 btnBlock1 Up =====");

						// The flag is set before the test, so releasing blocks 1 and 2 in either
						// order clears the pair.
						bClickCheck1 = true;

						if( bClickCheck1 == true && bClickCheck2 == true )
						{
							btnBlock1.gameObject.SetActive (false);
							btnBlock2.gameObject.SetActive (false);

							blockEffect1.gameObject.SetActive(true);
							blockEffect1.Play(1);

							blockEffect2.gameObject.SetActive(true);
							blockEffect2.Play(1);

							// Moves the touch hint from the first pair to the second, and turns on
							// the second pair's blink and finger hints.
							transTouch1.gameObject.SetActive (false);
							transTouch2.gameObject.SetActive (true);

							blockBlink3.gameObject.SetActive (true);
							blockBlink4.gameObject.SetActive (true);

							blockFinger3.gameObject.SetActive (true);
							blockFinger4.gameObject.SetActive (true);

							SoundManager.instance.play("se_8", 0, 1, 1, -1);

							// The step changes last. From here on, events on blocks 1 and 2 are
							// ignored and blocks 3 and 4 respond.
							nComboStep = 1;
						}
						else
						{
							blockSelect1.gameObject.SetActive (true);

							btnBlock1.transform.localPosition = OriVec1;
							btnBlock1.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
						}
					}
					else if (evt.target == btnBlock2) 
					{
						if (nComboStep != 0)
						{
							return;
						}

						Debug.Log (" ==== 1111 btnBlock2 Up =====");

						bClickCheck2 = true;

						if( bClickCheck1 == true && bClickCheck2 == true )
						{
							btnBlock1.gameObject.SetActive (false);
							btnBlock2.gameObject.SetActive (false);

							blockEffect1.gameObject.SetActive(true);
							blockEffect1.GetComponent<ParticleObject>().Play(1);

							blockEffect2.gameObject.SetActive(true);
							blockEffect2.GetComponent<ParticleObject>().Play(1);

							transTouch1.gameObject.SetActive (false);
							transTouch2.gameObject.SetActive (true);

							blockBlink3.gameObject.SetActive (true);
							blockBlink4.gameObject.SetActive (true);

							blockFinger3.gameObject.SetActive (true);
							blockFinger4.gameObject.SetActive (true);

							SoundManager.instance.play("se_8", 0, 1, 1, -1);

							nComboStep = 1;
						}
						else
						{
							blockSelect2.gameObject.SetActive (true);

							btnBlock2.transform.localPosition = OriVec2;
							btnBlock2.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
						}
					}
					else if (evt.target == btnBlock3) 
					{
						if (nComboStep != 1)
						{
							return;
						}

						Debug.Log (" ==== btnBlock3 Up =====");

						// Flags 3 and 4 are separate from flags 1 and 2, so the second pair needs
						// both of its own releases.
						bClickCheck3 = true;

						if( bClickCheck3 == true && bClickCheck4 == true )
						{
							btnBlock3.gameObject.SetActive (false);
							btnBlock4.gameObject.SetActive (false);

							blockEffect3.gameObject.SetActive(true);
							blockEffect3.Play(1);

							blockEffect4.gameObject.SetActive(true);
							blockEffect4.Play(1);

							transTouch2.gameObject.SetActive (false);
							// The touch hint is swapped for the Combo marker.
							transCombo.gameObject.SetActive (true);

							SoundManager.instance.play("se_15", 0, 1, 1, -1);
							SoundManager.instance.play("se_76", 0, 1, 1, -1);

							// Only the second pair reports to the parent; the first pair just
							// advances nComboStep.
							targetObject.GetComponent<TutorialIngameBasic>().CompleteTutorialBasic();
						}
						else
						{
							blockSelect3.gameObject.SetActive (true);

							btnBlock3.transform.localPosition = OriVec3;
							btnBlock3.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
						}
					}
					else if (evt.target == btnBlock4) 
					{
						if (nComboStep != 1)
						{
							return;
						}

						Debug.Log (" ==== btnBlock4 Up =====");

						bClickCheck4 = true;

						if( bClickCheck3 == true && bClickCheck4 == true )
						{
							btnBlock3.gameObject.SetActive (false);
							btnBlock4.gameObject.SetActive (false);

							blockEffect3.gameObject.SetActive(true);
							blockEffect3.GetComponent<ParticleObject>().Play(1);

							blockEffect4.gameObject.SetActive(true);
							blockEffect4.GetComponent<ParticleObject>().Play(1);

							transTouch2.gameObject.SetActive (false);
							transCombo.gameObject.SetActive (true);

							SoundManager.instance.play("se_15", 0, 1, 1, -1);
							SoundManager.instance.play("se_76", 0, 1, 1, -1);

							targetObject.GetComponent<TutorialIngameBasic>().CompleteTutorialBasic();
						}
						else
						{
							blockSelect4.gameObject.SetActive (true);

							btnBlock4.transform.localPosition = OriVec4;
							btnBlock4.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
						}
					}

					break;
				}
			}

			public void Show()
			{


			}
		}

		//Item explain panel
		internal class BasicTutorialPage_ItemExplain : Evrera.MonoObject
		{
			/// <summary>
			/// Item sprite and name label on the item page, found at awake and filled by
			/// DisplayItemExplain.
			/// </summary>
			private UISprite 				sprItem;
			private UILabel 				labelItemName;


			protected override void _onAwake ()
			{
				base._onAwake ();

				sprItem = Finder.findChild<UISprite>(transform, "spr_Item");
				labelItemName = Finder.findChild<UILabel>(transform, "txt_name");
			}

			/// <summary>
			/// Maps item indices 0 to 3 onto item keys in reverse order, from IT0004 down to
			/// IT0001. It looks the row up through ProductInspector, uses the row's image code as
			/// the sprite name and shows its name between dashes, so a name N appears as "- N -".
			/// </summary>
			public void DisplayItemExplain(int nNext)
			{
				string sItemKey = string.Empty;

				// SetBasicCurrentPage(7) gives index 2, which selects IT0002.
				if (nNext == 0) 
				{
					sItemKey = "IT0004";
				}
				else if (nNext == 1) 
				{
					sItemKey = "IT0003";
				}
				else if (nNext == 2) 
				{
					sItemKey = "IT0002";
				}
				else if (nNext == 3) 
				{
					sItemKey = "IT0001";
				}

				// The returned row is used without a check, so the key must exist in the item
				// table.
				MCsvItem pItem = ProductInspector.instance.findItemRow (sItemKey);

				sprItem.spriteName = string.Format ("{0}", pItem.imgcode);
				// The sprite is resized to the new image, because items can differ in size.
				sprItem.MakePixelPerfect ();

				labelItemName.text = string.Format ("- {0} -", pItem.name);

			}


		}


	}
}
