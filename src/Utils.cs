/*
 * Static helpers: assertion and error logging tagged with the calling method from the stack,
 * transform path names, parenting with a reset, angle wrapping, unclamped interpolation, enum
 * prettifying and an elastic ease-out curve.
 */
using System;
using System.Diagnostics;
using System.Text;
using UnityEngine;

public static class Utils
{
	#region Assert And Report Error
	/// <summary>
	/// 断言condition成立，否则输出错误，并打印出调用处的函数名。
	/// 可在Development Build中用其检测肯定不能发生的情况。
	/// </summary>
	public static void Assert( bool condition )
	{
		if(!condition)
		{
			// Stack index 1 names the method that called Assert.
			UnityEngine.Debug.LogError("Assertion failed @ " + GetMethodNameInStack(1));
		}
	}

	public static void AssertObject( UnityEngine.Object o, string name = "")
	{
		if (o == null)
		{
			if (name == String.Empty)
				name = "Object";
			UnityEngine.Debug.LogError(name + " is null. @ " + GetMethodNameInStack(1));
		}
	}

	/// <summary>
	/// 报告 在函数奔溃处前执行的函数名 处调用了不该调用的函数。
	/// 用于为不该调用的函数去掉编译报错/警告。
	/// </summary>
	public static void ReportMethodCallError()
	{
		// Index 1 is the method that calls this, and index 2 is its caller.
		UnityEngine.Debug.LogError(GetMethodNameInStack(1) + "() shouldn't be called. It's called from " + GetMethodNameInStack(2) + ".");
	}

	public static void ReportError(string strError, string strObject)
	{
		UnityEngine.Debug.LogError(strError + " in " + GetMethodNameInStack(1) + "() : " + strObject);
	}

	public static bool IsFloatApproximatelyEqual(float a, float b, float tolerance)
	{
		// The comparison is strict, so a difference exactly equal to the tolerance does not count
		// as equal.
		return Mathf.Abs(a - b) < tolerance;
	}
	#endregion

	#region Stack
	public static string GetMethodNameInStack(int index)
	{
		string methodName;
		// One extra frame is skipped for this method itself, so index 0 names the direct caller.
		StackFrame frame = new StackFrame(index + 1, true);
		System.Reflection.MethodBase method = frame.GetMethod();
		if (method != null)
		{
			methodName = method.ReflectedType.Name + "." + method.Name + "()";
		}
		else
		{
			// When the frame has no method, such as an index beyond the stack, the name is
			// reported as system.
			methodName = "system";
		}
		return methodName;
	}

	// 得到transform从根开始到叶的名字链。
	public static string GetFullName(Transform transform)
	{
		System.Collections.Generic.Stack<string> stack = new System.Collections.Generic.Stack<string>();
		// Walks up to the root, so popping gives root-first order: Canvas with child Panel gives
		// Canvas/Panel.
		for (; transform != null; transform = transform.parent )
		{
			stack.Push(transform.name);
		}
		StringBuilder builder = new StringBuilder();
		if (stack.Count > 0)
		{
			builder.Append(stack.Pop());
		}
		while (stack.Count > 0)
		{
			builder.Append("/").Append(stack.Pop());
		}
		return builder.ToString();
	}

	public static string GetFullName(GameObject go)
	{
		return GetFullName(go.transform);
	}

	public static string GetFullName(MonoBehaviour behaviour)
	{
		return GetFullName(behaviour.transform);
	}
	#endregion

	public static void ParentAndResetTransform(Transform childTrans, Transform parent)
	{
		childTrans.SetParent(parent);
		// Resets local position and rotation to zero and scale to one under the new parent.
		childTrans.localPosition = childTrans.localEulerAngles = Vector3.zero;
		childTrans.localScale = Vector3.one;
	}
	#region AngleWrap
	public static float WrapAngleTowards( float angleToWrap, float angleDest )
	{
		// Shifts by whole turns until the angle is within 180 degrees of the destination, so 350
		// toward 10 becomes -10.
		while (angleToWrap < angleDest - 180f)
		{
			angleToWrap += 360f;
		}

		while (angleToWrap > angleDest + 180f)
		{
			angleToWrap -= 360f;
		}

		return angleToWrap;
	}

	public static Vector3 WrapAnglesTowards( Vector3 eulerToWrap, Vector3 eulerDest )
	{
		eulerToWrap.x = WrapAngleTowards(eulerToWrap.x, eulerDest.x);

		eulerToWrap.y = WrapAngleTowards(eulerToWrap.y, eulerDest.y);

		eulerToWrap.z = WrapAngleTowards(eulerToWrap.z, eulerDest.z);

		return eulerToWrap;
	}

	public static Vector3 UnclampedVectorLerp(Vector3 a, Vector3 b, float t)
	{
		return new Vector3(UnclampedLerp(a.x, b.x, t), UnclampedLerp(a.y, b.y, t), UnclampedLerp(a.z, b.z, t));
	}

	public static float UnclampedLerp(float a, float b, float t)
	{
		// Not clamped, so t outside 0..1 extrapolates: 0 to 10 at t 1.5 gives 15.
		return t * b + (1f - t) * a;
	}
	#endregion

	public static string PrettifyEnum(string _string, bool _toUpper = true)
	{
		// Underscores become spaces, so FISH_FOOD gives FISH FOOD.
		return _toUpper ? _string.Replace('_', ' ').ToUpper() : _string.Replace('_', ' ');
	}

	public static float EaseOutElastic(float start, float end, float value)
	{
		end -= start;

		float d = 1f;
		float p = d * 0.3f;
		float s;
		float a = 0;

		// A value of 0 returns start and 1 returns start plus end; in between, the curve
		// overshoots and oscillates while settling toward the end.
		if (value == 0) return start;

		if ((value = value / d) == 1) return start + end;

		// Because a starts at 0, this branch is always taken, giving amplitude end and phase s =
		// 0.075.
		if (a == 0f || a < Mathf.Abs(end))
		{
			a = end;
			s = p * 0.25f;
		}
		else
		{
			s = p / (2 * Mathf.PI) * Mathf.Asin(end / a);
		}

		return (a * Mathf.Pow(2, -10 * value) * Mathf.Sin((value * d - s) * (2 * Mathf.PI) / p) + end + start);
	}
}
