using UnityEngine;


/* Enums and interfaces */
// Can the the purchase be made (ie IAP, hardware, product, internal currency)? Why not?
public enum NTPurchaseState
{
	/// <summary>
	/// Success is 0, so it is also the default value of this enum.
	/// </summary>
	Success,
	NotAvailable,			// This could be a price tier change
	AlreadyPurchased,
	NotEnoughCredit,
	InternalFailure,
}

/// <summary>
/// These member names repeat in ProductType, but the two enums are separate types and do not
/// convert by name.
/// </summary>
public enum InternalProductType
{
    NonConsumable,			// Purchase once, will never disappear
    Consumable,				// Purchase once will disappear after use
    Upgradable,				// Purchase once, is an upgrade for another product
}

// Purchase / Message
public enum NTInterstitialType
{
	Product,
	Site,
	Trial,
	InternalProduct,
	InternalUpgrade,
}

/// <summary>
/// Values are positional, so inserting members shifts any stored integers.
/// </summary>
public enum ProductType
{
	NonConsumable,	// Purchase once, will never disappear
	Consumable,		// Purchase once will disappear after use
    Subscriptions,
    AutoRenewingSubscriptions,
}
