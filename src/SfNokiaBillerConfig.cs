/*
 * Maps every purchase whose Nokia override is set to its Nokia store id through OpenIAB.mapSku,
 * then creates the Nokia biller, so the mapping is done before the biller exists.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(OpenIABEventManager))]
public class SfNokiaBillerConfig : MonoBehaviour
{
	SfBillerIntegrationNokia _biller;

    public SfBillerIntegrationNokia Initialize()
	{
		MapSKU(SfLibBillerManager._purchases);
		_biller = new SfBillerIntegrationNokia();
		return _biller;
	}

	void MapSKU(List<SfPurchase>items)
	{		
		foreach(SfPurchase item in items)
		{
			if(item._nokiaAppStore._override)
			{				
				OnePF.OpenIAB.mapSku(item._id, OnePF.OpenIAB_Android.STORE_NOKIA, item._nokiaAppStore._id);
			}
		}
	}
}
