/*
 * Each report method turns an enum's name or a string into a kind:value entry through _send, which
 * drops it until Init has run, then appends it to events and writes it to the Unity log.
 */
using UnityEngine;
using Evrera;

/// <summary>
/// Reports the player's first-time steps, retention events, cohorts and purchases to the analytics
/// service. The service's SDK is not part of the game: the events are logged and kept in order.
/// </summary>
public class ADBrixManager : BaseSingleton<ADBrixManager>
{
	/// <summary>
	/// The names of these values are what gets recorded, through ToString, so renaming one changes
	/// the event text.
	/// </summary>
	public enum eFirstTimeExperience
	{
		start_01_intro,
		start_02_terms,
		start_06_tutorial,
		start_07_clear,
		start_08_check,
		start_09_stage2,
		start_10_stage3,
		start_11_stage4,
		start_12_stage5,
		start_13_stage10,
		start_14_stage15,
		play_battlecoin,
		play_battlesausage,
	}

	public enum eRetentions
	{
		ad_coinx2,
		ad_time,
		ad_watch,
		battle_coin,
		battle_sausage,
		character_levelup,
		character_ticketcoin,
		character_ticketdia,
		main_shop,
		menu_battle,
		menu_character,
		menu_map,
		menu_mission,
		menu_moregames,
		menu_news,
		menu_rank,
		reward_starbox,
		reward_timebox,
		shop_stage,
	}

	public enum eCohort
	{
		under_1500_won,
		under_3000_won,
		under_6000_won,
		under_12000_won,
		under_30000_won,
		under_60000_won,
		under_90000_won,
		over_90000_won,
	}

	/// <summary>
	/// Starts false, so any report made before Init is dropped, not queued.
	/// </summary>
	private bool _initialized = false;
	/// <summary>
	/// Entries look like "fte:start_01_intro" or "retention:menu_map".
	/// </summary>
	public System.Collections.Generic.List<string> events = new System.Collections.Generic.List<string>();

	public void Init()
	{
		_initialized = true;
	}

	public void FirstTimeExperience(eFirstTimeExperience type)
	{
		_send("fte", type.ToString());
	}

	public void Retention(eRetentions type)
	{
		_send("retention", type.ToString());
	}

	/// <summary>
	/// The slot is folded into the kind, so slot 2 with "under_3000_won" gives
	/// "cohort2:under_3000_won".
	/// </summary>
	public void SetCustomCohort(int slot, string cohort)
	{
		_send("cohort" + slot, cohort);
	}

	public void CompletePurchase(string caller, Api.STProduct product)
	{
		_send("purchase", caller);
	}

	private void _send(string kind, string value)
	{
		if (!_initialized)
			return;
		events.Add(kind + ":" + value);
		Debug.Log("[ADBrix] " + kind + " " + value);
	}
}
