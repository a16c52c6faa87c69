// Stand-in for the UnityScript runtime, written for the scripts in src/: the Array they keep
// component lists in, made from a System.Array by conversion and enumerated with foreach.
using System.Collections;

namespace UnityScript.Lang
{
	public class Array : IEnumerable
	{
		readonly ArrayList items;
		public Array(System.Array source) { items = new ArrayList(source); }
		public static explicit operator Array(System.Array source) => new Array(source);
		public IEnumerator GetEnumerator() => items.GetEnumerator();
	}
}
