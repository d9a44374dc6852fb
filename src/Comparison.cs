/*
 * Maps each comparison operator to a float predicate, built once in the static constructor;
 * Compare looks up the operator and applies it as a op b.
 */
using System;
using System.Collections.Generic;

public static class Comparison
{
	private static Dictionary<EComparisonOperator, Func<float, float, bool>> comparisonFunctions;

	static Comparison()
	{
		comparisonFunctions = new Dictionary<EComparisonOperator, Func<float, float, bool>>();
		comparisonFunctions.Add(EComparisonOperator.Equal, (float a, float b) => a == b);
		comparisonFunctions.Add(EComparisonOperator.Greater, (float a, float b) => a > b);
		comparisonFunctions.Add(EComparisonOperator.Less, (float a, float b) => a < b);
		comparisonFunctions.Add(EComparisonOperator.GreaterOrEqual, (float a, float b) => a >= b);
		comparisonFunctions.Add(EComparisonOperator.LessOrEqual, (float a, float b) => a <= b);
	}

	public static bool Compare(float a, float b, EComparisonOperator comparisonOperator)
	{
		// An operator with no entry throws KeyNotFoundException; Equal uses exact float equality.
		return comparisonFunctions[comparisonOperator].Invoke(a, b);
	}
}
