using UnityEngine;

public class GenericFunctions {
	
	/// <summary>
	/// Two to the given power as a type bit for GridPiece.hasType, e.g. binPow(5) is 32, the
	/// treasure type.
	/// </summary>
	public static uint binPow(int exponent) {
		return 1u << exponent;
	}
}
