/*
 * Fills a stage preview panel. show picks a normal or a special (rope or ghost) mission layout
 * from its flags. It writes the localized clear condition, the limit as mm:ss or a turn count, the
 * clear grade, and either a boss picture or a minimap. The minimap is rebuilt from
 * SharedIngameData.instance.playmap.blocks, with one tile per occupied cell and the tile image
 * chosen by block type; any border cell turns on the frame. _onAwake must run before show, because
 * show and its helpers use the child widgets it looks up by path.
 */
using System;
using UnityEngine;
using Evrera;
using Api;
using DG.Tweening;

namespace Game
{
	public class StageInfoWindow : MonoObject
	{

		/// <summary>
		/// Sprite name template for minimap tiles. The "##" marker is replaced by one of the
		/// two-digit prefixes below, so TILE_PREFIX_QUESTION yields "preview_block_04".
		/// </summary>
		public const string TILE_NAME = "preview_block_##";
		public const string TILE_PREFIX_REPLACE = "##";
		public const string TILE_PREFIX_NORMAL = "01";
		public const string TILE_PREFIX_NUMBER = "02";
		public const string TILE_PREFIX_BLOCK = "03";
		public const string TILE_PREFIX_QUESTION = "04";
		public const string TILE_PREFIX_NINJA = "05";
		public const string TILE_PREFIX_BACK = "06";
		public const string TILE_PREFIX_LOCKER_GREEN = "07";
		public const string TILE_PREFIX_LOCKER_BLOCK_GREEN = "08";
		public const string TILE_PREFIX_TURN = "09";
		public const string TILE_PREFIX_ROPE_BLUE = "10";

		private Transform tranNormalMission;
		private Transform tranSpecialMission;
		private UILabel _txtTimeLimit;
		private UILabel _txtTurnLimit;
		private UILabel _txtMission;

		private Transform transTime;
		private Transform transTurn;

		private Transform transNormalPrison;
		private Transform transSpecialPrison;

		private UILabel _txtTimeLimit_Special;
		private UILabel _txtMission_Special;
		private UISprite _sprSpecialBlock1;
		private UISprite _sprSpecialBlock2;
		private UISprite _sprSpecialBlock3;

		private UILabel _txtNormalPrison;
		private UILabel _txtSpecialPrison;
		
		private Transform transBoarder;

		private ClearGradeIconsContainer _gradeContainer;
		
		private UITexture textureBoss;
		private Transform transSearchLight;

		/// <summary>
		/// Icon sprite names for the special-mission panel. Rope names are chosen by which rope
		/// colours the map holds, and ghost names by the ghost count.
		/// </summary>
		private const string strBlockRope_1 = "bl_rope_01";
		private const string strBlockRope_2 = "bl_rope_02";
		private const string strBlockRope_3 = "bl_rope_03";
		private const string strBlockGhost_1 = "bl_ghost_01";
		private const string strBlockGhost_2 = "bl_ghost_02";
		private const string strBlockGhost_3 = "bl_ghost_03";

		protected override void _onAwake()
		{
			base._onAwake();
			_initInstances();
		}

		/// <summary>
		/// Each widget is found by its path under this transform, so renaming or moving a child in
		/// the prefab breaks the matching field. Both prison labels get their text here, but show
		/// rewrites them on every call.
		/// </summary>
		private void _initInstances()
		{
			tranNormalMission = Finder.findChild<Transform>(transform, "MissionNormal");
			tranSpecialMission = Finder.findChild<Transform>(transform, "MissionSpecial");
			
			transTime = Finder.findChild<Transform>(transform, "MissionNormal/Label_Time");
			_txtTimeLimit = Finder.findChild<UILabel>(transform, "MissionNormal/Label_Time/Label");

			transTurn = Finder.findChild<Transform>(transform, "MissionNormal/Label_Turn");
			_txtTurnLimit = Finder.findChild<UILabel>(transform, "MissionNormal/Label_Turn/Label");
			
			_txtMission = Finder.findChild<UILabel>(transform, "MissionNormal/Label_Mission/Label");


			_txtTimeLimit_Special = Finder.findChild<UILabel>(transform, "MissionSpecial/Label_Time/Label");

			_txtMission_Special = Finder.findChild<UILabel>(transform, "MissionSpecial/Label_Mission/Label");
			
			_sprSpecialBlock1 = Finder.findChild<UISprite>(transform, "MissionSpecial/BlockContainer/block1");
			_sprSpecialBlock2 = Finder.findChild<UISprite>(transform, "MissionSpecial/BlockContainer/block2");
			_sprSpecialBlock3 = Finder.findChild<UISprite>(transform, "MissionSpecial/BlockContainer/block3");



			transNormalPrison = Finder.findChild<Transform>(transform, "MissionNormal/Label_Mission_prison");
			transSpecialPrison = Finder.findChild<Transform>(transform, "MissionSpecial/Label_Mission_prison");
			
			_txtNormalPrison = Finder.findChild<UILabel>(transform, "MissionNormal/Label_Mission_prison/Label");
			_txtNormalPrison.text = Languages.instance.find("CLEAR_CONDITION_PRISION");
			
			_txtSpecialPrison = Finder.findChild<UILabel>(transform, "MissionSpecial/Label_Mission_prison/Label");
			_txtSpecialPrison.text = Languages.instance.find("CLEAR_CONDITION_PRISION");

			_gradeContainer = Finder.findChild<ClearGradeIconsContainer>(transform, "ClearGradeIconsContainer");

			textureBoss = Finder.findChild<UITexture>(transform, "ContainerMiniMap/TextureBoss");

			transBoarder = Finder.findChild<Transform>(transform, "sprBoarder");
			
			transSearchLight = Finder.findChild<Transform>(transform, "ContainerMiniMap/TextureSearchLight");
		}

		public void show(int stageNum, int timeLimit, int turnLimit, int grade, bool isBoss,
							 int isRope, int isGhost, bool isMatch, bool isQuest, bool isUnlimit = false,
							 int nBoss = 0, bool bPrison = false)
		{
			// The frame is hidden up front, and only _generateMiniBlocks turns it back on. The
			// boss path builds no minimap, so there the frame stays hidden.
			transBoarder.gameObject.SetActive(false);

			transSearchLight.gameObject.SetActive(bPrison);

			// Any nonzero rope or ghost value selects the special layout, and exactly one of the
			// two mission panels is active afterwards.
			bool isSpecialMission = (isRope != 0 || isGhost != 0);

			tranNormalMission.gameObject.SetActive(isSpecialMission == false);
			tranSpecialMission.gameObject.SetActive(isSpecialMission == true);

			if( isSpecialMission == true )
			{
				// Cleared first, so a stage without a prison shows no condition text on this
				// label.
				_txtSpecialPrison.text = string.Empty;

				if( bPrison == true)
				{
					_txtSpecialPrison.text = Languages.instance.find("CLEAR_CONDITION_PRISION");
				}
				
				// The special layout does not handle these modes. The panels are already switched
				// and the prison text is set, but the time, grade, icons and minimap keep whatever
				// an earlier call left.
				if (isUnlimit || isBoss || isMatch)
				{
					Debug.LogError("!!!!! Don't Come Here : isUnlimit Mode is true or Boss is True or isMatch is true");
					return;
				}

				// Converts seconds to mm:ss. For example, 125 gives 125/60 = 2 and 125%60 = 5,
				// shown as "02:05".
				_txtTimeLimit_Special.text = string.Format("{0}:{1}", (timeLimit / 60).ToString("00"), (timeLimit % 60).ToString("00"));
				
				_gradeContainer.grade = grade;
				
				// Later assignments win, so when both rope and ghost are nonzero the ghost text is
				// shown.
				_txtMission_Special.text = Languages.instance.find("CLEAR_CONDITION");
				if (isRope != 0)
				{
					_txtMission_Special.text = Languages.instance.find("CLEAR_CONDITION_ROPE");
				}
				if (isGhost != 0)
				{
					_txtMission_Special.text = Languages.instance.find("CLEAR_CONDITION_GHOST");
				}

				RearrangeSpecialIcon(isRope, isGhost);
				
				_generateMiniBlocks();
			}
			else
			{
				_txtMission.enabled = true;

				// The label starts with the normal condition. A prison stage replaces it, and
				// unlimited mode then replaces either.
				_txtNormalPrison.text = Languages.instance.find("CLEAR_CONDITION_NORMAL");

				if (bPrison == true)
				{
					_txtNormalPrison.text = Languages.instance.find("CLEAR_CONDITION_PRISION");
				}

				// Unlimited mode shows a turn count instead of time, so only one of the turn and
				// time rows is visible.
				if (isUnlimit == true )
				{
					transTurn.gameObject.SetActive(true);
					transTime.gameObject.SetActive(false);

					_txtTurnLimit.text = string.Format("{0}", turnLimit);

					_txtNormalPrison.text = Languages.instance.find("CLEAR_CONDITION_UNLIMIT");
				}
				else
				{
					transTurn.gameObject.SetActive(false);
					transTime.gameObject.SetActive(true);

					_txtTimeLimit.text = string.Format("{0}:{1}", (timeLimit / 60).ToString("00"), (timeLimit % 60).ToString("00"));
				}

				_gradeContainer.grade = grade;
				
				// Boss stages show a picture chosen by nBoss instead of a minimap; for example,
				// nBoss 3 loads "ui/texture/boss_stageInfo_img_3".
				if (isBoss)
				{
					_txtMission.text = Languages.instance.find("CLEAR_CONDITION_BOSS");
					string imagePath = string.Format("ui/texture/boss_stageInfo_img_{0}", nBoss);
					textureBoss.mainTexture = AssetBundleManager.instance.loadFromFile<UnityEngine.Texture2D>(imagePath);
				}
				else
				{
					_txtMission.text = Languages.instance.find("CLEAR_CONDITION_CLEAR");
					if (isRope != 0)
					{
						_txtMission.text = Languages.instance.find("CLEAR_CONDITION_ROPE");
					}
					if (isGhost != 0)
					{
						_txtMission.text = Languages.instance.find("CLEAR_CONDITION_GHOST");
					}
					_generateMiniBlocks();
				}
			}
		}

		/// <summary>
		/// Scans the shared play map and returns one icon name per rope colour present, at most
		/// three. The order is always blue, yellow, silver, whatever order the colours appear in on
		/// the map; a map with only silver and yellow ropes yields {"bl_rope_02", "bl_rope_03"}.
		/// Each flag counts its colour once, so number equals the array length, and an empty map
		/// yields an empty array.
		/// </summary>
		public string[] GetMissionRopeBlock()
		{
			int number = 0;

			bool isFirst = false;
			bool isSecond = false;
			bool isThird = false;
			
			for( int y=0; y<SharedIngameData.instance.playmap.blocks.GetLength(0); y++ )
			{
				for (int x = 0; x < SharedIngameData.instance.playmap.blocks[y].GetLength(0); x++)
				{
					if (SharedIngameData.instance.playmap.blocks[y][x] == (int)Define.BlockType.RopeBlue)
					{
						if (isFirst == false)
						{
							number++;
							isFirst = true;
						}
					}
					else if (SharedIngameData.instance.playmap.blocks[y][x] == (int)Define.BlockType.RopeYellow)
					{
						if (isSecond == false)
						{
							number++;
							isSecond = true;
						}
					}
					else if (SharedIngameData.instance.playmap.blocks[y][x] == (int)Define.BlockType.RopeSilver)
					{
						if (isThird == false)
						{
							number++;
							isThird = true;
						}
					}
				}
			}

			string[] str = new string[number];

			int index = 0;
			
			if (isFirst == true)
			{
				str[index] = strBlockRope_1;
				index++;
			}
			if (isSecond == true)
			{
				str[index] = strBlockRope_2;
				index++;
			}
			if (isThird == true)
			{
				str[index] = strBlockRope_3;
				index++;
			}
			
			return str;
		}

		/// <summary>
		/// Centres one to three icons on zero. Two icons sit at x = -35 and 35, and three at x =
		/// -70, 0 and 70. Rope icons follow the colours found on the map, not the value of nRope,
		/// while ghost icons use nGhost as a count. Any other count, such as no rope colour found
		/// or nGhost above 3, leaves the sprites as they were.
		/// </summary>
		private void RearrangeSpecialIcon(int nRope, int nGhost)
		{
			// Rope and ghost together is rejected: the method logs an error and leaves the icons
			// unchanged.
			if (nRope != 0 && nGhost != 0)
			{
				Debug.LogError("!!!!! Don't Come Here");
				return;
			}

			float gap = 35;
			
			if (nRope != 0)
			{
				string[] str = GetMissionRopeBlock();
				if (str.Length == 1)
				{
					_sprSpecialBlock1.gameObject.SetActive(true);
					_sprSpecialBlock2.gameObject.SetActive(false);
					_sprSpecialBlock3.gameObject.SetActive(false);
					
					_sprSpecialBlock1.spriteName = str[0];
					_sprSpecialBlock1.transform.localPosition = Vector3.zero;
				}
				else if (str.Length == 2)
				{
					_sprSpecialBlock1.gameObject.SetActive(true);
					_sprSpecialBlock2.gameObject.SetActive(true);
					_sprSpecialBlock3.gameObject.SetActive(false);

					_sprSpecialBlock1.spriteName = str[0];
					_sprSpecialBlock1.transform.localPosition = new Vector3(-gap, 0, 0);

					_sprSpecialBlock2.spriteName = str[1];
					_sprSpecialBlock2.transform.localPosition = new Vector3(gap, 0, 0);
				}
				else if (str.Length == 3)
				{
					_sprSpecialBlock1.gameObject.SetActive(true);
					_sprSpecialBlock2.gameObject.SetActive(true);
					_sprSpecialBlock3.gameObject.SetActive(true);
					
					_sprSpecialBlock1.spriteName = str[0];
					_sprSpecialBlock1.transform.localPosition = new Vector3(-gap * 2, 0, 0);

					_sprSpecialBlock2.spriteName = str[1];
					_sprSpecialBlock2.transform.localPosition = new Vector3(0, 0, 0);

					_sprSpecialBlock3.spriteName = str[2];
					_sprSpecialBlock3.transform.localPosition = new Vector3(gap * 2, 0, 0);
				}
			}
			
			if (nGhost != 0)
			{
				if (nGhost == 1)
				{
					_sprSpecialBlock1.gameObject.SetActive(true);
					_sprSpecialBlock2.gameObject.SetActive(false);
					_sprSpecialBlock3.gameObject.SetActive(false);

					_sprSpecialBlock1.spriteName = strBlockGhost_1;
					_sprSpecialBlock1.transform.localPosition = Vector3.zero;
				}
				else if (nGhost == 2)
				{
					_sprSpecialBlock1.gameObject.SetActive(true);
					_sprSpecialBlock2.gameObject.SetActive(true);
					_sprSpecialBlock3.gameObject.SetActive(false);

					_sprSpecialBlock1.spriteName = strBlockGhost_1;
					_sprSpecialBlock1.transform.localPosition = new Vector3(-gap, 0, 0);

					_sprSpecialBlock2.spriteName = strBlockGhost_2;
					_sprSpecialBlock2.transform.localPosition = new Vector3(gap, 0, 0);
				}
				else if (nGhost == 3)
				{
					_sprSpecialBlock1.gameObject.SetActive(true);
					_sprSpecialBlock2.gameObject.SetActive(true);
					_sprSpecialBlock3.gameObject.SetActive(true);
					
					_sprSpecialBlock1.spriteName = strBlockGhost_1;
					_sprSpecialBlock1.transform.localPosition = new Vector3(-gap * 2, 0, 0);

					_sprSpecialBlock2.spriteName = strBlockGhost_2;
					_sprSpecialBlock2.transform.localPosition = new Vector3(0, 0, 0);

					_sprSpecialBlock3.spriteName = strBlockGhost_3;
					_sprSpecialBlock3.transform.localPosition = new Vector3(gap * 2, 0, 0);
				}
			}
		}

		/// <summary>
		/// Reuses the template SpBlockBackground for cell (0,0) and clones it for every other
		/// occupied cell. When (0,0) is occupied, later clones copy the template's already-changed
		/// state. Empty (0) and border cells get no tile; a border cell only sets the flag that
		/// shows the frame.
		/// </summary>
		private void _generateMiniBlocks()
		{
			int r = 0;

			Transform tran = Finder.findChild(transform, "ContainerMiniMap");
			UISprite sp = Finder.findChild<UISprite>(tran, "SpBlockBackground");
			
			// The minimap takes the place of the boss picture. The template stays hidden unless
			// cell (0,0) reuses it.
			textureBoss.gameObject.SetActive(false);
			sp.gameObject.SetActive(false);

			// Tiles are laid out as if the grid were 9 columns by 11 rows around the container
			// centre, whatever the map's real size.
			int wid = 9;
			int hei = 11;


			bool isBoarder = false;

			for ( int i = 0; i < SharedIngameData.instance.playmap.blocks.Length; i++)
			{
				for (int j = 0; j < SharedIngameData.instance.playmap.blocks[i].Length; j++)
				{
					 r = SharedIngameData.instance.playmap.blocks[i][j];
					if ( r != 0 && r != (int)Define.BlockType.Border)
					{
						UISprite sprite;
						if (i == 0 && j == 0)
						{
							sprite = sp;

						}
						else
						{
							sprite = GameObject.Instantiate(sp);
						}

						_blockImgSetting(sprite, r);
						

						sprite.transform.parent = tran;
						sprite.transform.localScale = Vector3.one;
						sprite.SetDimensions((int)sp.localSize.x, (int)sp.localSize.y);
						// With a tile size of w by h, this reduces to x = -4.5w + (w-1)j and y =
						// 5.5h - (h-1)i, so adjacent tiles overlap by one unit. With w = h = 20,
						// cell (0,0) lands at (-90, 110) and cell (1,1) at (-71, 91).
						sprite.transform.localPosition = new Vector3(
							-1 * sp.localSize.x / 2 - (wid / 2f) * (sp.localSize.x) + (sp.localSize.x - 1) * j + sp.localSize.x / 2,
							sp.localSize.y / 2 + (hei / 2f) * (sp.localSize.y) - (sp.localSize.y - 1) * i - sp.localSize.y / 2,
							sp.transform.localPosition.z);

						sprite.gameObject.layer = tran.gameObject.layer;

						sprite.gameObject.SetActive(true);

						sprite.name = "block_" + i + "_" + j;

						// The background sprite's own image is blanked; the tile picture sits on
						// its SpBlockImg child, set by _blockImgSetting above.
						sprite.spriteName = string.Empty;
					}
					else if (r == (int)Define.BlockType.Border)
					{
						isBoarder = true;
                    }
				}
			}

			if (isBoarder == true)
			{
				transBoarder.gameObject.SetActive(true);
			}
			else
			{
				transBoarder.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Sets the picture on the SpBlockImg child of spBlock according to the block type. Named
		/// types map to fixed prefixes; for example, Generator gives "preview_block_03".
		/// </summary>
		private void _blockImgSetting(UISprite spBlock, int BlockType)
		{
			UISprite spriteInst = Finder.findChild<UISprite>(spBlock.transform, "SpBlockImg");

			switch (BlockType)
			{
				case (int)Define.BlockType.Ninja_Normal:
					// TILE_PREFIX_NINJA contains no "##", so this Replace returns "05" unchanged
					// and the name becomes "preview_block_05".
					string strReplace = TILE_PREFIX_NINJA.Replace(TILE_PREFIX_REPLACE, "1");
					spriteInst.spriteName = TILE_NAME.Replace(TILE_PREFIX_REPLACE, strReplace);
					break;

				case (int)Define.BlockType.Generator:
					spriteInst.spriteName = TILE_NAME.Replace(TILE_PREFIX_REPLACE, TILE_PREFIX_BLOCK);
					break;

				case (int)Define.BlockType.Border:
					spriteInst.spriteName = null;
					break;

				case (int)Define.BlockType.Question:
					spriteInst.spriteName = TILE_NAME.Replace(TILE_PREFIX_REPLACE, TILE_PREFIX_QUESTION);
					break;

				case (int)Define.BlockType.TurnPlus:

					spriteInst.spriteName = TILE_NAME.Replace(TILE_PREFIX_REPLACE, TILE_PREFIX_TURN);
					break;

				case (int)Define.BlockType.Locker1:
				case (int)Define.BlockType.Locker2:
				case (int)Define.BlockType.Locker3:
					spriteInst.spriteName = TILE_NAME.Replace(TILE_PREFIX_REPLACE, TILE_PREFIX_LOCKER_GREEN);
					break;

				case (int)Define.BlockType.KeyWithBlock1:
				case (int)Define.BlockType.KeyWithBlock2:
				case (int)Define.BlockType.KeyWithBlock3:
					spriteInst.spriteName = TILE_NAME.Replace(TILE_PREFIX_REPLACE, TILE_PREFIX_LOCKER_BLOCK_GREEN);
					break;

				case (int)Define.BlockType.RopeBlue:
				case (int)Define.BlockType.RopeYellow:
				case (int)Define.BlockType.RopeSilver:

					spriteInst.spriteName = TILE_NAME.Replace(TILE_PREFIX_REPLACE, TILE_PREFIX_ROPE_BLUE);
					break;

				default:
					// Unnamed types are grouped by hundreds, so 207 falls in 200; the int division
					// already truncates. The ID_Number group gets the number tile, ID_INVALID
					// keeps the current sprite name, and any other group gets "preview_block_01".
					switch (Mathf.FloorToInt(BlockType / 100) * 100)
					{
						case (int)Define.BlockType.ID_Number:
							int nIndex = BlockType - (int)Define.BlockType.ID_Number;
							
							spriteInst.spriteName = TILE_NAME.Replace(TILE_PREFIX_REPLACE, TILE_PREFIX_NUMBER);
							break;
						case (int)Define.BlockType.ID_INVALID:
							break;

						default:
							spriteInst.spriteName = TILE_NAME.Replace(TILE_PREFIX_REPLACE, TILE_PREFIX_NORMAL);
							break;
					}
					
					break;
			}
		}

		
	}
}
