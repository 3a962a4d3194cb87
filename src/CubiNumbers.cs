/*
 * Shows a cell's number as a row of digit sprites drawn from a pool of SpriteRenderers. SetNumber
 * splits the number into digits, takes renderers from the inactive pool (creating new ones when it
 * is empty), parents them to the cell and centers them. Clean returns every renderer in use to the
 * pool, parking it under this object at y -20. Awake must run first because the static methods use
 * instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class CubiNumbers : MonoBehaviour
{
	public static CubiNumbers instance;

	List<SpriteRenderer> numbers;
	List<SpriteRenderer> numbersInactive;

	public Sprite[] sprites;
	/// <summary>
	/// Width for each sprite index, scaled by 0.02 when laid out; index 10 serves the minus sign.
	/// </summary>
	readonly float[] preferredWidths = new float[11]{16,6,12,11,13,11,13,12,12,13,6};

	public void Awake()
	{
		instance = this;
		numbers = new List<SpriteRenderer>(50);
		numbersInactive = new List<SpriteRenderer>(50);
	}

	/// <summary>
	/// The length comes from the string form, so -42 gives three slots: {10,4,2}, with 10 replacing
	/// the leading slot for the sign. Zero gives {0}.
	/// </summary>
	static int[] NumToDigits(int _num)
	{
		int[] result;

		result = new int[_num.ToString().Length];

		bool isNeg = _num < 0;
		_num = Mathf.Abs(_num);

		int n = _num;

		for(int i = 0; i < result.Length; i++)
		{
			if(n > 0)
			{
				result[result.Length - (i+1)] = n%10;
				n /= 10;
			}
			else
			{
				result[result.Length - (i+1)] = 0;
			}
		}

		if(isNeg) result[0] = 10;

		return result;
	}

	public SpriteRenderer[] GetRends(int _qty)
	{
		SpriteRenderer[] result = new SpriteRenderer[_qty];

		for(int i = 0; i < _qty; i++)
		{
			if(numbersInactive.Count > 0)
			{
				result[i] = numbersInactive[0];
				numbersInactive.RemoveAt(0);
			}
			else
			{
				result[i] = new GameObject().AddComponent<SpriteRenderer>();
				result[i].sortingOrder = 1;
			}

			numbers.Add(result[i]);
		}

		return result;
	}

	public static void Clean()
	{
		for(int i = instance.numbers.Count-1; i >= 0; i--)
		{
			SpriteRenderer _go = instance.numbers[i];
			
			instance.numbersInactive.Add(_go);
			_go.transform.parent = instance.transform;
			_go.transform.position = new Vector3(0,-20,0);
		}

		instance.numbers.Clear();
	}

	public static void SetNumber(CubiInstance _cubi)
	{
		int[] digits = NumToDigits(_cubi.original.number);

		float _xPos = 0f;
		float _size = 1.5f;

		SpriteRenderer[] rends = instance.GetRends(digits.Length);

		for(int i = 0; i < rends.Length; i++)
		{
			rends[i].transform.parent = _cubi.transform;
			rends[i].sprite = digits.Length > i ? digits[i]>=0?instance.sprites[digits[i]]:null : null;
			rends[i].color = Color.white;

			_xPos += digits.Length > i ? digits[i]>=0?instance.preferredWidths[digits[i]]*0.02f:0 : 0;
		}

		// Starts at minus half the scaled total width and places each digit at its own midpoint,
		// which centers the row. E.g. a lone 1 has width 0.12, scaled to 0.18, so it starts at
		// -0.09 and sits at 0.
		_xPos *= -0.5f * _size;

		for(int i = 0; i < rends.Length; i++)
		{
			float _bitOfBtxPos = digits.Length > i ? digits[i]>=0?instance.preferredWidths[digits[i]]*0.02f:0 : 0f;
			_bitOfBtxPos *= _size;
			rends[i].transform.localPosition = new Vector3(_xPos + _bitOfBtxPos * 0.5f,0,0);
			rends[i].transform.localScale = Vector3.one * _size;
			_xPos += _bitOfBtxPos;
		}
	}
}
