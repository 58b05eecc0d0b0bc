// Stand-in for Advanced Inspector's Inspector.UDictionary: a Dictionary that Unity can serialize.
using System;
using System.Collections.Generic;

namespace Inspector
{
	[Serializable]
	public class UDictionary<TKey, TValue> : Dictionary<TKey, TValue> { }
}
