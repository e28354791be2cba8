using System;
using System.IO;
using System.Linq;
using Evrera;
using Game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class WinScratchTests : GameTest
	{
		StringWriter o = new StringWriter();

		void Dump(Transform t, string ind)
		{
			UILabel l = t.GetComponents<UILabel>().FirstOrDefault();
			o.WriteLine(ind + t.name + (t.gameObject.activeSelf ? "" : " (off)") + (l != null && !string.IsNullOrEmpty(l.text) ? " \"" + l.text + "\"" : "") + " [" + string.Join(",", t.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name)) + "]");
			for (int i = 0; i < t.childCount; i++) Dump(t.GetChild(i), ind + "  ");
		}
		void DumpWin() { var w = WindowsManager.instance.current(); o.WriteLine("current=" + w + " count=" + WindowsManager.instance.count); if (w != null) Dump(w.transform, ""); }
		void Errs() { foreach (var e in Engine.errors) o.WriteLine("ERR " + e); Engine.errors.Clear(); }
		void Save(string n) { File.WriteAllText("/tmp/winrun/" + n + ".txt", o.ToString()); }

		void Open(string name, Action open, string closeBtn)
		{
			try
			{
				open();
				Engine.RunFrames(30);
				Errs(); DumpWin();
				var w = WindowsManager.instance.current();
				if (w != null && closeBtn != null)
				{
					var b = w.transform.Find(closeBtn);
					o.WriteLine("tap " + closeBtn + " -> " + b + " mother=" + b.GetComponent<ButtonForNGUI>().mother + " enable=" + b.GetComponent<ButtonForNGUI>().enable + " touch=" + TouchConfig.enable + " mini=" + PreLoader.instance.isMiniLoading() + " active=" + b.gameObject.activeInHierarchy);
					UICamera.Tap(b.gameObject);
					Engine.RunFrames(30);
					Errs();
					o.WriteLine("after close: current=" + WindowsManager.instance.current() + " count=" + WindowsManager.instance.count);
				}
			}
			catch (Exception e) { o.WriteLine("EXC " + e); }
			Save(name);
		}

		WindowParam P(params object[] kv) { var p = new WindowParam(); for (int i = 0; i < kv.Length; i += 2) p[(string)kv[i]] = kv[i + 1]; return p; }

		[Fact] public void ShopLaw() { var p = P("state", "dailydeals"); p.aniType = WindowAniType.THREAD_DROP; Open("shoplaw", () => WindowsManager.instance.show<UIShop2018>("ui/ui_shop_2018", p, true, false), "Container_0/btnlaw"); }
		void Seq(string name, Action open, params string[] taps)
		{
			try
			{
				open();
				Engine.RunFrames(30);
				Errs(); DumpWin();
				foreach (var t in taps)
				{
					var w = WindowsManager.instance.current();
					o.WriteLine("---- tap " + t);
					UICamera.Tap(w.transform.Find(t).gameObject);
					Engine.RunFrames(30);
					Errs(); DumpWin();
				}
			}
			catch (Exception e) { o.WriteLine("EXC " + e); }
			Save(name);
		}
		[Fact] public void SocialCouple() => Seq("socialcouple", () => WindowsManager.instance.show<UISocial>("storyworld/ui_social", P(), false, true), "Container_0/tab_4");
		[Fact] public void PostInvite() => Seq("postinvite", () => WindowsManager.instance.show<UIPost>("storyworld/ui_post", P(), false, true), "tab_3");
		[Fact] public void Post2018() => Seq("post2018", () => WindowsManager.instance.show<UIPost2018>("storyworld/ui_post2018", P(), false, true));
		[Fact] public void DrawChance() => Seq("drawchance", () => WindowsManager.instance.dialogue<UIDrawChance2018>("ui/ui_drawchance2018", P("tab", CharacterSummonType.NORMAL)));
		[Fact] public void StagePvpViaReady()
		{
			var p = P("stage", 1); p.aniType = WindowAniType.THREAD_DROP;
			Seq("stagepvp2", () => {
				WindowsManager.instance.show<UIStageReady>("ui/ui_stageReady", p);
				Engine.RunFrames(30);
				var r = WindowsManager.instance.current();
				typeof(UIStageReady).GetMethod("_reqPvpMatch", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(r, new object[] { 1 });
				Engine.RunUntil(() => WindowsManager.instance.current() is StagePVPRoomWindow, 300);
				Engine.RunFrames(120);
			});
		}
		[Fact] public void AskDialog() => Open("ask", () => WindowsManager.instance.ShowMsgAskDialog("q?", m => o.WriteLine("onClose ok=" + ((WindowParam)m)["ok"])), "btnOK");
		[Fact] public void Law() => Open("law", () => WindowsManager.instance.ShowLawMessageOpen(), "btnClose");
		[Fact] public void Lack() => Open("lack", () => WindowsManager.instance.ShowLackOfHeartWindow(P()), "btnCancel");
		[Fact] public void Present() => Open("present", () => WindowsManager.instance.show<PresentWindow>("ui/ui_presentWindow", P("title", "T", "desc", "D"), true), "btnOK");
		[Fact] public void StageDetail() => Open("stagedetail", () => WindowsManager.instance.show<StageDetailWindow>("worldmap/stageDetailWindow", P("stage", 3)), "btnClose");
		[Fact] public void MiniProfile() => Open("miniprofile", () => WindowsManager.instance.showMiniProfile("123", m => o.WriteLine("closed")), "buttons/btnClose");
		[Fact] public void Special() => Open("special", () => WindowsManager.instance.show<SpecialShop>("storyworld/ui_specialShop", P(), false, true), "foundation/btnClose");
		[Fact] public void SajuProfile() => Open("sajuprofile", () => WindowsManager.instance.show<UISajuProfile>("storyworld/ui_sajuProfile", P(), false, true), "foundation/btnClose");
		[Fact] public void SajuInput() => Open("sajuinput", () => WindowsManager.instance.show<UISajuInput2018>("storyworld/ui_sajuInput2018", P(), false, true), "foundation/btnClose");
		[Fact] public void InviteWait() => Open("invitewait", () => WindowsManager.instance.dialogue<PVPResultInviteWaitWindow>("ui/ui_pvpResultInviteWaitWindow", P("msg", "wait"), true), "btnCancel");
		[Fact] public void BuyWin() => Open("buy", () => WindowsManager.instance.dialogue<UIBuyWindow>("ui/ui_buyWindow", P("msg", "buy?", "purchasePrice", 1200, "purchaseMethod", 2)), "btnCancel");
		[Fact] public void StagePvp() => Open("stagepvp", () => WindowsManager.instance.show<StagePVPRoomWindow>("ui/ui_roomPVPWindow", P()), null);
		[Fact] public void ClearCoop() => Open("clearcoop", () => WindowsManager.instance.show<ResultStageClearCoopWindow>("ui/ui_resultClearCooperationWindow", P("clearTime", 125f, "response", new Api.Response { msg = "SUCCESS", result = new Api.Result { gameResult = new Api.STGameResult { score = 12345, clearGrade = 2, clearCoin = 10 } } }), false, true), "Container_0/foundation/btnClose");
	}
}
