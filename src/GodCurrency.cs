/*
 * Holds the player's influence currency as a scene singleton whose amount is saved with protobuf.
 * Every change passes through SetCurrency, which clamps the value, raises OnInfluenceChanged,
 * posts a bulletin on gains, shows a floating notification and refreshes the bound texts.
 * PeriodUpdate adds the base amount each period plus a map-based reward every periodsPerReward
 * periods. While the bypass flag is on, the amount is frozen and HasCurrency always answers true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;
using UnityEngine.UI;

[ProtoContract(AsReferenceDefault=true)]
public class GodCurrency : GameTimeSystem, IPeriodUpdate {
	[SerializeField] Map map;
	[Header("UI:")]
	[SerializeField] List<Text> currentTexts;
	[SerializeField] BulletinBoard bulletinBoard;
	[Header("Debug:")]
	public bool currencyBypassOn = false;

	public static GodCurrency instance { get; private set; }
	void Awake () {
		instance = this;
	}

	void OnDestroy(){
		instance = null;
	}
	public void Initialize () {
		SetCurrency(Values.influenceValues.startAmount, false);
	}

	[ProtoMember(1)]
	private int currentInfluence = -1;
	public event Action<int, int> OnInfluenceChanged = delegate(int a, int b) {};
	public int CurrentInfluence {
		get { return currentInfluence; }
	}

	[ProtoAfterDeserialization]
	private void OnDeserialized()	{
		int val = currentInfluence;
		// Resetting to -1 before re-setting the loaded value makes SetCurrency treat it as a
		// change, so listeners and texts update after loading.
		currentInfluence = -1;
		SetCurrency(val, false);
	}

	public void SetCurrency (int value, bool showBulletin = true) {
		// Setting the current value again, or any value while bypass is on, does nothing at all.
		if (value != currentInfluence && !currencyBypassOn){
			var before = currentInfluence;
			currentInfluence = Values.ClampInfluence(value);

			OnInfluenceChanged(before, currentInfluence);

			// The change is measured after clamping; example: at 99 with a cap of 100, adding 3
			// reports +1.
			var changeAmount = currentInfluence - before;
			var isGainingCurrency = changeAmount > 0;

			if (changeAmount != 0) {
				if (showBulletin && isGainingCurrency && bulletinBoard != null) {
					bulletinBoard.AddMessage(new BulletinMessage(
						BulletinMessage.MessageCategory.Commandment,
						titleKeys: KeyString.FromParams(KeyString.Key("BULLETIN_MSG_GODCURRENCYGAIN_TITLE")),
						descriptionKeys: KeyString.FromParams(KeyString.Text(changeAmount.ToString()), KeyString.Key("BULLETIN_MSG_GODCURRENCYGAIN_TEXT")),
						iconSprite : bulletinBoard.influenceSprite,
						spriteSize : bulletinBoard.influenceSpriteSize,
						buttonAction: null,
						audioClip: GlobalSFXStore.StoreUI.notificationPositive,
						msgType: BulletinMessage.MsgType.NotImportant)
                    );
				}

				// Example: a change of 5 reads "+5 " followed by the localized currency name; a
				// loss of 3 reads "-3 ...".
				var notifyText = string.Format (
	                "{0}{1} {2}", changeAmount >= 0 ? "+" : string.Empty, changeAmount, LocalizationUtility.GetTextValue(CurrencyNameKey));
	            GodCurrencyNotification.Notify(notifyText, false, 0, GodCurrencyNotification.Parent.Default);
            }

			UpdateCurrencyTexts();
		}
	}

	public const string CurrencyNameKey = "GOD_CURRENCY_NAME";

	public void AddCurrencyText (Text text) {
		currentTexts.Add(text);
		UpdateCurrencyTexts();
	}
	public void UpdateCurrencyTexts () {
		var newText = currencyBypassOn? "Bypassed" : string.Format("{0}/{1}", currentInfluence.ToString(), Values.influenceValues.maxAmount);
		foreach (var t in currentTexts) {
			t.text = newText;
		}
	}

	public void IncreaseCurrency (int value, bool showBulletin = true) {
		SetCurrency(currentInfluence + value, showBulletin);
	}

	public void SpendCurrency (int amount, bool showBulletin = true) {
		IncreaseCurrency(-amount, showBulletin);
	}

	public bool HasCurrency (int value) {
		return currentInfluence >= value || currencyBypassOn;
	}

	public void PeriodUpdate () {
		// Example: with periodsPerReward 4, periods 0, 4, 8… pay the map reward plus the base
		// amount with a bulletin; other periods pay only the base amount, silently.
		if (gameTime.totalPeriods % Values.influenceValues.periodsPerReward == 0) {
			IncreaseCurrency(Values.TotalInfluenceReward(map) + Values.influenceValues.periodAmount);
		} else {
			BaseIncrease();
		}
	}

	void BaseIncrease () {
		IncreaseCurrency(Values.influenceValues.periodAmount, false);
	}
}
