/*
 * Converts between the server-side STUserCharacter record and the client MCharacter and
 * MUserCharacter models. In every conversion that fills a grade, the grade comes from
 * CharacterInspector metadata rather than from the record. Conversions toward MCharacter fall back
 * to the code "NONE" with zero grade and level, while adapterUserCharacterData returns null for a
 * character the inspector cannot find. adaptSingleCharacter and adapterSingleCharacter both locate
 * the active character by scanning Player.instance.ownCharacters.
 */
using System;
using System.Collections.Generic;
using Api;

namespace Game
{
	public class MUserCharacter
	{
		/// <summary>
		/// Holds the character enum name as a string, as written by adapterUserCharacterData.
		/// </summary>
		public string character;
		public int level;
		public int grade;
	}


	public class CharacterDataUtil
	{

		/// <summary>
		/// Returns null rather than a default object when CharacterInspector does not know the
		/// character, so callers must check the result.
		/// </summary>
		public static MUserCharacter adapterUserCharacterData(STUserCharacter userCharacter)
		{
			MUserCharacter mCharacter = null;
			MCharacter find = CharacterInspector.instance.findCharacter(userCharacter.character);
				
			if (find != null)
			{
				mCharacter = new MUserCharacter();
				mCharacter.character = userCharacter.character.ToString();
				// Grade is read from character metadata by the enum's name, not from the user
				// record.
				mCharacter.grade = CharacterInspector.instance.findCharacterMeta(userCharacter.character.ToString()).grade;
				mCharacter.level = userCharacter.level;
			}

			return mCharacter;
		}

        public static MCharacter adaptSingleCharacter()
        {
            // Linear scan in which the first owned entry matching the active character wins; null
            // comes back when the active character is not owned.
            for (int n = 0; n < Player.instance.ownCharacters.Length; ++n)
            {
                if (Player.instance.m.activeCharacter == Player.instance.ownCharacters[n].character)
                {
                    return adapterMCharacter(Player.instance.ownCharacters[n]);
                }
            }
            return null;
        }

        public static MCharacter[] adapterSingleCharacter()
        {
            // Fixed two-slot result: slot 0 gets the active character when it is owned, and slot 1
            // keeps its "NONE" placeholder.
            MCharacter[] mChar = new MCharacter[2];
            mChar[0] = new MCharacter();
            mChar[1] = new MCharacter();

            mChar[0].code = "NONE";
            mChar[1].code = "NONE";
            
            for (int n = 0; n < Player.instance.ownCharacters.Length; ++n)
            {
                if (Player.instance.m.activeCharacter == Player.instance.ownCharacters[n].character)
                {
                    //임시 대응 mChar[0, 1] 고정
                    mChar[0] = adapterMCharacter(Player.instance.ownCharacters[n]);
                }
            }

            // Codes that CharacterInspector cannot resolve are reset to "NONE".
            if(CharacterInspector.instance.findCharacter(mChar[0].code) == null)
                mChar[0].code = "NONE";
            if (CharacterInspector.instance.findCharacter(mChar[1].code) == null)
                mChar[1].code = "NONE";

            // Final pass so both slots end up as objects with a non-null code.
            for (int n = 0; n < 2; ++n)
            {
                if (mChar[n] == null)
                    mChar[n] = new MCharacter();

                if (mChar[n].code == null)
                    mChar[n].code = "NONE";
            }

            return mChar;
        }

        public static MCharacter adapterMCharacter(STUserCharacter stUser)
        { //보유하지 않은 케릭터는 NONE
            MCharacter mChar = new MCharacter();

            // These defaults stand when stUser is null, giving the same "NONE" shape that unowned
            // characters get.
            mChar.code = "NONE";
            mChar.grade = 0;
            mChar.level = 0;

            if (stUser != null)
            {
                mChar.code = stUser.character.ToString();
                mChar.grade = CharacterInspector.instance.findCharacterMeta(stUser.character.ToString()).grade;
                mChar.level = stUser.level;
            }
            return mChar;
        }

        public static STUserCharacter adapterSTCharacter(MCharacter mChar)
        {
            STUserCharacter stChar = new STUserCharacter();

            // amount is never copied from the MCharacter and stays 0; character stays NONE only
            // when mChar is null.
            stChar.character = Api.EnumCharacter.NONE;
            stChar.amount = 0;
            stChar.level = 0;

            if (mChar != null)
            {
                // Enum.Parse is case-sensitive and throws ArgumentException when code is not an
                // EnumCharacter member name; the "NONE" placeholder parses back to
                // EnumCharacter.NONE.
                stChar.character = (Api.EnumCharacter)System.Enum.Parse(typeof(Api.EnumCharacter), mChar.code);
                stChar.level = mChar.level;
            }

            return stChar;
        }

        private static MCharacter[] _listToArray (List<MCharacter> ownChar)
        {
            // Copies element by element into an array of the same length; an empty list yields an
            // empty array.
            MCharacter[] mAryChar = new MCharacter[ownChar.Count];
            for (int n = 0; n < ownChar.Count; ++n)
            {
                mAryChar[n] = ownChar[n];
            }
            return mAryChar;
        }

    }
}
