/*
 * Holds per-cell maze data: one floor and six wall slots, each starting disabled with type zero
 * and an empty asset name.
 */
using UnityEngine;

public class AtomicInfo {
	public bool enable;
	public int geometricType;
	public string assetModel;
	
	public AtomicInfo(){
		enable = false;
		geometricType = 0;
		assetModel = string.Empty;
	}
}

public class Cell{
	public AtomicInfo floor;
	public AtomicInfo[] walls;
	public int id;
	
	public Cell(){
		id = 0;
		floor = new AtomicInfo();
		walls = new AtomicInfo[6];
		// Fills every slot, so walls 0 to 5 can be read without null checks.
		for(int i = 0; i<6; i++){
			walls[i] = new AtomicInfo();
		}
	}
}
