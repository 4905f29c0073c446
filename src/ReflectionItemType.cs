/// <summary>
/// Kinds of reflected item: instance, class, method, collection, primitive, or combinations.
/// </summary>
public enum ReflectionItemType {
    NULL,
    INSTANCE,
    CLASS,
    METHOD,
    COLLECTION,
    MethodAndCollection,
    PRIMITIVEINSTANCE,
    InstanceOrClass
}
