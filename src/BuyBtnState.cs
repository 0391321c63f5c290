/*
 * States of a buy button: affordable, unaffordable, already bought, selected.
 */
using UnityEngine;
using UnityEngine.UI;

public enum BuyBtnState
{
    enoughMoneyToBuy,
    notEnoughMoneyBuy,
    haveBuy,
	select
}
