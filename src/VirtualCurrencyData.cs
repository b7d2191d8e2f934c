/*
 * Serializable record of a virtual-currency amount, name and type. The public fields can change
 * after construction, and ToString prints them on one line, so amount 100 shows as "Amount: 100".
 */
using System;

[Serializable]
public class VirtualCurrencyData {
    public int virtualCurrencyAmount;
    public string virtualCurrencyName;
    public string virtualCurrencyType;
    public VirtualCurrencyData(int amount, string name, string type) { virtualCurrencyAmount = amount; virtualCurrencyName = name; virtualCurrencyType = type; }
    public override string ToString() { return string.Format("[VirtualCurrencyData] Amount: {0} Name: {1} Type: {2}", virtualCurrencyAmount, virtualCurrencyName, virtualCurrencyType); }
}
