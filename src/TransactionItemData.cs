/*
 * Serializable record of a transaction item's amount, name and type. ToString prints all three on
 * one line after the class tag.
 */
using System;

[Serializable]
public class TransactionItemData {
    public int itemAmount;
    public string itemName;
    public string itemType;
    public TransactionItemData(int amount, string name, string type) { itemAmount = amount; itemName = name; itemType = type; }
    public override string ToString() { return string.Format("[TransactionItemData] Amount: {0} Name: {1} Type: {2}", itemAmount, itemName, itemType); }
}
