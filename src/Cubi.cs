/*
 * Holds one grid cell: its x and y, the tone given to the constructor, and per-cell flags and
 * values.
 */
#pragma warning disable 0649
using UnityEngine;

public class Cubi {
	
	public int rstate; //tone

	public int x;
	public int y;

	public int baseColor;

	public float param;

	public bool destroyed;

	
	public bool skull;
	public bool bomb;

	public int number;
	public bool hasNumber;

	public Cubi(int _x, int _y, int _col) {
		x = _x;
		y = _y;
		rstate = _col;
	}

}
