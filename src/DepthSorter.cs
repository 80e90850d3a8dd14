/*
 * Keeps a static list of the sprites that cameras can currently see and, on Sort, orders them so
 * that sprites lower on screen draw over higher ones. Renderer visibility callbacks add and remove
 * entries. Sort drops inactive or transform-less entries and writes each remaining entry's list
 * index into its sortingOrder.
 */
using UnityEngine;
using System.Collections.Generic;

public class DepthSorter : MonoBehaviour, System.IComparable
{
	public const float BORDER = 64;
	public static List<DepthSorter> list = new List<DepthSorter> ();
	public bool active;
	public SpriteRenderer r;
	public Transform  t;
	public float zPos;
	public int index;
	public int itemN;
	public float y;
	public bool onList;
	public static int itemCount;
	public static Vector3 v;
	public static DepthSorter last = null;

	void Awake ()
	{
		active = true;
		r = GetComponent<SpriteRenderer>();
		t = transform;
		itemN = itemCount++;
		last = this;
	}

	void OnBecameVisible ()
	{
		if (active && onList == false)
		{
			list.Add (this);
			onList = true;
		}
	}

	void OnBecameInvisible ()
	{
		if (active && onList)
		{
			list.Remove (this);
			onList = false;
		}
	}

	public int CompareTo(object obj)
	{
		if (obj == this) return 0;
		if (t == null) return 1;
		
		DepthSorter other = obj as DepthSorter;
		if (other.t == null) return -1;
		// Depth is screen y minus zPos. Higher depth sorts first and gets a smaller sortingOrder;
		// on a tie the larger itemN sorts first, so sorters created earlier draw in front.
		y = t.localPosition.y - zPos;
		other.y = other.t.localPosition.y - other.zPos;
		// this should be 0 but null errors still happen so this makes no visible difference
		if (y == other.y) {
			if (itemN < other.itemN) return 1;
			return -1;
		}
		if (y < other.y) return 1;
		return -1;
	}

	public static void Sort ()
	{
		list.Sort ();
		
		// Walks backwards so that RemoveAt doesn't shift entries not yet visited.
		for (int a = list.Count - 1; a > -1; a--) {
			DepthSorter ds = list [a];
			if(ds.active == false || ds.t == null) {
				list.RemoveAt (a);
				ds.onList = ds.active = false;
				continue;
			}

			ds.r.sortingOrder = ds.index = a;
		}
	}
}
