/*
 * Describes one store product. The IDs, product type, availability and consumable amount are
 * serialized, while title, description, price and the in-store and purchased flags are not and get
 * set at run time.
 */
using System;

[System.Serializable]
public class NTProduct {
    public string ProductId;
    public string ExternalProductId;
    public string ResourceId;
    public string ConsumableId;
    public ProductType ProductType;
    [System.NonSerialized]
    public string Title;
    [System.NonSerialized]
    public string Description;
    [System.NonSerialized]
    public string Price;
    [System.NonSerialized]
    public bool InStore;
    [System.NonSerialized]
    public bool BeenPurchased;

    /// <summary>
    /// Both constructors keep these defaults, since field initializers run before either body.
    /// </summary>
    public bool Available          = true;
    public int  ConsumableAmount   = 1;

    public NTProduct() {}

    public NTProduct(string productId, string title, string description, string price) {
        this.ProductId = productId;
        this.Title = title;
        this.Description = description;
        this.Price = price;
    }
}
