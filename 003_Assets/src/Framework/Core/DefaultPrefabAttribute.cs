using System;

// Names the prefab (Resources path) an editor assigns to an empty serialized field.
[AttributeUsage(AttributeTargets.Field)]
public class DefaultPrefabAttribute : Attribute
{
    public DefaultPrefabAttribute(string path)
    {
        Path = path;
    }

    public string Path { get; private set; }
}
