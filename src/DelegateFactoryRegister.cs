using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using LuaInterface;

public partial class DelegateFactory {
	/// <summary>
	/// One maker per delegate type of the slots above: each turns a Lua function into that type.
	/// </summary>
	public static Dictionary<Type, Func<LuaFunction, Delegate>> dict = new Dictionary<Type, Func<LuaFunction, Delegate>>();

	static void Register() {
		dict.Clear();
		foreach (FieldInfo field in typeof(DelegateFactory).GetFields(BindingFlags.Static | BindingFlags.NonPublic)) {
			Type type = field.FieldType;
			if (typeof(Delegate).IsAssignableFrom(type)) {
				dict[type] = func => Bridge(type, func);
			}
		}
	}

	public static Delegate CreateDelegate(Type t, LuaFunction func) {
		return dict[t](func);
	}

	/// <summary>
	/// The delegate calls func with its arguments and returns func's first result as its return type.
	/// </summary>
	static Delegate Bridge(Type type, LuaFunction func) {
		MethodInfo invoke = type.GetMethod("Invoke");
		ParameterExpression[] args = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
		Expression body = Expression.Call(Expression.Constant(func), typeof(LuaFunction).GetMethod("LazyCall"),
			Expression.NewArrayInit(typeof(object), args.Select(a => Expression.Convert(a, typeof(object)))));
		if (invoke.ReturnType != typeof(void)) {
			MethodInfo toReturn = typeof(DelegateFactory).GetMethod(nameof(ToReturn), BindingFlags.Static | BindingFlags.NonPublic);
			body = Expression.Convert(Expression.Call(toReturn, body, Expression.Constant(invoke.ReturnType)), invoke.ReturnType);
		}
		return Expression.Lambda(type, body, args).Compile();
	}

	/// <summary>
	/// As ToLua converts: a Lua string to its UTF-8 bytes, a Lua number to a char or an integral type by truncation.
	/// </summary>
	static object ToReturn(object[] results, Type type) {
		object result = results.Length > 0 ? results[0] : null;
		if (null == result) {
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}
		if (type.IsInstanceOfType(result)) {
			return result;
		}
		if (result is string && type == typeof(byte[])) {
			return Encoding.UTF8.GetBytes((string)result);
		}
		TypeCode code = Type.GetTypeCode(type);
		if (result is double && code >= TypeCode.Char && code <= TypeCode.UInt64) {
			return Convert.ChangeType((long)(double)result, type);
		}
		return Convert.ChangeType(result, type);
	}
}
