/*
 * Plain data for a purchasable item: id, name, cost, bought flag and icon.
 */
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;

public class BaseObject
{
    // 唯一id  
    public int id;

    // 名字  
    public string name;

    // 价格  
    public float cost;

    // 是否已购买
    public bool hasBuy;

    /// <summary>
    /// Icon for the item; null until something assigns it.
    /// </summary>
    public ResourceData iconResourceData;
}
