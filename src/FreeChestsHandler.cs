using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The free chests tile of the shop. Each slot matches one GameData free chest: once its time has
/// come, the slot's button opens its chest for free and the next one is due ChestCooldownSeconds
/// later. Nothing is shown or opened before InitFreeChests (the daily reward tutorial unlocks
/// free chests).
/// </summary>
public class FreeChestsHandler : MonoBehaviour
{
	[Serializable]
	public class FreeChestSlot
	{
		public Button OpenButton;
		public Text TimerText;
		public GameObject ReadyObject;
		public TokenCurrencyChest Chest;
	}

	public List<FreeChestSlot> Slots;
	public ChestOpeningPanelHandler ChestOpeningPanel;
	public long ChestCooldownSeconds = 4 * 3600;

	private bool initialized;

	public void InitFreeChests()
	{
		if (!initialized)
		{
			for (int i = 0; i < Slots.Count; i++)
			{
				int slotIndex = i;
				Slots[i].OpenButton.onClick.AddListener(() => OpenFreeChest(slotIndex));
			}
			initialized = true;
		}
		updateSlots();
	}

	void Update()
	{
		if (initialized)
		{
			updateSlots();
		}
	}

	private void updateSlots()
	{
		List<FreeChestData> freeChests = GameData.Instance.GetFreeChests();
		for (int i = 0; i < Slots.Count && i < freeChests.Count; i++)
		{
			long remainingTime = freeChests[i].GetRemainingTime();
			bool ready = remainingTime <= 0;
			Slots[i].ReadyObject.SetActive(ready);
			Slots[i].TimerText.gameObject.SetActive(!ready);
			if (!ready)
			{
				Slots[i].TimerText.text = Utils.timeInSecondsToHMS(remainingTime);
			}
		}
	}

	/// <summary>
	/// Opens the slot's chest if it is ready; the chest's next time is saved before it opens.
	/// </summary>
	public void OpenFreeChest(int slotIndex)
	{
		List<FreeChestData> freeChests = GameData.Instance.GetFreeChests();
		if (!initialized || slotIndex >= freeChests.Count || freeChests[slotIndex].GetRemainingTime() > 0)
			return;

		freeChests[slotIndex].openTimestamp = Utils.getSystemTimestamp() + ChestCooldownSeconds;
		freeChests[slotIndex].isOpened = true;
		GameData.Instance.savePlayerData();
		updateSlots();

		ChestOpeningPanel.ChestsConfigs = new List<TokenCurrencyChest>() { Slots[slotIndex].Chest };
		ChestOpeningPanel.SendPurchaseAnalytics = false;
		ChestOpeningPanel.gameObject.SetActive(true);
	}
}
