// Stand-in for the VELMENEX SDK (billing): unpaid unless a test sets Pays; paid items stay listed until consumed.
using System.Collections.Generic;
using UnityEngine;

namespace VELMENEX.IAP
{
	public class Product
	{
		public string name;
		public string description;
		public float price;
	}

	public class Param
	{
		public CallbackInfo cbi;
		public Product product = new Product();
	}

	public static class Api
	{
		public static bool Pays = false;                             // only a test turns the payment on
		public static readonly List<Param> Bought = new List<Param>(); // paid and not yet consumed

		public static void Purchase(Param param)
		{
			Debug.Log("VELMENEX.IAP Purchase " + param.product.name + " " + param.product.price + (Pays ? ": paid" : ": unpaid"));
			if (!Pays)
			{
				param.cbi?.Run(EventType.Failure);
				param.cbi?.Run(EventType.NoReward);
				return;
			}
			var p = param.product;
			Bought.Add(new Param { product = new Product { name = p.name, description = p.description, price = p.price } });
			param.cbi?.Run(EventType.Success);
			param.cbi?.Run(EventType.Reward);
		}

		public static void QueryAll(Param param)
		{
			var found = new List<Param>(Bought);
			Debug.Log("VELMENEX.IAP QueryAll: " + found.Count + " restored");
			param.cbi?.Run(EventType.Complete, found);
		}

		public static void Consume(Param param)
		{
			Debug.Log("VELMENEX.IAP Consume " + param.product.name);
			Bought.Remove(param);
		}
	}
}
