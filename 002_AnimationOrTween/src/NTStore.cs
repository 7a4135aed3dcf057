using System;
using System.Collections.Generic;
using UnityEngine;

// platform in-app-purchase store (real-money products + consumable currencies)
public class NTStore : MonoGlobalSingleton<NTStore>
{
    public Action OnProductsRecieved; // sic (callers spell it 'Recieved')
    public bool IsStoreAvailable { get { throw null; } }
    public void Purchase(string productId) { }
    public bool IsProductAvailable(string productId, bool checkInStore) { throw null; }
    public bool HasProductBeenPurchased(string productId) { throw null; }
    public NTProduct GetProduct(string productId) { throw null; }
    public int CurrentConsumableAmount(string consumableId) { throw null; }
    public bool UseConsumable(string consumableId, int amount) { throw null; }
}
