/*
 * A serializable base objective that carries a display title and description, which ItemObjective
 * extends.
 */
using UnityEngine;

[System.Serializable]
public class Objective  {
	public string Title;
	public string Description;

}
