/*
 * Turns an encrypted, Base64-encoded match record into a userInfo. It decrypts with Rijndael in
 * ECB mode using a key decoded from the token, reads the UTF-8 text as JSON into MUserMatch, and
 * copies its fields across. When the record has no match ranking, it returns a fallback entry tied
 * to the current player.
 */
using UnityEngine;
using System;

using Api;

namespace Game
{
	public class CryptUtility
	{
		/// <summary>
		/// Construction always throws, so the type is used only through its static method.
		/// </summary>
		public CryptUtility ()
		{
			throw new UnityException ("static class");
		}

		/// <summary>
		/// Both arguments must be valid Base64, and the decoded key must be 16, 24 or 32 bytes
		/// long, or decoding or the key assignment throws before any JSON is read.
		/// </summary>
		public static userInfo Decrpyt(string encryptedInfo, string _token)
		{
			MonoConsole.log(new string[] { "decrpyt", encryptedInfo });

			System.Security.Cryptography.RijndaelManaged RijndaelCipher = new System.Security.Cryptography.RijndaelManaged();
			RijndaelCipher.Key = Convert.FromBase64String(_token); //token
			RijndaelCipher.Mode = System.Security.Cryptography.CipherMode.ECB;
			RijndaelCipher.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
			
			System.Security.Cryptography.ICryptoTransform transform = RijndaelCipher.CreateDecryptor();
			
			string _decrypt;
			
			byte[] _srcByte = Convert.FromBase64String(encryptedInfo); //문자열을 바이트배열로 변환해줌.
			// TransformFinalBlock decrypts the whole buffer in one call and strips the PKCS7
			// padding; a wrong key normally fails here with a padding error.
			byte[] _decrypedByte = transform.TransformFinalBlock(_srcByte, 0, _srcByte.Length); //바이트 배열로 예전 문자열형태롤 해독함
			_decrypt = System.Text.Encoding.UTF8.GetString( _decrypedByte );
			
			MUserMatch _data = JsonFx.Json.JsonReader.Deserialize<MUserMatch>( _decrypt );

			userInfo _info = new userInfo();

			// Fields are copied only when matchRanking exists, and gameFriend is read without a
			// check, so it must be present whenever matchRanking is.
			if (_data.matchRanking != null)
			{
				_info.mid = _data.matchRanking.gameFriend.mid;
				_info.name = _data.matchRanking.gameFriend.displayName;
				_info.rank = _data.matchRanking.ranking;
				_info.mine = _data.matchRanking.mine;
				_info.win = _data.win;
				_info.lose = _data.lose;
				_info.npc = _data.npc;
				_info.matchRanking = _data.matchRanking;
			}
			else
			{
				// 로켓런치
				_info.matchRanking = new MMatchRanking ();
				// The fallback is an empty ranking record with a fixed display name, owned by the
				// local player, marked as mine, with rank, wins and losses at zero.
				_info.mid = Player.instance.m.mid;
				_info.name = "로켓런치";
				_info.rank = 0;
				_info.win = 0;
				_info.lose = 0;
				_info.mine = true;
				_info.npc = false;
			}

			MonoConsole.log (new string[] { " [DeCrypt LOG] : " + _decrypt });


			return _info;
		}
	}
}
