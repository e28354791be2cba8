/*
 * Shows the result of a parts draw. init checks that the window param carries code, name and
 * charName, then plays a sound effect. It then fills an icon loaded from the asset-bundle path
 * characterparts/<code>, the part name and the character name. OK closes the window. Equip first
 * writes isEquip = true into the same param, so whatever handles the close can tell which button
 * was pressed. The icon, name and fade effect stay hidden from _onAwake until the display step
 * runs.
 */
using Evrera;
using System;
using UnityEngine;

namespace Game {
	public class UIPartsGachaResult : MonoWindow {
		ButtonForNGUI _btnOK;
		ButtonForNGUI _btnEquip;

		UILabel _txtTitle;
		UILabel _txtName;
		UILabel _txtCharName;
		UITexture _texIcon;
		UISprite _sprEffectFade;

		protected override void _onAwake() {
			// 親とカメラの初期化
			base._onAwake();

			// ボタンの取得
			_btnOK = Finder.findChild<ButtonForNGUI>(transform, "btnOK");
			_btnOK.onMouseClick = _onClickOK;

			_btnEquip = Finder.findChild<ButtonForNGUI>(transform, "btnEquip");
			_btnEquip.onMouseClick = _onClickEquip;

			// 初期化
			_txtTitle = Finder.findChild<UILabel>(transform, "txtTitle");
			_txtName = Finder.findChild<UILabel>(transform, "txtName");
			_txtCharName = Finder.findChild<UILabel>(transform, "txtCharName");
			_texIcon = Finder.findChild<UITexture>(transform, "icon");
			(_texIcon).gameObject.SetActive(false);
			(_txtName).gameObject.SetActive(false);
			_sprEffectFade = Finder.findChild<UISprite>(transform, "EffectFade");
			(_sprEffectFade).gameObject.SetActive(false);
		}

		public override void init() {

			base.init();

			// Show() の引数が無ければそのまま return
			if (param == null) {
				return;
			}

			if (param["code"] == null) {
				return;
			}
			if (param["name"] == null) {
				return;
			}
			if (param["charName"] == null) {
				return;
			}

			// 効果音を再生
			SoundManager.instance.play("se_0", 0.0f, 1, 1.0f, -1);

			// 初期化完了フラグ
			_initialized = true;
			// Global input and buttons are switched off here and switched back on inside
			// DelayedPlayAniDisplayItem, which is reached in this same call.
			DeviceInputManager.instance.enable = false;
			ButtonForNGUI.globalEnable = false;
			_btnOK.gameObject.SetActive(false);

			DelayedPlayAniDisplayItem(Convert.ToInt32(param["code"]), param["name"] as string, param["charName"] as string);
		}
		private void DelayedPlayAniDisplayItem(int code, string name, string charName)
		{
			_texIcon.gameObject.SetActive(true);
			_txtName.gameObject.SetActive(true);
			_sprEffectFade.gameObject.SetActive(true);

			DeviceInputManager.instance.enable = true;
			ButtonForNGUI.globalEnable = true;

			_btnOK.gameObject.SetActive(true);

			// For code 1203 the texture is loaded from characterparts/1203.
			_texIcon.mainTexture = AssetBundleManager.instance.loadFromFile<Texture2D>("characterparts/" + code);
			_txtName.text = name;
			// charName is only a lookup key; the label shows the name of the character found, not
			// the raw key.
			_txtCharName.text = CharacterInspector.instance.findCharacter(charName).name;
		}

		private void _onClickOK(MouseEvent2D evt) {

			hide();
		}

		private void _onClickEquip(MouseEvent2D evt) {

			// Set before hide so the flag is already in param when the close is handled.
			param["isEquip"] = true;
			hide();
		}
	}
}
