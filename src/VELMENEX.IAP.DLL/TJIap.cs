/*
 * Logs a warning and forwards each purchase, query or consume call to VELMENEX.IAP.Api.
 */
using UnityEngine;

public static class TJIap
{
	public class Param : VELMENEX.IAP.Param
	{
		/// <summary>
		/// If base.cbi is null or not this CallbackInfo, it is replaced with a new one, so
		/// callbacks get key translation.
		/// </summary>
		new public CallbackInfo cbi { get { return (base.cbi as CallbackInfo) ?? (base.cbi = new CallbackInfo()) as CallbackInfo; } }
	}

	public static void Purchase(Param param)
	{
		Debug.LogWarning("TJIap.Purchase");
		if (TJCfg.testPrice > 0)
			param.product.price = TJCfg.testPrice;
		VELMENEX.IAP.Api.Purchase(param);
	}

	public static void QueryAll(Param param)
	{
		Debug.LogWarning("TJIap.QueryAll");
		VELMENEX.IAP.Api.QueryAll(param);
	}

	public static void Consume(Param param)
	{
		Debug.LogWarning("TJIap.Consume");
		VELMENEX.IAP.Api.Consume(param);
	}
}
