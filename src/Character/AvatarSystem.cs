using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Evrera;
using Api;
using Game;

namespace Character
{
	/// <summary>
	/// Dresses the characters' spine objects: which character a spine shows (its skeleton data
	/// from the asset bundle "character/spine_code/code_SkeletonData"), the parts it wears, the
	/// animation it plays and at what speed, and its order in its sorting layer.
	/// </summary>
	public class AvatarSystem
	{
		/// <summary>
		/// The animations that a tap on the character goes through in turn.
		/// </summary>
		private static readonly string[] NEXT_ANIMATIONS = { "idle", "win" };

		private static AvatarSystem _instance = null;

		public static AvatarSystem instance
		{
			get
			{
				if ( null == _instance )
				{
					_instance = new AvatarSystem( );
				}
				return _instance;
			}
		}

		private class Avatar
		{
			public string characterCode;
			public int[] parts;
			public string animation;
		}

		private Dictionary<GameObject, Avatar> _avatars = new Dictionary<GameObject, Avatar>( );
		private CSVParser _csvParts = null;

		/// <summary>
		/// Shows the character on the spine. With isBasicParts the character wears its basic parts.
		/// </summary>
		public void change( GameObject goSpine, string strCharacterCode, bool isBasicParts = true )
		{
			SkeletonAnimation skeleton = _skeleton( goSpine );
			if ( null == skeleton || string.IsNullOrEmpty( strCharacterCode ) )
			{
				return;
			}

			string code = strCharacterCode.ToLower( );
			SkeletonDataAsset data = AssetBundleManager.instance.loadFromFile<SkeletonDataAsset>( "character/spine_" + code + "/" + code + "_SkeletonData" );
			if ( null == data )
			{
				MonoConsole.warnning( "404 not found", strCharacterCode );
				return;
			}

			skeleton.skeletonDataAsset = data;
			skeleton.Initialize( true );

			Avatar avatar = _avatar( goSpine );
			avatar.characterCode = strCharacterCode;
			avatar.animation = null;
			if ( isBasicParts )
			{
				equip( goSpine, null );
			}
		}

		/// <summary>
		/// Puts the parts on the spine's character; none gives it its basic look.
		/// </summary>
		public void equip( GameObject goSpine, int[] parts )
		{
			SkeletonAnimation skeleton = _skeleton( goSpine );
			if ( null == skeleton )
			{
				return;
			}

			_avatar( goSpine ).parts = null == parts ? null : (int[])parts.Clone( );
			if ( null != skeleton.skeleton )
			{
				skeleton.skeleton.SetSkin( skeleton.initialSkinName );
				skeleton.skeleton.SetSlotsToSetupPose( );
			}
		}

		/// <summary>
		/// Shows one of the player's characters (the active one when no code is given) in the
		/// parts it wears, and plays the animation when one is given.
		/// </summary>
		public void equipMyCharacterParts( GameObject goSpine, string strCharacterCode = null, string strAnimationName = null, bool isLoop = false, float fSpeed = 1f )
		{
			if ( string.IsNullOrEmpty( strCharacterCode ) )
			{
				if ( null == Player.instance.m )
				{
					return;
				}
				strCharacterCode = Player.instance.m.activeCharacter.ToString( );
			}

			change( goSpine, strCharacterCode, true );
			if ( !string.IsNullOrEmpty( strAnimationName ) )
			{
				play( goSpine, strAnimationName, isLoop, fSpeed );
			}
		}

		public void play( GameObject goSpine, string strAnimationName, bool isLoop = false, float fSpeed = 1f )
		{
			SkeletonAnimation skeleton = _skeleton( goSpine );
			if ( null == skeleton || null == skeleton.state || string.IsNullOrEmpty( strAnimationName ) )
			{
				return;
			}

			skeleton.timeScale = fSpeed;
			skeleton.state.SetAnimation( 0, strAnimationName, isLoop );
			_avatar( goSpine ).animation = strAnimationName;
		}

		/// <summary>
		/// Plays the animation that follows the one playing, looping.
		/// </summary>
		public void playNextAnimation( GameObject goSpine )
		{
			if ( null == _skeleton( goSpine ) )
			{
				return;
			}

			int index = System.Array.IndexOf( NEXT_ANIMATIONS, _avatar( goSpine ).animation );
			play( goSpine, NEXT_ANIMATIONS[ ( index + 1 ) % NEXT_ANIMATIONS.Length ], true );
		}

		public void setSpeed( GameObject goSpine, float fSpeed )
		{
			SkeletonAnimation skeleton = _skeleton( goSpine );
			if ( null != skeleton )
			{
				skeleton.timeScale = fSpeed;
			}
		}

		/// <summary>
		/// Seconds the animation lasts on the spine's character, 0 when unknown.
		/// </summary>
		public float GetAnimationDuration( GameObject goSpine, string strAnimationName )
		{
			SkeletonAnimation skeleton = _skeleton( goSpine );
			if ( null == skeleton || null == skeleton.skeletonDataAsset )
			{
				return 0f;
			}

			Spine.Animation animation = skeleton.skeletonDataAsset.GetSkeletonData( true ).FindAnimation( strAnimationName );
			return null == animation ? 0f : animation.Duration;
		}

		public void SetOrderinlayer( GameObject goSpine, int nOrder )
		{
			if ( null == goSpine )
			{
				return;
			}

			MeshRenderer renderer = goSpine.GetComponent<MeshRenderer>( );
			if ( null != renderer )
			{
				renderer.sortingOrder = nOrder;
			}
		}

		/// <summary>
		/// Takes the character off the spine.
		/// </summary>
		public void clear( GameObject goSpine )
		{
			SkeletonAnimation skeleton = _skeleton( goSpine );
			if ( null != skeleton && null != skeleton.state )
			{
				skeleton.state.ClearTracks( );
			}
			if ( null != goSpine )
			{
				_avatars.Remove( goSpine );
			}
		}

		/// <summary>
		/// The part as the parts shop shows it, from the parts table (table/characterParts), or
		/// null when the table has no such part.
		/// </summary>
		public STClientParts findClientPartMeta( int nPartsCode )
		{
			if ( null == _csvParts )
			{
				TextAsset txt = AssetBundleManager.instance.loadFromFile<TextAsset>( "table/characterParts" );
				if ( null == txt || string.IsNullOrEmpty( txt.text ) )
				{
					return null;
				}
				_csvParts = new CSVParser( ).parse( txt.text );
			}

			string key = nPartsCode.ToString( );
			if ( null == _csvParts[ key ] )
			{
				return null;
			}
			return _csvParts.find<STClientParts>( key );
		}

		private SkeletonAnimation _skeleton( GameObject goSpine )
		{
			if ( null == goSpine )
			{
				return null;
			}
			return goSpine.GetComponent<SkeletonAnimation>( );
		}

		private Avatar _avatar( GameObject goSpine )
		{
			Avatar avatar;
			if ( !_avatars.TryGetValue( goSpine, out avatar ) )
			{
				avatar = new Avatar( );
				_avatars[ goSpine ] = avatar;
			}
			return avatar;
		}
	}
}
