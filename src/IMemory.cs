/// <summary>
/// A contract to clear, destroy and clone; clone returns an untyped object.
/// </summary>
public interface IMemory
{
    void clear();
    void destroy();
    object clone();
}
