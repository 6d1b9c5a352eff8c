/*
 * Maps a judgement rate to a letter grade from F to S.
 */
using UnityEngine;

public class ClassTable {

	public enum Value {
		F = 0,
		D,
		C,
		B,
		A,
		S,

		MaxNum
	}

	/// <summary>
	/// Thresholds are checked highest first, so 0.95 fails 0.98, passes 0.90 and gives A.
	/// </summary>
	public static ClassTable.Value GetClass(float judRate) {
		if (0.98f <= judRate) return ClassTable.Value.S;
		if (0.90f <= judRate) return ClassTable.Value.A;
		if (0.80f <= judRate) return ClassTable.Value.B;
		if (0.70f <= judRate) return ClassTable.Value.C;
		if (0.60f <= judRate) return ClassTable.Value.D;

		return ClassTable.Value.F;
    }
}
