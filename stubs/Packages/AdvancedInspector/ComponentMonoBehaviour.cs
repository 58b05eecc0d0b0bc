// Stand-in for Advanced Inspector's ComponentMonoBehaviour: a component owned by another behaviour, copied with Instantiate().
using System.Reflection;
using UnityEngine;

public abstract class ComponentMonoBehaviour : MonoBehaviour
{
	[SerializeField]
	private MonoBehaviour owner;

	public MonoBehaviour Owner
	{
		get { return owner; }
		set { owner = value; }
	}

	public ComponentMonoBehaviour Instantiate()
	{
		var copy = (ComponentMonoBehaviour)gameObject.AddComponent(GetType());
		for (var type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
		{
			foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!field.IsNotSerialized && (field.IsPublic || field.IsDefined(typeof(SerializeField), false))) field.SetValue(copy, field.GetValue(this));
			}
		}
		return copy;
	}
}
