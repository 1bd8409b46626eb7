/*
 * Scrolling column of random hexadecimal numbers shown in one text mesh. Start fills hexLines
 * lines and registers this component as the static instance. Every newHexTime seconds, Update
 * drops the oldest line, appends a new one and rebuilds the whole text.
 */
using UnityEngine;
using System.Collections.Generic;

public class HexList : MonoBehaviour
{
	protected tk2dTextMesh _text;
	
	public float newHexTime = 0.3f;
	
	public int hexLines = 35;
	
	protected float _newHexCounter;
	
	protected System.Random random;
	
	protected List<string> _hexStrings = new List<string>(36);
	
	protected static HexList _instance = null;
	
	public static HexList instance
	{
		get
		{
			return _instance;
		}
	}
	
	void Start()
	{
		_instance = this;
		_newHexCounter = newHexTime;
		random = new System.Random();
		_text = GetComponent<tk2dTextMesh>();
		for (int i = 0; i < hexLines; ++i)
		{
			_hexStrings.Add(randomHexString());
		}
		string allHex = string.Empty;
		foreach (string hex in _hexStrings)
		{
			allHex += hex + "\n";
		}
		
		_text.text = allHex;
		_text.Commit();
	}
	
	public void setTextAlpha(float alpha)
	{
		_text.color = GlobalFuncs.alphaColor(_text.color, alpha);
		_text.Commit();
	}
	
	// Update is called once per frame
	void Update()
	{
		_newHexCounter -= Time.deltaTime;
		// With the default values a new line appears every 0.3 seconds while 35 lines stay
		// visible.
		if (_newHexCounter <= 0.0f)
		{
			_newHexCounter = newHexTime;
			_hexStrings.RemoveAt(0);
			_hexStrings.Add(randomHexString());
			string allHex = string.Empty;
			foreach (string hex in _hexStrings)
			{
				allHex += hex + "\n";
			}
			
			_text.text = allHex;
			_text.Commit();
		}
	}
	
	protected string randomHexString()
    {
        // Next(1 << 30) gives 30 random bits and Next(4) gives two more, so the shifted result
        // spans the full 32-bit range. X8 pads it to eight digits, so 1 and 2 give "0x00000006".
        uint firstQuartet = (uint)random.Next(1 << 30);
        uint secondPart = (uint)random.Next(4);
        uint finalNum = ((firstQuartet << 2) | secondPart);
        return string.Format("0x{0}", finalNum.ToString("X8"));
    }
}
