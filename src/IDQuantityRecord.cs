/*
 * Serializable pairing of an item ID string with an integer quantity.
 */
using UnityEngine;
using System;


[Serializable]
public class IDQuantityRecord 
{
	public string ItemID;
	public int Quantity;
}
