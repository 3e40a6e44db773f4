// Stand-in for UnityScript's runtime, not served by NuGet: Boo's membership test and UnityScript's
// dynamic Array, with the members the converted scripts call.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		/// <summary>True when the list holds an element equal to the value.</summary>
		public static bool op_Member(object value, IList list)
		{
			if (list == null) return false;
			foreach (object item in list) if (Equals(item, value)) return true;
			return false;
		}
	}
}

namespace UnityScript.Lang
{
	public class Array : IEnumerable
	{
		readonly List<object> items = new List<object>();
		public Array() { }
		public Array(IEnumerable source) { foreach (object o in source) items.Add(o); }
		public int length => items.Count;
		public object this[int i] { get => items[i]; set => items[i] = value; }
		public void Add(object value) => items.Add(value);
		public int push(object value) { items.Add(value); return items.Count; }
		public void RemoveAt(int i) => items.RemoveAt(i);
		public System.Array ToBuiltin(Type type)
		{
			System.Array a = System.Array.CreateInstance(type, items.Count);
			for (int i = 0; i < items.Count; i++) a.SetValue(Convert.ChangeType(items[i], type), i);
			return a;
		}
		public IEnumerator GetEnumerator() => items.GetEnumerator();
	}
}
