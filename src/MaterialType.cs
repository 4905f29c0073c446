using System;

/// <summary>
/// A material an equipment item can be made of; listed by the equipment data test fixtures.
/// </summary>
[Serializable]
public class MaterialType
{
    public string MaterialName;
}
