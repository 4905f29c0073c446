/// <summary>
/// Returns a name string for the given baseMaster and master objects.
/// </summary>
public delegate string GetItemNameCallback(object baseMaster, object master);
