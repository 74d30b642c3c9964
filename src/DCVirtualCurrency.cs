/*
 * Static pass-through that reports a completed payment, with order, item, amount, currency and
 * payment type, to a native function.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class DCVirtualCurrency
{
	[DllImport("__Internal")]
	private static extern void payment(string orderId, string iapId, double currencyAmount, string currencyType, string paymentType);

	public static void paymentSuccess(string orderId, string iapId, double currencyAmount, string currencyType, string paymentType)
	{
		payment(orderId, iapId, currencyAmount, currencyType, paymentType);
	}
}
