/*
 * Small contracts: Clear for resetting, and a typed read-only Clone property.
 */
namespace Game
{
    public interface IClearable
    {
        void Clear();
    }

    public interface ICloneable<T>
    {
        T Clone
        {
            get;
        }
    }
}
