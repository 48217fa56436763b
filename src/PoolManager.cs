/*
 * Holds prefab references for iron-ore machinery and conveyors, plus private lists typed for
 * instances of each.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolManager : MonoBehaviour
{
	private List<Machinery> ironOrePool;
	private List<Conveyor> conveyorPool;

	public Machinery ironOrePrefab;
	public Conveyor conveyorPrefab;


}
